/*
 * Scores an arrow that enters the ring's trigger as the parent target's value times the
 * multiplier, or zero when there is no parent.
 */
using UnityEngine;

public class TargetRing : MonoBehaviour
{
    public int multiplier = 1;

    private Target parentTarget;

    void Awake()
    {
        parentTarget = GetComponentInParent<Target>();
    }

    void OnTriggerEnter(Collider other)
    {
        Arrow arrow = other.GetComponent<Arrow>();

        if (arrow != null)
        {
            // Example: a scoreValue of 10 with a multiplier of 3 gives 30.
            int score = (parentTarget != null) ? parentTarget.scoreValue * multiplier : 0;
            arrow.RegisterRingHit(score);
        }
       
    }
}
