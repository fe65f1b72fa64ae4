/*
 * Deactivates its object once it drops below y = -2. fallen resets on each enable, so a re-enabled
 * object is checked again.
 */
using UnityEngine;

public class DestroyFallen : MonoBehaviour
{
    private Transform myTransform;
    bool fallen;

    private void OnEnable()
    {
        fallen = false;
        myTransform = GetComponent<Transform>();
    }
    private void Update()
    {
        if (fallen)
        {
            return;
        }
        if (myTransform.position.y < -2)
        {
            Remove();
        }
    }
    private void Remove()
    {
        fallen = true;
        gameObject.SetActive(false);
    }
}
