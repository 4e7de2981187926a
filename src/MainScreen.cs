/*
 * Builds the main menu's labels and buttons once, wiring the buttons to the MainController and its
 * game services controller. Show and the per-frame Update both call Refresh, which rewrites every
 * label from the stats and the current language's terms and shows sign in or sign out by the
 * services' signed-in state. Initialise must run before Show and before any frame in which the
 * object is active, because Refresh uses the labels and controller it sets.
 */
using UnityEngine;

/// <summary>
/// The main menu: the bests, the two modes, the game services and the language.
/// </summary>
public class MainScreen : MonoBehaviour, IGameScreen
{
    private MainController m_mainController = null;

    private UILabel m_bestTime = null;
    private UILabel m_bestGates = null;
    private UILabel m_classic = null;
    private UILabel m_rush = null;
    private UILabel m_leaderboards = null;
    private UILabel m_achievements = null;
    private UILabel m_signIn = null;
    private UILabel m_signOut = null;
    private UILabel m_language = null;

    public void Initialise(MainController main)
    {
        m_mainController = main;
        GameServicesController services = main.GameServicesController;

        m_bestTime = UIController.AddLabel(gameObject, "BestTime", -440, 310, true);
        m_bestGates = UIController.AddLabel(gameObject, "BestGates", 440, 310, true);
        // The mode buttons ask the MainController to start a game rather than starting one, so it
        // can refuse.
        m_classic = UIController.AddButton(gameObject, "Classic", 0, 60, false, () => main.TryStartGame(GameplayController.GAME_MODE.CLASSIC));
        m_rush = UIController.AddButton(gameObject, "Rush", 0, -20, false, () => main.TryStartGame(GameplayController.GAME_MODE.RUSH));
        // These handlers are bound to this services instance, so later services changes are not
        // seen by these two buttons.
        m_leaderboards = UIController.AddButton(gameObject, "Leaderboards", 0, -100, false, services.ShowLeaderboards);
        m_achievements = UIController.AddButton(gameObject, "Achievements", 0, -180, false, services.ShowAchievements);
        // Sign in and sign out share a place; Refresh shows the one that applies.
        m_signIn = UIController.AddButton(gameObject, "SignIn", 440, -310, true, () => { services.SignIn(); Refresh(); });
        m_signOut = UIController.AddButton(gameObject, "SignOut", 440, -310, true, () => { services.SignOut(); Refresh(); });
        m_language = UIController.AddButton(gameObject, "Language", -440, -310, true, CycleLanguage);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        Refresh();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public bool OnBackPressed()
    {
        // Back on the main menu leaves the application; true marks the press as used.
        Application.Quit();
        return true;
    }

    void Update()
    {
        // Every frame, so the labels follow the language, and the sign-in state as it changes.
        Refresh();
    }

    private void CycleLanguage()
    {
        // CycleLanguage is private to MainController, so it is run by message, as a Unity button would.
        m_mainController.gameObject.SendMessage("CycleLanguage");
        Refresh();
    }

    private void Refresh()
    {
        GameStatsController stats = m_mainController.GameStatsController;
        bool signedIn = m_mainController.GameServicesController.SignedIn;

        // The best time is the classic best, stored in seconds and formatted for display.
        m_bestTime.text = UIController.Caption("BEST_TIME", UIController.FormatTime(stats.BestClassicTime));
        // The "BestGates" label shows the rush best; the classic best gates are not shown on this
        // screen.
        m_bestGates.text = UIController.Caption("BEST_GATES", stats.BestRushGates);
        m_classic.text = UIController.Term("CLASSIC");
        m_rush.text = UIController.Term("RUSH");
        m_leaderboards.text = UIController.Term("LEADERBOARDS");
        m_achievements.text = UIController.Term("ACHIEVEMENTS");
        m_signIn.text = UIController.Term("SIGN_IN");
        m_signOut.text = UIController.Term("SIGN_OUT");
        m_language.text = UIController.Term("LANGUAGE");
        // Exactly one of the two overlapping buttons is active at a time.
        m_signIn.gameObject.SetActive(!signedIn);
        m_signOut.gameObject.SetActive(signedIn);
    }
}
