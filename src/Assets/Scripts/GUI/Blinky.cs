using UnityEngine;

public class Blinky : MonoBehaviour
{
    public Renderer visibleMesh;

    private float lastBlink = 0;
    private float setBlinkRate = 0.14f; // seconds
    private float blinkRate = 0.14f;

    private bool renderOn = true;
    private bool disabled = false;

    /// <summary>
    /// Each enable starts hidden, so the first interval is the short off one.
    /// </summary>
    private void OnEnable()
    {
        // set default state
        Blink(false);
    }

    private void Update()
    {
        // When disabled, the mesh is forced visible and toggling stops.
        if(disabled)
        {
            // leave visible
            if(!renderOn) Blink(true);

            return;
        }

        if(Time.time > blinkRate + lastBlink)
        {
            if (renderOn) Blink(false);
            else Blink(true);
            
            lastBlink = Time.time;
        }
    }

    /// <summary>
    /// Sets visibility and the next interval: shown 0.14 s, hidden 0.07 s.
    /// </summary>
    private void Blink(bool state)
    {
        visibleMesh.enabled = state;
        renderOn = state;

        // high frequency = low blink duration
        // low frequency  = high blink duration
        if (renderOn) blinkRate = setBlinkRate;     // duration of full cycle on
        else blinkRate = setBlinkRate / 2f;         // duration of full cycle off
    }
}
