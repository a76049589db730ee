/*
 * Shows the final score when a score label is assigned, and starts or quits the game from buttons.
 */
using UnityEngine;
using TMPro;

public class UIManager : MonoBehaviour
{
    [SerializeField] private TMP_Text scoreText;

    void Start()
    {
        if (scoreText != null)
        {
            scoreText.text = "Score : " + GameManager.Instance.TotalScore.ToString();
        }  
    }

    public void StartGame()
    {
        GameManager.Instance.ResetGameValues();
        // With isNewGame left at its default, SetState resets the values a second time before
        // loading the Game scene.
        GameManager.Instance.SetState(GameManager.GameState.Playing);
    }

    public void ExitGame()
    {
        Debug.Log("Quitting game");
        Application.Quit();
    }
}
