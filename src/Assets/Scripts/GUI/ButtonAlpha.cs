/*
 * Sets a button image's alpha each frame from the current sound effect or music volume, keeping
 * the image's own colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonAlpha : MonoBehaviour
{
    public bool sfx;
    public Image myImage;

    private Color myColor = Color.black;
    private float tmpAlpha;


    void Start ()
    {
        // The colour is read once here, so each Update writes this stored RGB back over any later
        // colour change.
        myColor = myImage.color;
    }
	
	void Update ()
    {
        if (sfx)
        {
            tmpAlpha = SoundManager.Instance.getSfxVolPercent() + 0.2f;
        }
        else
        {
            tmpAlpha = SoundManager.Instance.getMusVolPercent() + 0.2f;
        }

        // Volume plus 0.2 is kept between 0.2 and 1; e.g. 0.5 gives 0.7, 0.9 is capped at 1, and a
        // sum at or below zero becomes 0.2.
        if (tmpAlpha <= 0)
        {
            tmpAlpha = 0.2f;
        }
        else if(tmpAlpha > 1)
        {
            tmpAlpha = 1.0f;
        }

        myColor.a = tmpAlpha;
        myImage.color = myColor;
    }
}
