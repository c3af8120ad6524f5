/// <summary>
/// Player codes handed to a transition as its playerNumber. NO is no player: the transition has
/// no result to show (LevelTransition's own default).
/// </summary>
public enum PlayerData
{
    NO = -1
}
