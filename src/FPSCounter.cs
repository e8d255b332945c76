using UnityEngine;

// Attribute that forces you to add a "GUIText" component to this GameObject.
[RequireComponent(typeof(GUIText))]
public class FPSCounter : MonoBehaviour
{
    // How often should the number update (every 0.5 seconds by default)
    public float frequency = 0.5f;

    // You can set what the fps number is by calling this property.
    // It's protected so you can't set it outside of this script
    public int FramesPerSec { get; protected set; }

    void Start()
    {
        StartCoroutine(FPS());
    }

    /// <summary>
    /// Draws the last measured count into the GUIText.
    /// </summary>
    void OnGUI()
    {
        GetComponent<GUIText>().text = FramesPerSec + " fps";
    }

    // A Coroutine is kind of like it's own update loop.
    // You can set it to only run every so often. You could have an update
    // loop in a coroutine that ticks once every frame or once every 10 seconds
    System.Collections.IEnumerator FPS()
    {
        // Infinite loop for coroutine
        while (true)
        {
            // Get the frame number of the last frame
            int lastFrameCount = Time.frameCount;

            // Get the time since the last frame
            float lastTime = Time.realtimeSinceStartup;

            // Yield makes the coroutine pause at this point and return on the
            // next frame. The parameter tells the coroutine when to return.
            // In this scenario it will return in "frequency" seconds (.5 by default)
            yield return new WaitForSeconds(frequency);

            // Get the time difference
            float timeSpan = Time.realtimeSinceStartup - lastTime;

            // Get the frame difference
            int frameCount = Time.frameCount - lastFrameCount;

            // Do our math to get the fps number out
            FramesPerSec = Mathf.RoundToInt(frameCount / timeSpan);
        }
    }
}
