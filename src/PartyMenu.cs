using UnityEngine;

/// <summary>
/// The party start screen: the first ready player starts the Timer, then a game of playList starts.
/// </summary>
public class PartyMenu : MonoBehaviour
{
    /// <summary>
    /// Scene numbers, or -1/-2/-3 for a random run, king or arena level.
    /// </summary>
    public int[] playList;

    private bool[] playing = new bool[9];
    private bool started = false;

    public void setPlaying(int playerNum)
    {
        playing[playerNum] = true;
        Timer timer = FindObjectOfType<Timer>();
        if (timer && !started)
        {
            timer.paused = false;
        }
    }

    public void goToNext()
    {
        started = true;
        GameManager gameManager = GameManager.instance;
        gameManager.GetComponent<PlayerSpawner>().setPlaying(playing);
        gameManager.GeneratePlayList(playList, false, false);
        // -8 shows "get ready to runbow!".
        gameManager.CreateTransition(-8);
    }
}
