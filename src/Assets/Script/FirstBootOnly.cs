/*
 * Destroys its own object on Awake once the FirstBootDone preference exists, so the object is only
 * present before the first finished run.
 */
using UnityEngine;

public class FirstBootOnly : MonoBehaviour
{
    private void Awake()
    {
        if (PlayerPrefs.HasKey("FirstBootDone"))
        {
            CancelInvoke();
            Destroy(this.gameObject);
        }
    }
}
