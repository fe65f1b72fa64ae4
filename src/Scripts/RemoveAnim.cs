/*
 * Runs the removal sequence of an object that can be hit. After a hit, or after destroyDelay when
 * destroy is set, the collider is switched off, the Rigidbody is frozen, and the mesh blinks for
 * removingDelay seconds. The object is then destroyed or deactivated. OnEnable restores the
 * physics state recorded in Awake, so a deactivated object can be enabled and hit again. The
 * disabled flag means the blinking phase has not started.
 */
using UnityEngine;

public class RemoveAnim : MonoBehaviour {

    Renderer visibleMesh ;
    BoxCollider myCollider ;
    Rigidbody rb;

    float minLifespan = 0;
    public float destroyDelay = 10f;
    public float delayUntilActive = 0f;
    public bool destroy = false;

    float setBlinkRate = 0.135f;
    float blinkRate = 0.135f;
    bool renderOn = true;
    float lastBlink = 0;

    float removingDelay = 1.1f;
    float deathTime = 0;
    bool disabled = false;

    bool origRbGravitySet;
    bool origRbKinematicSet;

    bool hitDone = false;

    void Awake () {
        // Computed only once, in Awake, so the grace period before GotHit takes effect does not
        // restart when the object is re-enabled.
        minLifespan = Time.time + delayUntilActive;
        if ( ! visibleMesh) visibleMesh = GetComponent<Renderer>();
        if ( ! myCollider ) myCollider = GetComponent<BoxCollider>();
        if ( ! rb ) rb = GetComponent<Rigidbody>();
        origRbGravitySet = rb.useGravity;
        origRbKinematicSet = rb.isKinematic;
    }

    void OnEnable () {
        disabled = true;
        hitDone = false;
        rb.useGravity = origRbGravitySet;
        rb.isKinematic = origRbKinematicSet;
        myCollider.enabled = true;
        // Hides the mesh, but because disabled is true the next Update turns it back on.
        Blink(false);
        if (destroy) {
            Invoke("LifespanEnded", destroyDelay);
        }
    }

    void Update () {

        // blinking on/off
        if (disabled) {
            if ( ! renderOn) {
                Blink(true);
            }
            return;
        } else {
            if (Time.time > blinkRate + lastBlink) {
                if (renderOn) {
                    Blink(false);
                } else {
                    Blink(true);
                }
                lastBlink = Time.time;
            }
            // hide after delay
            if (Time.time > deathTime) {
                RemoveDone();
            }
        } // not disabled;
    } // Update()

    public void GotHit () {
        if (hitDone) return;
        // Hits that come before minLifespan are ignored, not queued.
        if (Time.time < minLifespan) return ;
        // Cancels the scheduled LifespanEnded so the removal sequence starts only once.
        CancelInvoke ();
        hitDone = true;
        myCollider.enabled = false;
        deathTime = Time.time + removingDelay;
        rb.useGravity = false;
        rb.isKinematic = true;
        disabled = false;
    }

    public void LifespanEnded () {
        if (hitDone) return ;
        hitDone = true;
        myCollider.enabled = false;
        deathTime = Time.time + removingDelay;
        rb.useGravity = false;
        rb.isKinematic = true;
        disabled = false;
    }

    void RemoveDone () {
        // Switches the mesh back on so a deactivated object is visible when it is enabled again.
        visibleMesh.enabled = true;
        if (destroy) {
            Destroy(gameObject);
        } else {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Visible phases last setBlinkRate (0.135 s) and hidden phases half of that (0.0675 s).
    /// </summary>
    void Blink (bool state) {
        visibleMesh.enabled = state;
        renderOn = state;
        if (renderOn) {
            blinkRate = setBlinkRate;
        } else {
            blinkRate = setBlinkRate / 2;
        }
    }

}
