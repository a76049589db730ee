/*
 * Moves the main camera between a flying arrow and a player anchor by reparenting it, so the
 * camera tracks whatever it is attached to.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    public static CameraManager Instance;

    [SerializeField] Transform playerCameraAnchor;

    Camera mainCam;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        mainCam = Camera.main;
    }

    public void FollowArrow(Transform arrow)
    {
        mainCam.transform.SetParent(arrow);
        // The camera sits 1 unit up and 4 units behind in the arrow's own space, and it turns with
        // the arrow as the arrow rotates.
        mainCam.transform.localPosition = new Vector3(0, 1f, -4f);
        mainCam.transform.localRotation = Quaternion.identity;

    }

    public void ReturnToPlayer()
    {
        mainCam.transform.SetParent(playerCameraAnchor);
        mainCam.transform.localPosition = Vector3.zero;
        mainCam.transform.localRotation = Quaternion.identity;

    }
}
