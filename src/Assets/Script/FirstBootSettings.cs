/*
 * Clears the FirstBootDone preference and loads the game scene, so play opens on the main menu
 * again.
 */
using UnityEngine;

public class FirstBootSettings : MonoBehaviour
{
    private void Start()
    {
        if (PlayerPrefs.HasKey("FirstBootDone"))
        {
            PlayerPrefs.DeleteKey("FirstBootDone");
        }
        MySceneLoader.LoadLevel("game");
    }
}
