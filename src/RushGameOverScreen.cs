using UnityEngine;

/// <summary>
/// The end of a rush: its gates and the best gates; retry or go home.
/// </summary>
public class RushGameOverScreen : MonoBehaviour, IGameScreen
{
    private MainController m_mainController = null;
    private UIController m_uiController = null;

    private UILabel m_gameOver = null;
    private UILabel m_gates = null;
    private UILabel m_bestGates = null;
    private UILabel m_retry = null;
    private UILabel m_home = null;

    public void Initialise(UIController uiController, MainController main)
    {
        m_mainController = main;
        m_uiController = uiController;

        m_gameOver = UIController.AddLabel(gameObject, "GameOver", 0, 200, false);
        m_gates = UIController.AddLabel(gameObject, "Gates", 0, 100, false);
        m_bestGates = UIController.AddLabel(gameObject, "BestGates", 0, 40, false);
        m_retry = UIController.AddButton(gameObject, "Retry", -200, -160, false, main.RestartGame);
        m_home = UIController.AddButton(gameObject, "Home", 200, -160, false, uiController.ShowMain);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        // The run's stats are submitted before the game over reaches the UI, so they are final here.
        GameStatsController stats = m_mainController.GameStatsController;
        m_gameOver.text = UIController.Term("GAME_OVER");
        m_gates.text = UIController.Caption("GATES", stats.LastRushGates);
        m_bestGates.text = UIController.Caption("BEST_GATES", stats.BestRushGates);
        m_retry.text = UIController.Term("RETRY");
        m_home.text = UIController.Term("HOME");
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public bool OnBackPressed()
    {
        m_uiController.ShowMain();
        return true;
    }
}
