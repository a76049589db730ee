/*
 * Keeps a launched arrow pointed along its flight and reports one result per arrow to the game
 * manager. A solid hit scores by the hit object's Target value, or a ring trigger calls
 * RegisterRingHit with a ring score. Either path freezes the arrow and returns the camera to the
 * player half a second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Arrow : MonoBehaviour
{
    private bool hasLanded = false;
    private bool hasScored = false;
    private Rigidbody rb;

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

    void Update()
    {
        if (!hasLanded && rb != null)
        {
            if (rb.linearVelocity.sqrMagnitude > 0.1f)
            {
                transform.rotation = Quaternion.LookRotation(rb.linearVelocity);
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // hasLanded and hasScored together stop either path from reporting a second result for the
        // same arrow.
        if (hasLanded || hasScored)
        {
            return;
        }

        // Ring colliders are skipped here so that the ring's trigger score is counted, not a plain
        // hit.
        if (collision.gameObject.GetComponent<TargetRing>() != null)
        {
            return;
        }

        hasLanded = true;

        int score = GetScore(collision);
        GameManager.Instance.RegisterArrowResult(score);

        StopArrow();
        StartCoroutine(ReturnCameraAfterDelay(0.5f));
    }

    public void RegisterRingHit(int score)
    {
        if (hasLanded || hasScored)
            return;
        hasScored = true;

        GameManager.Instance.RegisterArrowResult(score);

        StopArrow();
        StartCoroutine(ReturnCameraAfterDelay(0.5f));
    }

    IEnumerator ReturnCameraAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        CameraManager.Instance.ReturnToPlayer();
    }


    int GetScore(Collision collision)
    {
        Target target = collision.gameObject.GetComponent<Target>();

        if (target != null)
            return target.scoreValue;
        else
            return 0;
    }

    void StopArrow()
    {
        // Kinematic halts physics motion, and disabling the collider stops further collision and
        // trigger callbacks.
        rb.isKinematic = true;
        Collider col = GetComponent<Collider>();
        if (col != null)
            col.enabled = false;
    }
}
