/*
 * Launches the rigidbody forward and upward once on Awake, then spins it about one randomly chosen
 * local axis at a preset speed.
 */
using UnityEngine;

public class AddForce : MonoBehaviour
{
    public Transform myTransform;
    public Rigidbody rb;

    private float pushForce = 6.6f;
    private Vector3 upForce = new Vector3(0, 1.47f, 0);

    private void Awake()
    {
        // The lift is added before scaling: flat forward (0,0,1) becomes (0,1.47,1) * 6.6, about
        // 9.7 up and 6.6 forward.
        rb.AddForce((myTransform.forward + upForce) * pushForce, ForceMode.VelocityChange);

        int[] turnSpeed = { -15, -5, 7, 15 };
        int[] turnSpeed2 = { -35, -24, 24, 35 };
        int[] turnSpeed3 = { -40, -25, 30, 40 };

        float random1 = Random.value;

        // Spin axis odds: 30% up, 35% forward, 35% right, each with its own table of speeds.
        if (random1 < 0.30f)
        {
            rb.AddTorque(myTransform.up * turnSpeed[Random.Range(0, turnSpeed.Length)], ForceMode.VelocityChange);
        }
        else if (random1 < 0.65f)
        {
            rb.AddTorque(myTransform.forward * turnSpeed3[Random.Range(0, turnSpeed.Length)], ForceMode.VelocityChange);
        }
        else
        {
            rb.AddTorque(myTransform.right * turnSpeed2[Random.Range(0, turnSpeed2.Length)], ForceMode.VelocityChange);
        }
    }
}
