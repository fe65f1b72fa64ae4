/*
 * Shows myButton only while MainosManager reports an earlier purchase, rechecking every frame.
 */
using UnityEngine;

public class ButtonVisibility : MonoBehaviour
{
    public GameObject myButton;

	void Update ()
    {
        if(MainosManager.Instance == null || myButton == null) return;

        myButton.SetActive(MainosManager.Instance.isAlreadyPurchased());
    }
}
