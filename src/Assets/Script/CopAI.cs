/*
 * Drives a chasing enemy car that steers toward the object tagged Player and pushes its rigidbody
 * at curVel times speed. Update runs Ctrl, which picks friction, grip and speed from how far the
 * heading has turned away from the velocity, then tilts the body and sets the brake lights from
 * skid. FixedUpdate applies the velocity and calls Rotate, which turns the car, updates steer and
 * measures the steerAngle that Ctrl reads on the next frame. Once bump is set, by falling below -5
 * or by hitting another CopAI, both loops stop moving the car. It reads speeds and game-over state
 * from GameManager.Instance.
 */
using UnityEngine;

public class CopAI : MonoBehaviour
{
    private Rigidbody rb;
    public Transform target;
    private bool bump;
    public float rotSpeed = 4.0f;
    [SerializeField]
    private bool grounded = true;
    private Vector3 curVel = Vector3.zero;
    private bool smoothTurn;
    public float speed = 11.3f;
    public float sideFriction = 0.8f;
    private float friction = 1.9f;
    private float initFriction;
    private float acceleration = 1.1f; //The speed at which the speed increases. Best to keep this and deceleration the same
    private float deceleration = 0.14f; //The speed at which the speed decreases.
    public float turnSpeed = 4.65f;
    private float turnAngle;
    private float steer;
    private float angleLimit = 185;
    public bool skid = true;
    private float frictionModifier = 1;
    public float minFriction = 0.5f; //The minimum friction when cornering. Lesser friction will result some serious drifting around corners.
    private float tiltSpeed = 2.0f;
    private float tiltAngle = 10.0f;
    private float ratinkaanto=20.0f;
    public Transform carBody;
    public Renderer[] brakeLights;
    private int rotModifier = 1;
    private int vaistoSuunta = 1;
    private Vector3 vaistoSuuntaVector3=Vector3.one;
    public float steerAngle;
    private float lastTurnValue;
    private float vaisto;
    private Vector3 wantedEuler;
    private bool obstacleAhead;
    private bool triggerEntered;

    private void Start() {
        rb = GetComponent<Rigidbody>();
        // initFriction keeps the starting grip so Ctrl can ease friction back to it, and
        // sideFriction is capped at that value so a slide never raises grip.
        initFriction = friction;
        if(sideFriction > friction) {
            sideFriction = friction;
        }
    }

    private void OnEnable() {
        bump = false;
        // When the object is re-enabled after game over, speed and target keep their previous
        // values.
        if (GameManager.Instance != null && GameManager.Instance.gameOver) {
            return;
        }
        if (GameManager.Instance != null) {
            speed = GameManager.Instance.getEnemyInitSpeed();
        }
        // The chase target is looked up again by the Player tag on every enable.
        target = GameObject.FindWithTag("Player").transform;        
    }

    private void Update() {
        if (GameManager.Instance.gameOver) {
            return;
        }
        Ctrl();
        Tilting();
        BrakeLights(skid);
    }
    private void FixedUpdate() {
        if (bump || !grounded || GameManager.Instance.gameOver) {
            return;
        }
        // Velocity is set outright each step rather than added to: curVel carries the heading,
        // with a length near friction, and speed scales it.
        rb.velocity = curVel * speed;
        Rotate();
    }
    private void Ctrl() {
        if (bump) return;
        // The car counts as grounded at or below y = 1. Above that, FixedUpdate stops driving it
        // and the airborne branch below turns gravity on.
        grounded = transform.position.y <= 1;

        float angle = Vector3.Angle(curVel, transform.forward);
        // steerAngle comes from the previous Rotate. Above 30 degrees, grip fades toward
        // minFriction and skid and friction are left alone. From 10 to 30 degrees, skid is set and
        // friction eases toward sideFriction. Below 10 degrees, full grip returns and skid is
        // cleared.
        if (steerAngle > 30) {
            frictionModifier = Mathf.Lerp(frictionModifier, minFriction, Time.deltaTime * 2);
        }
        else if (steerAngle > 10) {
            skid = true;
            if (angle < angleLimit && angle > -angleLimit) {
                friction = Mathf.Lerp(friction, sideFriction, Time.deltaTime * deceleration);
            }
            else {
                friction = Mathf.Lerp(friction, initFriction, Time.deltaTime * acceleration);
            }
        }
        else {
            frictionModifier = Mathf.Lerp(frictionModifier, 1, Time.deltaTime * 2);
            skid = false;
            friction = Mathf.Lerp(friction, initFriction, Time.deltaTime * acceleration);
        }

        if (grounded) {
            Vector3 forward = transform.forward * friction;
            // The blend factor is friction² · dt · frictionModifier. For example, 1.9² · 0.016 · 1
            // ≈ 0.058, so the velocity swings about 6% of the way toward the facing each frame at
            // 60 fps, and more slowly when grip is reduced.
            curVel = Vector3.Lerp(curVel, forward, friction * friction * Time.deltaTime * frictionModifier);
            // While skidding, speed is pulled back toward the initial speed. Driving straight, it
            // creeps toward the top speed at a quarter rate per second.
            if (skid) {
                speed = Mathf.Lerp(speed, GameManager.Instance.getEnemyInitSpeed(), Time.deltaTime * acceleration);
            }
            else {
                speed = Mathf.Lerp(speed, GameManager.Instance.getEnemyTopSpeed(), Time.deltaTime * 0.25f);
            }
        }
        else {
            // In the air, speed bleeds off slowly toward zero.
            speed = Mathf.Lerp(speed, 0, Time.deltaTime * deceleration);
            rb.useGravity = true;
        }
        if (transform.position.y < -5) {      //Kämmi haksahtanu veteen
            // Falling this far sets bump, which freezes all further driving and control.
            Bump();
        }


    }
    private void Rotate() {
        // The aim is flattened to yaw only and then offset by vaisto.
        Quaternion lookRot = Quaternion.LookRotation(target.position - transform.position);
        wantedEuler = lookRot.eulerAngles;
        wantedEuler.x = 0;
        wantedEuler.z = 0;
        wantedEuler.y += vaisto;
        lookRot = Quaternion.Euler(wantedEuler);
        // The slerp fraction is dt · rotSpeed · rotModifier. For example, a 0.02 s step gives 0.02
        // · 4 · 1 = 0.08 of the remaining turn.
        transform.rotation = Quaternion.Slerp(transform.rotation, lookRot, Time.deltaTime * rotSpeed*rotModifier);

        // steer drifts toward +1 or -1 depending on which way the yaw moved since the last step.
        // When the yaw did not move, steer settles toward 0 five times faster. Tilting turns steer
        // into body roll.
        if (transform.localEulerAngles.y > lastTurnValue) {
            steer = Mathf.Lerp(steer, 1, Time.deltaTime);
        }
        else if (transform.localEulerAngles.y < lastTurnValue) {
            steer = Mathf.Lerp(steer, -1, Time.deltaTime);
        }
        else {
            steer = Mathf.Lerp(steer, 0, Time.deltaTime * 5);
        }
        // Ctrl reads this on the next Update to choose its friction branch.
        steerAngle = Vector3.Angle(curVel, transform.forward);

        lastTurnValue = transform.localEulerAngles.y;
        // Pitch and roll are zeroed so the root stays level, and any lean appears only on carBody.
        transform.localEulerAngles = new Vector3(0, lastTurnValue, 0);
    }

    public void Tilting() {
        float bodyX = 0;
        // A steer of ±1 gives ±10 degrees of roll.
        float bodyZ = steer * tiltAngle;
        if (GameManager.Instance.gameOver) {
            bodyZ = 0;
        }
        Quaternion targetRotation = Quaternion.Euler(bodyX, 0, bodyZ);
        if (carBody) {
            carBody.localRotation = Quaternion.Slerp(carBody.localRotation, targetRotation, Time.fixedDeltaTime * tiltSpeed);
        }
    }

    private void Bump() {
        Debug.Log("death");
        bump = true;
    }

    /// <summary>
    /// Hitting the player ends the game. Hitting another CopAI counts a crash, spawns an explosion
    /// here and stops this car, while the other car runs its own handler. Other bodies with
    /// RemoveAnim are told they were hit.
    /// </summary>
    private void OnCollisionEnter(Collision collision) {
        if (collision.gameObject.tag == "Player") {
            GameManager.Instance.GameOver();
        }
        else if (collision.gameObject.GetComponent<CopAI>()) {
            GameManager.Instance.CarCrash();
            GameManager.Instance.Explode(transform.position);
            Bump();
        }
        else if (collision.gameObject.GetComponent<RemoveAnim>()) {
            collision.gameObject.GetComponent<RemoveAnim>().GotHit();
        }
    }

    private void OnTriggerEnter(Collider other) {
        // A CarCtrl that enters this car's trigger gets a boost.
        if (other.GetComponent<CarCtrl>()) {
            other.GetComponent<CarCtrl>().Boost();
        }
    }

    private void BrakeLights(bool status){
        for(int i = 0; i < brakeLights.Length; i++){
            // The brake lights are on exactly while skid is true.
            brakeLights[i].enabled = status;
        }
    }
}
