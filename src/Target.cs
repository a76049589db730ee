/*
 * Holds the base score that an arrow earns when it hits this target.
 */
using UnityEngine;

public class Target : MonoBehaviour
{
    public int scoreValue = 10;
}
