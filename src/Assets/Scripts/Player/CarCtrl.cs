/*
 * Arcade car controller. Update reads touch or keyboard input and works out steering, handbrake, a
 * target heading vector, speed and a target spin. FixedUpdate then writes these into the rigidbody
 * through Drive. curVel, speed and wantedAngularVelocity carry state from the per-frame step to
 * the physics step. Boost raises turbo, which decays over time and signals GameManager while it is
 * active. Both update paths stop while GameManager reports a pause.
 */
using UnityEngine;

public class CarCtrl : MonoBehaviour
{
    private Rigidbody rb;

    public bool skid = true;
    private bool grounded = true;
    private bool bump = false;
    private Vector3 curVel = Vector3.zero;

    private float speed = 11.3f;
    private float sideFriction = 0.95f;
    private float friction = 2f;
    private float initSpeed;
    private float minSpeed;
    private float initFriction;
    private float acceleration = 1.1f;
    private float deceleration = 0.14f;
    private float turnSpeed = 4.65f;	//Turning Speed 
    private float turnAngle;
    private float steer = 0;
    private float angle;
    private float angleLimit = 185f;
    private float accel;
    private float frictionModifier = 1f;
    private float rotModifier = 1f;
    private float tiltSpeed = 3.65f;
    private float tiltAngle = 19f;
    private int rotConstant = 30;
    private float turbo = 1.0f;

    private Vector3 wantedAngularVelocity = Vector3.zero;

    public Transform carBody;
    private int side;

    private void Start()
    {
        rb = GetComponent<Rigidbody>();
        initFriction = friction;
        initSpeed = speed;
        // The handbrake eases speed toward this floor; e.g. 11.3 * 0.75 = 8.475.
        minSpeed = initSpeed * 0.75f;
    }
		
	private void FixedUpdate ()
    {
        if (GameManager.Instance.isPaused()) return;
        
        Drive();
	}

    private void Update()
    {
        if (GameManager.Instance.isPaused()) return;

        Ctrl();
        Tilting();

        // boost effect
        if (turbo > 1.0f)
        {
            // turbo falls by elapsed seconds, so a Boost of 1.3 lasts about 0.3 s; accel -1
            // pitches the body in Tilting.
            accel = -1f;
            turbo -= Time.deltaTime;            
            GameManager.Instance.EnemyClose(true);
        }
        else // original constant speed over time
        {
            turbo = 1f;
            accel = 0f;
            GameManager.Instance.EnemyClose(false);
        }
    }

    private void Ctrl()
    {
        if(bump) return;

        angle = Vector3.Angle(curVel, transform.forward);

        if (Handbrake())
        {
            frictionModifier = Mathf.Lerp(frictionModifier, 0.5f, Time.deltaTime * frictionModifier);
            rotModifier = Mathf.Lerp(rotModifier, 0.1f, Time.deltaTime * 0.2f);
        }
        else
        {
            frictionModifier = Mathf.Lerp(frictionModifier, 1f, Time.deltaTime * 5);
            rotModifier = Mathf.Lerp(rotModifier, 1f, Time.deltaTime * 5);
        }
        
        //steering
        if (Input.touchCount == 1)
        {
            // A touch exactly at the centre keeps the previous side. With two fingers (handbrake),
            // the last side keeps steering.
            if (Input.GetTouch(0).position.x > Screen.width / 2) side = 1;
            else if (Input.GetTouch(0).position.x < Screen.width / 2) side = -1;
        }

        //right
        if (Input.touchCount > 0 && side > 0 || Input.GetKey(KeyCode.D))
        {
            steer = Mathf.Lerp(steer, 1, Time.deltaTime * turnSpeed);
            Friction();
        }

        //left
        else if (Input.touchCount > 0 && side < 0 || Input.GetKey(KeyCode.A))
        {
            steer = Mathf.Lerp(steer, -1, Time.deltaTime * turnSpeed);
            Friction();
        }

        //reset
        else
        {
            // Releasing input snaps steer to zero at once, while friction eases back to its
            // starting value.
            steer = 0;
            friction = Mathf.Lerp(friction, initFriction, Time.deltaTime * acceleration);
        }

        turnAngle = steer * turnSpeed;
        
        if (grounded)
        {          
            // E.g. full steer with a 0.02 fixed step: 4.65 * 0.02 * 30 = 2.79 rad/s about up.
            wantedAngularVelocity = Vector3.up * turnAngle * rotModifier * Time.fixedDeltaTime * rotConstant;
            // curVel is a heading whose length comes from friction; Drive multiplies it by speed.
            Vector3 newVel2 = (transform.forward * friction) * rotModifier * turbo;

            // Without the handbrake, the blend rate grows with friction squared (4 at the initial
            // 2), so the car follows its nose quickly. With it, the car drifts.
            if (Handbrake()) curVel = Vector3.Lerp(curVel, newVel2, Time.deltaTime * frictionModifier);
            else curVel = Vector3.Lerp(curVel, newVel2, (friction * friction)  * Time.deltaTime * frictionModifier);

            //brake
            if (Handbrake())
            {
                speed = Mathf.Lerp(speed, minSpeed, Time.deltaTime * deceleration);
            }
            else if (speed < initSpeed)
            {
                speed = Mathf.Lerp(speed, initSpeed, Time.deltaTime * acceleration);
            }
            else
            {
                speed = initSpeed;
            }

            Skidmarks();
        }
        else
        {
            // While airborne, speed eases toward zero and the heading and spin targets stay
            // frozen.
            speed = Mathf.Lerp(speed, 0f, Time.deltaTime * deceleration);
        }
    }
    
    private void Drive()
    {
        if (bump) return;

        // Velocities are assigned outright each physics step, not added as forces.
        rb.angularVelocity = wantedAngularVelocity;
        rb.velocity = curVel * speed;

        // die
        if (transform.position.y < -5) Bump();
    }		

    private void Friction()
    {		
        if (angle < angleLimit && angle > -angleLimit)
        {
            // While the car is steering, friction eases slowly (rate 0.14) toward 0.95, which
            // shortens curVel and can trigger skidding.
            friction = Mathf.Lerp(friction, sideFriction, Time.deltaTime * deceleration);			
        }
        else
        {
            friction = Mathf.Lerp(friction, initFriction, Time.deltaTime * acceleration);
        }
    }

    public void Tilting()
    {
        // accel 0 or -1 gives a pitch of 0 or -5 degrees; steer ±1 gives a roll of ±19 degrees.
        float xAngle = accel * 5;
        float zAngle = steer * tiltAngle;
        Quaternion maxRotation = Quaternion.Euler(xAngle, 0f, zAngle);

        if (carBody) carBody.localRotation = Quaternion.Slerp(carBody.localRotation, maxRotation, Time.deltaTime * tiltSpeed);
    }

    private void Skidmarks()
    {
        // Squared lengths avoid a square root. E.g. at friction 2, skid is set when curVel is
        // shorter than 1.6.
        if (steer > 0.7f || (steer < -0.7f) || (curVel.sqrMagnitude < ((friction*0.8f) * (friction*0.8f))))
        {
            skid = true;
        }
        else
        {
            skid = false;
        }
    }

    private void Bump()
    {
        Debug.Log("death");
    }
    
    public void Boost()
    {
        // While above 1, turbo scales the target velocity in Ctrl.
        turbo = 1.3f;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.GetComponent<RemoveAnim>()) collision.gameObject.GetComponent<RemoveAnim>().GotHit();
    }

    public bool Handbrake()
    {
        // Two touches or Space count as the handbrake; a single touch steers.
        if (Input.touchCount == 2 || Input.GetKey(KeyCode.Space)) return true;
        else return false;
    }
}
