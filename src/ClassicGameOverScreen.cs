/*
 * Shows the result of a finished classic run, with its time, gates passed and best classic time,
 * plus Retry and Home buttons. Initialise must run first, once: it creates the labels and buttons
 * and keeps both controllers. Show activates the screen and fills every text from the terms and
 * GameStatsController each time. Hide only deactivates it.
 */
using UnityEngine;

/// <summary>
/// The end of a classic run: its time and gates and the best time; retry or go home.
/// </summary>
public class ClassicGameOverScreen : MonoBehaviour, IGameScreen
{
    private MainController m_mainController = null;
    private UIController m_uiController = null;

    private UILabel m_gameOver = null;
    private UILabel m_time = null;
    private UILabel m_gates = null;
    private UILabel m_bestTime = null;
    private UILabel m_retry = null;
    private UILabel m_home = null;

    public void Initialise(UIController uiController, MainController main)
    {
        m_mainController = main;
        m_uiController = uiController;

        // The labels get their text only in Show, so each showing reads the current terms and
        // stats.
        m_gameOver = UIController.AddLabel(gameObject, "GameOver", 0, 200, false);
        m_time = UIController.AddLabel(gameObject, "Time", 0, 100, false);
        m_gates = UIController.AddLabel(gameObject, "Gates", 0, 40, false);
        m_bestTime = UIController.AddLabel(gameObject, "BestTime", 0, -20, false);
        // Retry calls MainController.RestartGame directly; Home goes to the main screen.
        m_retry = UIController.AddButton(gameObject, "Retry", -200, -160, false, main.RestartGame);
        m_home = UIController.AddButton(gameObject, "Home", 200, -160, false, uiController.ShowMain);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        // The run's stats are submitted before the game over reaches the UI, so they are final here.
        GameStatsController stats = m_mainController.GameStatsController;
        m_gameOver.text = UIController.Term("GAME_OVER");
        m_time.text = UIController.Caption("TIME", UIController.FormatTime(stats.LastTime));
        m_gates.text = UIController.Caption("GATES", stats.LastClassicGates);
        m_bestTime.text = UIController.Caption("BEST_TIME", UIController.FormatTime(stats.BestClassicTime));
        m_retry.text = UIController.Term("RETRY");
        m_home.text = UIController.Term("HOME");
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Does the same as Home and reports true.
    /// </summary>
    public bool OnBackPressed()
    {
        m_uiController.ShowMain();
        return true;
    }
}
