/*
 * Sets the object's world rotation to a pure yaw of the given degrees.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public void SetRotation(float value)
    {
        transform.rotation = Quaternion.Euler(0, value, 0);
    }
}
