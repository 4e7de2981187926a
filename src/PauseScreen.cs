using UnityEngine;

/// <summary>
/// Shown while a game is paused: resume it or restart it.
/// </summary>
public class PauseScreen : MonoBehaviour, IGameScreen
{
    private MainController m_mainController = null;

    private UILabel m_paused = null;
    private UILabel m_resume = null;
    private UILabel m_restart = null;

    public void Initialise(MainController main)
    {
        m_mainController = main;

        m_paused = UIController.AddLabel(gameObject, "Paused", 0, 120, false);
        m_resume = UIController.AddButton(gameObject, "Resume", 0, 0, false, main.ResumeGame);
        m_restart = UIController.AddButton(gameObject, "Restart", 0, -80, false, main.RestartGame);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        // The language only changes on the main screen, so the text is set as the screen is shown.
        m_paused.text = UIController.Term("PAUSED");
        m_resume.text = UIController.Term("RESUME");
        m_restart.text = UIController.Term("RESTART");
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public bool OnBackPressed()
    {
        m_mainController.ResumeGame();
        return true;
    }
}
