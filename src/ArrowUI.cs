/*
 * Shows one icon per remaining arrow. It updates each time the game manager reports an arrow
 * result and unsubscribes on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArrowUI : MonoBehaviour
{
    [SerializeField] private Image[] arrowIcons;

    void Start()
    {
        if (GameManager.Instance == null)
        {
            Debug.LogError("GameManager instance not found!");
            return;
        }

        GameManager.Instance.OnArrowShot += UpdateArrowUI;
        ResetUI();
    }

    void UpdateArrowUI(int arrowRemaining)
    {
        for (int i = 0; i < arrowIcons.Length; i++)
        {
            // Icons whose index is below the remaining count stay visible. With 5 icons and 3
            // remaining, icons 3 and 4 are hidden.
            arrowIcons[i].enabled = i < arrowRemaining;
        }
    }

    void ResetUI()
    {
        for (int i = 0; i < arrowIcons.Length; i++)
        {
            arrowIcons[i].enabled = true;
        }
    }

    void OnDestroy()
    {
        if (GameManager.Instance != null)
            GameManager.Instance.OnArrowShot -= UpdateArrowUI;
    }
}
