using UnityEngine;

/// <summary>
/// The attract loop: the camera pans to each screen in turn, one Timer countdown each.
/// </summary>
public class DemoMenu : MonoBehaviour
{
    public Transform[] screens;
    public float cameraSpeed = 400f;

    private int current = 0;
    private bool started = false;

    void Update()
    {
        // From Update, after the Timer's own pause on a menu scene.
        if (!started)
        {
            started = true;
            RunTimer();
        }
        Transform cam = Camera.main.transform;
        Vector3 target = new Vector3(screens[current].position.x, screens[current].position.y, cam.position.z);
        cam.position = Vector3.MoveTowards(cam.position, target, cameraSpeed * Time.deltaTime);
    }

    public void goToNext()
    {
        current = (current + 1) % screens.Length;
        RunTimer();
    }

    private void RunTimer()
    {
        Timer timer = FindObjectOfType<Timer>();
        if (timer)
        {
            timer.paused = false;
        }
    }
}
