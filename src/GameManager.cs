/*
 * A persistent singleton that counts arrows and score and switches scenes by game state. The
 * shooter calls CanShoot and RegisterArrowLaunch before firing. Arrows call RegisterArrowResult
 * when they stop, which raises OnArrowShot with the number of arrows left. After the last result
 * it raises OnRoundFinished and loads the score scene.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    [SerializeField] int totalArrow = 5;
    [SerializeField] int arrowShot = 0;
    [SerializeField] int arrowLaunched = 0;
    [SerializeField] int totalScore = 0;

    public GameState currentState = GameState.Title;
    public int TotalScore { get { return totalScore; } }

    public event Action<int> OnArrowShot;
    public event Action OnRoundFinished;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // A later copy, for example one brought in by a reloaded scene, is destroyed, so the
            // counts stay in the first instance.
            Destroy(gameObject);
        }
    }

    public void ResetGameValues()
    {
        totalScore = 0;
        arrowShot = 0;
        arrowLaunched = 0;
    }

    #region Game Logic
    public bool CanShoot()
    {
        // Counting launches rather than results blocks extra shots while earlier arrows are still
        // in flight. With totalArrow at 5, the sixth launch is refused.
        return arrowLaunched < totalArrow && currentState == GameState.Playing;
    }

    public void RegisterArrowLaunch()
    {
        arrowLaunched++;
    }

    public void RegisterArrowResult(int score)
    {
        // An arrow counts as shot when it lands; CanShoot counts launches instead.
        arrowShot++;
        totalScore += score;
        
        int remaining = totalArrow - arrowShot;
        OnArrowShot?.Invoke(remaining);

        if (arrowShot >= totalArrow)
        {
            OnRoundFinished?.Invoke();

            // Passing false here keeps this state change from resetting any values, which matters
            // for the Playing branch below.
            SetState(GameState.GameOver, isNewGame: false);
        }
    }
    #endregion

    #region State Management
    public void SetState(GameState newState, bool isNewGame = true)
    {
        currentState = newState;

        switch (newState)
        {
            case GameState.Title:
                SceneManager.LoadScene("TitleMenu");
                break;

            case GameState.Playing:
                // The reset happens before the scene load, so the new scene starts with zero score
                // and zero arrows used.
                if (isNewGame) ResetGameValues();
                SceneManager.LoadScene("Game");
                break;

            case GameState.GameOver:
                SceneManager.LoadScene("Score");
                break;
        }
    }
    #endregion
    
    public enum GameState
    {
        Title,
        Playing,
        GameOver
    }
}
