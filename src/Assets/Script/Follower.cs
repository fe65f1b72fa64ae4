/*
 * Moves this object to follow a target, placed zOffset units along the target's direction of
 * travel. It updates either in LateUpdate or in FixedUpdate, as useFixedUpdate chooses. The travel
 * direction is the change in target position since the previous update, stored in targetPrevPos. A
 * coroutine waits one frame and then snaps the object ahead of the target along its facing. A lost
 * target is found again by the Player tag, and with smooth set the object eases toward the wanted
 * point instead of jumping.
 */
using UnityEngine;
using System.Collections;

public class Follower : MonoBehaviour
{

    public Transform target;                    //other cars or player
    public float zOffset;
    private Vector3 targetPrevPos;              //used to estimate driving direction
    public float smoothSpeed = 3.5f;
    public bool smooth;
    private Vector3 dir;
    private Vector3 wantedPos;
    public bool useFixedUpdate;
    public Camera myCamera;                     //if camera is added (just ShakeOnCollision), use this for special fx
    private Vector3 defaultPos;                 //initial position of camera (might move due game being ran on different machines)
    private Vector3 defaultRot;                 //initial rotation of camera

    private void Awake()
    {
        defaultPos = new Vector3(60.80769f, 81.49758f, -60.80768f);
        defaultRot = new Vector3(44.996f, -44.751f, 0);
    }

    private void Start()
    {
        StartCoroutine("DelayStart");
    }

    public void KameraEfekti(int efektiNro)
    {
        if (myCamera)
        {
            // Sends the number to any Vaihto method on the camera's object. Nothing happens
            // without myCamera.
            myCamera.gameObject.SendMessage("Vaihto", efektiNro);
        }
    }

    public void SetTarget(Transform tgt)
    {
        MyDebug.Log("setting target to: " + tgt);
        target = tgt;
    }

    private IEnumerator DelayStart()
    {
        yield return null;
        if (target != null)
        {
            // The first placement uses target.forward because no previous position exists yet to
            // give a travel direction.
            dir = target.forward;
            dir.Normalize();
            wantedPos = target.position + dir * zOffset;
            transform.position = wantedPos;
        }
    }

    private void LateUpdate()
    {
        if (useFixedUpdate)
        {
            return;
        }
        if (!target)
        {
            MyDebug.Log("target missing");
            target = GameObject.FindWithTag("Player").transform;
        }
        // With zOffset 0, the direction step is skipped and the point is one unit above the
        // target. A target that has not moved gives a zero direction, because Normalize returns
        // zero for a near-zero vector, so the point also lands one unit above it.
        if (zOffset != 0)
        {
            dir = target.position - targetPrevPos;
            dir.Normalize();
            // For example, a target moving along +x with zOffset 5 gives target + (5, 1, 0).
            wantedPos = target.position + dir * zOffset + Vector3.up;
        }
        else
        {
            wantedPos = target.position + Vector3.up;
        }
        if (!smooth)
        {
            transform.position = wantedPos;
        }
        else
        {
            // Each frame the object covers dt · smoothSpeed of the gap, for example 0.016 · 3.5 ≈
            // 5.6%.
            transform.position = Vector3.Lerp(transform.position, wantedPos, Time.deltaTime * smoothSpeed);
        }
        // The position is stored after use, so the next update measures one frame of movement.
        targetPrevPos = target.position;
    }
    private void FixedUpdate()
    {
        if (!useFixedUpdate)
        {
            return;
        }
        if (!target)
        {
            MyDebug.Log("target missing");
            target = GameObject.FindWithTag("Player").transform;
        }
        dir = target.position - targetPrevPos;
        dir.Normalize();
        // The fixed-step path adds no upward offset and applies zOffset even when it is 0.
        wantedPos = target.position + dir * zOffset;
        if (!smooth)
        {
            transform.position = wantedPos;
        }
        else
        {
            transform.position = Vector3.Lerp(transform.position, wantedPos, Time.deltaTime * smoothSpeed);
        }
        targetPrevPos = target.position;
    }
}
