/*
 * Component whose Start is empty; it does nothing at runtime.
 */
using UnityEngine;

public class ResolutionPreset : MonoBehaviour
{

    void Start()
    {
    }
}
