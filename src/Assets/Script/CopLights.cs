/*
 * Pulses two light objects, blue and red, by scaling them up and down between zero and scaling.
 * Red runs out of phase with blue. The component removes itself if either object or its renderer
 * is missing.
 */
using UnityEngine;

public class CopLights : MonoBehaviour
{

    public GameObject blue;
    public GameObject red;
    private Renderer blueRend;
    private Renderer redRend;
    public float scaling = 2.0f;
    public float speed = 10;

    private void Start()
    {
        // A small random speed offset keeps the lights on different cars from pulsing in step.
        speed += Random.Range(-0.2f, 0.2f);
        if (blue == null || red == null || blue.GetComponent<Renderer>() == null || red.GetComponent<Renderer>() == null)
        {
            Destroy(this);
            return;
        }
        blueRend = blue.GetComponent<Renderer>();
        redRend = red.GetComponent<Renderer>();
    }

    private void Switchi(bool paalla)
    {
        redRend.enabled = paalla;
        blueRend.enabled = paalla;
    }

    private void Update()
    {
        blue.transform.localScale = Mathf.PingPong(speed * Time.time, scaling) * Vector3.one;
        // The scaling/2 offset makes red start at half its size while blue starts at zero.
        red.transform.localScale = Mathf.PingPong(speed * Time.time + scaling / 2.0f, scaling) * Vector3.one;
    }
}
