/*
 * Turns three UI sliders into an aim yaw, a launch pitch and a launch speed, and fires arrow
 * prefabs with that velocity. Slider changes reach the component through static callbacks that use
 * the static Instance set in Awake. Shoot asks the game manager whether a shot is allowed and
 * records the launch. It then spawns the arrow, and after 0.3 seconds it hands the arrow to the
 * camera to follow.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ArrowShooter : MonoBehaviour
{
    public static ArrowShooter Instance;
    [Header("UI Elements")]
    [SerializeField] private Slider directionSlider;
    [SerializeField] private Slider powerSlider;
    [SerializeField] private Slider angleSlider;
    [SerializeField] private TMP_Text powerValueText;
    [SerializeField] private TMP_Text angleValueText;

    [Header("Arrow Settings")]
    public Transform arrowSpawn;
    public GameObject arrowPrefab;
    public Animator animator;

    float currentDirection;
    float currentPower = 1f;
    float currentAngle;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        directionSlider.onValueChanged.AddListener(SliderCallback);
        angleSlider.onValueChanged.AddListener(AngleCallback);
        powerSlider.onValueChanged.AddListener(PowerCallback);
        // Every update method divides by 100, so a slider running from 0 to 100 covers the full
        // Lerp range.
        directionSlider.value = 50;
        powerSlider.value = 0;
        angleSlider.value = 0;
    }

    public static void SliderCallback(float value)
    {
        if (Instance != null)
        {
            Instance.UpdateDirection(value);
        }
    }

    public static void AngleCallback(float value)
    {
        if (Instance != null)
        {
            Instance.UpdateAngle(value);
        }
    }

    public static void PowerCallback(float value)
    {
        if (Instance != null)
        {
            Instance.UpdatePower(value);
        }
    }

    public void UpdateDirection(float sliderValue)
    {
        // Example: a slider value of 75 gives Lerp(-45, 45, 0.75), which is a yaw of 22.5 degrees.
        currentDirection = Mathf.Lerp(-45f, 45f, sliderValue / 100);

        transform.localRotation = Quaternion.Euler(0f, currentDirection, 0f);
    }

    public void UpdateAngle(float value)
    {
        currentAngle = Mathf.Lerp(0f, 90f, value / 100);
        angleValueText.text = Mathf.RoundToInt(currentAngle).ToString() + "°";

    }

    public void UpdatePower(float value)
    {
        // Example: a slider value of 50 gives a speed of 15.5. The label shows the raw slider
        // percent, not the speed.
        currentPower = Mathf.Lerp(1f, 30f, value / 100);
        powerValueText.text = Mathf.RoundToInt(value).ToString() + "%";
    }

    public void Shoot()
    {
        if (GameManager.Instance == null) return;

        if (!GameManager.Instance.CanShoot())
            return;
        GameManager.Instance.RegisterArrowLaunch();

        animator.SetTrigger("Shoot");

        GameObject arrow = Instantiate(arrowPrefab, arrowSpawn.position, arrowSpawn.rotation);

        Rigidbody rb = arrow.GetComponent<Rigidbody>();

        if (rb != null)
        {
            rb.isKinematic = false;

            // The direction comes from the angles alone, not from the spawn's rotation. The
            // negative pitch tips forward upward, so an angle of 90 fires straight up. The vector
            // has unit length, so currentPower is the launch speed.
            Vector3 shootDirection = Quaternion.Euler(-currentAngle, currentDirection, 0) * Vector3.forward;
            rb.linearVelocity = shootDirection * currentPower;
        }

        // The camera starts following only after a delay, rather than as soon as the arrow is
        // spawned.
        StartCoroutine(DelayFollowCamera(0.3f, arrow.transform));
    }

    IEnumerator DelayFollowCamera(float delay, Transform arrow)
    {
        yield return new WaitForSeconds(delay);
        CameraManager.Instance.FollowArrow(arrow);
    }
}
