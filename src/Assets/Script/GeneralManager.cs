/*
 * Keeps one persistent instance that tracks whether the screen is portrait and which orthographic
 * camera size GameManager applies each frame. Start measures the aspect ratio as the long side
 * over the short side and begins in portrait. Update then follows the device orientation, and when
 * the device lies face up or face down it compares screen width and height instead. Portrait size
 * is the base 22 times the aspect ratio. Losing focus pauses the game.
 */
using UnityEngine;

public class GeneralManager : MonoBehaviour
{

    public static GeneralManager Instance = null;
    bool portraitMode;
    float ortho = 22;
    float origOrtho = 22f;
    float aspectRatio = 1.778f;

    public void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Debug.Log("<color=#ff8800>Removing extra GM</color>");
            Destroy(this.gameObject);
        }
        DontDestroyOnLoad(this.gameObject);
    }

    private void Start()
    {
        float width = Screen.width;
        float height = Screen.height;
        if (height > width)
        {
            // The ratio is never below 1. For example, 1920 by 1080 gives about 1.778 in either
            // orientation.
            aspectRatio = height / width;
        }
        else
        {
            aspectRatio = width / height;
        }
        PortraitMode();
    }

    void Update()
    {
        ScreenOrientation();
    }

    void Developer()
    {
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            ortho = origOrtho;
            portraitMode = false;
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            // These keys make the same landscape and portrait switch as LandscapeMode and
            // PortraitMode.
            ortho = origOrtho * aspectRatio;
            portraitMode = true;
        }
    }

    void ScreenOrientation()
    {
        // Any other reported orientation leaves the current mode unchanged.
        if (Input.deviceOrientation == DeviceOrientation.FaceDown || Input.deviceOrientation == DeviceOrientation.FaceUp)
        {
            if (Screen.width > Screen.height)
            {
                LandscapeMode();
            }
            else
            {
                PortraitMode();
            }
        }
        else if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft || Input.deviceOrientation == DeviceOrientation.LandscapeRight)
        {
            LandscapeMode();
        }
        else if (Input.deviceOrientation == DeviceOrientation.Portrait || Input.deviceOrientation == DeviceOrientation.PortraitUpsideDown)
        {
            PortraitMode();
        }
    }

    void LandscapeMode()
    {
        portraitMode = false;
        ortho = origOrtho;
    }

    void PortraitMode()
    {
        portraitMode = true;
        // For example, 22 · 1.778 ≈ 39.1 in portrait, against 22 in landscape.
        ortho = origOrtho * aspectRatio;
    }

    public bool isPortrait()
    {
        return portraitMode;
    }

    public float getAspectRatio()
    {
        return aspectRatio;
    }

    public float currentOrtho()
    {
        return ortho;
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        if (GameManager.Instance != null)
        {
            if (!hasFocus)
            {
                // Only losing focus acts, and regaining focus leaves the game paused.
                GameManager.Instance.Pause(true);
            }
        }
    }

}//class
