using System;

/// <summary>
/// The game services back end: Google Play, Amazon GameCircle or Game Center.
/// </summary>
public interface IGameServices
{
    bool SignedIn { get; }

    void Initialise(LeaderboardBase[] leaderBoardData, AchievementBase[] achievementData, Action onSignedIn, Action onSignInFailed, Action onSignedOut);

    void ShowLeaderboard(string leaderboadID);

    void ShowAllLeaderboards();

    void ShowAchievements();

    void SubmitScore(int score, string leaderboardId);

    void SubmitScore(float score, string leaderboardId);

    /// <summary>
    /// Incremental achievement progress.
    /// </summary>
    void SubmitAchievement(string id, double increment, double value, double target, double submitMultiplier);

    /// <summary>
    /// Standard achievement; it unlocks once the value reaches the target.
    /// </summary>
    void SubmitAchievement(string id, double value, double target);

    void SignIn();

    void SignOut();
}
