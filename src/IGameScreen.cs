/// <summary>
/// A screen of the game's UI; the UIController shows one at a time and raises OnScreenShown with it.
/// </summary>
public interface IGameScreen
{
    /// <summary>
    /// Shows the screen with its labels up to date.
    /// </summary>
    void Show();

    /// <summary>
    /// Hides the screen.
    /// </summary>
    void Hide();

    /// <summary>
    /// Does the screen's hardware back action; true when the press was used.
    /// </summary>
    bool OnBackPressed();
}
