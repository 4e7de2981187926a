using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Owns the screens, shows one at a time and routes the hardware back button to the shown one.
/// Also holds the helpers the screens build their widgets with.
/// </summary>
public class UIController : MonoBehaviour
{
    ///< Size of every widget, in pixels.
    public const int WIDGET_WIDTH = 320;
    public const int WIDGET_HEIGHT = 64;
    ///< How far an edge widget moves inwards on an Android TV, into the safe area.
    public const int TV_OFFSET_X = 64;
    public const int TV_OFFSET_Y = 36;

    public event Action<IGameScreen> OnScreenShown;

    private MainController m_mainController = null;
    private BackgroundGrid m_uiGrid = null;

    private MainScreen m_mainScreen = null;
    private GameScreen m_gameScreen = null;
    private PauseScreen m_pauseScreen = null;
    private ClassicGameOverScreen m_classicGameOverScreen = null;
    private RushGameOverScreen m_rushGameOverScreen = null;
    private IGameScreen m_currentScreen = null;

    public void Initialise(BackgroundGrid uiGrid, MainController main, string testLanguage)
    {
        m_uiGrid = uiGrid;
        m_mainController = main;

        if (!string.IsNullOrEmpty(testLanguage))
            I2.Loc.LocalizationManager.CurrentLanguage = testLanguage;

        m_mainScreen = CreateScreen<MainScreen>("MainScreen");
        m_mainScreen.Initialise(main);
        m_gameScreen = CreateScreen<GameScreen>("GameScreen");
        m_gameScreen.Initialise(main);
        m_pauseScreen = CreateScreen<PauseScreen>("PauseScreen");
        m_pauseScreen.Initialise(main);
        m_classicGameOverScreen = CreateScreen<ClassicGameOverScreen>("ClassicGameOverScreen");
        m_classicGameOverScreen.Initialise(this, main);
        m_rushGameOverScreen = CreateScreen<RushGameOverScreen>("RushGameOverScreen");
        m_rushGameOverScreen.Initialise(this, main);

        HardwareBackButton.RegisterListener(OnBackPressed);
    }

    public void ShowMain()
    {
        Show(m_mainScreen);
    }

    public void ShowPause()
    {
        Show(m_pauseScreen);
    }

    /// <summary>
    /// Shows the HUD for the mode; the grid takes its next colour over the transition time.
    /// </summary>
    public void ShowGame(GameplayController.GAME_MODE mode, float transitionTime)
    {
        m_uiGrid.Transition(m_mainController.ColourController.GridColour, transitionTime);
        m_gameScreen.SetMode(mode);
        Show(m_gameScreen);
    }

    public void ShowClassicGameOver()
    {
        Show(m_classicGameOverScreen);
    }

    public void ShowRushGameOver()
    {
        Show(m_rushGameOverScreen);
    }

    private void Show(IGameScreen screen)
    {
        if (m_currentScreen != null)
            m_currentScreen.Hide();
        m_currentScreen = screen;
        screen.Show();

        // Raised last: a listener may show another screen straight away (the soak test starts a game).
        if (OnScreenShown != null)
            OnScreenShown(screen);
    }

    private T CreateScreen<T>(string name) where T : MonoBehaviour
    {
        GameObject root = new GameObject(name);
        // Built hidden, so the widgets' AnchorOffsetTV wakes only when the screen is first shown,
        // after its Widget is set.
        root.SetActive(false);
        root.transform.parent = transform;
        return root.AddComponent<T>();
    }

    private bool OnBackPressed()
    {
        return m_currentScreen != null && m_currentScreen.OnBackPressed();
    }

    /// <summary>
    /// Adds a label on a new child of the screen, centred at (x, y) pixels from the screen's centre.
    /// An edge widget also gets an AnchorOffsetTV that moves it inwards on an Android TV.
    /// </summary>
    public static UILabel AddLabel(GameObject screen, string name, int x, int y, bool edge)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = screen.transform;
        UILabel label = go.AddComponent<UILabel>();
        label.leftAnchor.absolute = x - WIDGET_WIDTH / 2;
        label.rightAnchor.absolute = x + WIDGET_WIDTH / 2;
        label.bottomAnchor.absolute = y - WIDGET_HEIGHT / 2;
        label.topAnchor.absolute = y + WIDGET_HEIGHT / 2;

        if (edge)
        {
            AnchorOffsetTV offset = go.AddComponent<AnchorOffsetTV>();
            offset.Widget = label;
            offset.OffsetX = -Math.Sign(x) * TV_OFFSET_X;
            offset.OffsetY = -Math.Sign(y) * TV_OFFSET_Y;
        }
        return label;
    }

    /// <summary>
    /// Adds a button: a label for its caption, on a GameObject named as the button, with a UIButton
    /// that calls onClick.
    /// </summary>
    public static UILabel AddButton(GameObject screen, string name, int x, int y, bool edge, EventDelegate.Callback onClick)
    {
        UILabel caption = AddLabel(screen, name, x, y, edge);
        UIButton button = caption.gameObject.AddComponent<UIButton>();
        EventDelegate.Add(button.onClick, onClick);
        return caption;
    }

    /// <summary>
    /// The term's text in the current language.
    /// </summary>
    public static string Term(string term)
    {
        return I2.Loc.LocalizationManager.GetTermTranslation(term);
    }

    /// <summary>
    /// The term's text followed by a value, e.g. "Gates: 4".
    /// </summary>
    public static string Caption(string term, object value)
    {
        return Term(term) + ": " + Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Seconds with hundredths, as the leaderboards keep them.
    /// </summary>
    public static string FormatTime(float seconds)
    {
        return seconds.ToString("0.00", CultureInfo.InvariantCulture);
    }
}
