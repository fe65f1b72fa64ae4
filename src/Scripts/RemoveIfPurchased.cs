/*
 * Checks MainosManager every frame and destroys this GameObject once it reports a purchase.
 */
using UnityEngine;

public class RemoveIfPurchased : MonoBehaviour
{

    void Update()
    {
        if (MainosManager.Instance != null) {
            if (MainosManager.Instance.isAlreadyPurchased() ) {
                Destroy();
            }
        }
    }

    void Destroy () {
        Destroy (gameObject);
    }
}
