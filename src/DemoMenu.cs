using UnityEngine;

/// <summary>
/// The attract loop (object "_DemoMenu" in scene "MenuDemo"): the camera pans to each of screens in
/// turn, wrapping round, and each stays up for one countdown of the round Timer.
/// </summary>
public class DemoMenu : MonoBehaviour
{
    public Transform[] screens;
    public float cameraSpeed = 400f;

    private int current = 0;
    private bool started = false;

    void Update()
    {
        // Started from Update, after every Start, so the Timer's own pause on a menu scene has
        // already happened.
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
