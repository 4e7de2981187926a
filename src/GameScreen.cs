using UnityEngine;

/// <summary>
/// The HUD in play: the time in play (classic) or the time left (rush), the gates passed, and the
/// pause button. It beeps once a second in a rush's last seconds.
/// </summary>
public class GameScreen : MonoBehaviour, IGameScreen
{
    ///< The last seconds of a rush that beep.
    public const int RUSH_BEEP_SECONDS = 5;

    private MainController m_mainController = null;
    private GameplayController.GAME_MODE m_mode = GameplayController.GAME_MODE.CLASSIC;

    private UILabel m_time = null;
    private UILabel m_gates = null;
    private UILabel m_pause = null;

    ///< The rush's whole seconds left when last seen, so each second beeps once.
    private int m_lastSecondLeft = 0;

    public void Initialise(MainController main)
    {
        m_mainController = main;

        m_time = UIController.AddLabel(gameObject, "Time", -440, 310, true);
        m_gates = UIController.AddLabel(gameObject, "Gates", 0, 310, true);
        m_pause = UIController.AddButton(gameObject, "Pause", 440, 310, true, main.PauseGame);
    }

    public void SetMode(GameplayController.GAME_MODE mode)
    {
        m_mode = mode;
    }

    public void Show()
    {
        gameObject.SetActive(true);
        // Counted from the time shown, so a resume does not beep again for the current second.
        m_lastSecondLeft = RushSecondsLeft();
        Refresh();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public bool OnBackPressed()
    {
        m_mainController.PauseGame();
        return true;
    }

    void Update()
    {
        Refresh();

        if (m_mode == GameplayController.GAME_MODE.RUSH)
        {
            // Beeps as the time left drops to 5, 4, 3, 2 and 1 seconds.
            int secondLeft = RushSecondsLeft();
            if (secondLeft < m_lastSecondLeft && secondLeft >= 1 && secondLeft <= RUSH_BEEP_SECONDS && Mode().InPlay)
                m_mainController.MusicController.OnRushModeTimeOutBeep();
            m_lastSecondLeft = secondLeft;
        }
    }

    private GameMode Mode()
    {
        return m_mainController.GameplayController.GameMode(m_mode);
    }

    private int RushSecondsLeft()
    {
        RushGameMode rush = Mode() as RushGameMode;
        return rush != null ? (int)Mathf.Ceil(rush.TimeLeft) : 0;
    }

    private void Refresh()
    {
        ClassicGameMode classic = Mode() as ClassicGameMode;
        RushGameMode rush = Mode() as RushGameMode;

        if (classic != null)
        {
            m_time.text = UIController.Caption("TIME", UIController.FormatTime(classic.GameTime));
            m_gates.text = UIController.Caption("GATES", classic.GateCount);
        }
        else if (rush != null)
        {
            m_time.text = UIController.Caption("TIME_LEFT", RushSecondsLeft());
            m_gates.text = UIController.Caption("GATES", rush.GateCount);
        }
        m_pause.text = UIController.Term("PAUSE");
    }
}
