/*
 * Switches a UI element between its authored scale in portrait and a larger uniform scale in
 * landscape, rechecking the orientation every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class BustedScale : MonoBehaviour
{
    public RectTransform myTransform;

    private Vector3 origScale = Vector3.one;
    private Vector3 altScale = Vector3.one;
    
    private void Awake()
    {
        origScale = myTransform.localScale; // portrait

        // Only the x scale is used, so altScale is uniform; e.g. an original x of 0.5 gives 0.889
        // on every axis.
        float x = origScale.x * 1.778f;     // landscape

        altScale = Vector3.one * x;
    }
    
    private void Update()
    {
        if (!GeneralManager.Instance.isPortrait())
        {
            myTransform.localScale = altScale;
        }
        else
        {
            myTransform.localScale = origScale;
        }
    }
}
