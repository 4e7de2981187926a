using System;
using UnityEngine;

/// <summary>
/// Picks the game services back end for the device, ties its leaderboards and achievements to the
/// game stats and passes its sign-in state on.
/// </summary>
public class GameServicesController : MonoBehaviour
{
    public const string CLASSIC_TIME_LEADERBOARD = "classic_time";
    public const string RUSH_GATES_LEADERBOARD = "rush_gates";
    public const string GATES_ACHIEVEMENT = "gates_100";
    public const double GATES_ACHIEVEMENT_TARGET = 100;
    public const string CLASSIC_MINUTE_ACHIEVEMENT = "classic_minute";
    public const double CLASSIC_MINUTE_TIME = 60;

    public event Action OnSignInSucceeded;
    public event Action OnSignedOut;

    private IGameServices m_services = null;
    private GameStatsController m_stats = null;
    private bool m_signedOutReported = false;

    public bool SignedIn
    {
        get
        {
            return m_services.SignedIn;
        }
    }

    public void Initialise(GameStatsController stats)
    {
        m_stats = stats;

        if (Application.platform == RuntimePlatform.IPhonePlayer)
            m_services = new GameServices_iOS();
        else if (SystemInfo.deviceModel.StartsWith("Amazon", StringComparison.Ordinal))
            m_services = new GameServices_Amazon();
        else
            m_services = new GameServices_GooglePlay();

        LeaderboardBase[] leaderboards = new LeaderboardBase[]
        {
            new Leaderboard<float>(CLASSIC_TIME_LEADERBOARD, () => m_stats.BestClassicTime, m_stats.SetBestClassicTimeIfGreater, m_services.SubmitScore, h => m_stats.OnBestClassicTimeChanged += h),
            new Leaderboard<int>(RUSH_GATES_LEADERBOARD, () => m_stats.BestRushGates, m_stats.SetBestRushGatesIfGreater, m_services.SubmitScore, h => m_stats.OnBestRushGatesChanged += h),
        };

        AchievementBase[] achievements = new AchievementBase[]
        {
            new IncrementalAchievement(GATES_ACHIEVEMENT, GATES_ACHIEVEMENT_TARGET, () => m_stats.TotalGates, m_stats.SetTotalGates, m_services.SubmitAchievement,
                h => m_stats.OnTotalGatesChanged += h, 1),
        };

        m_stats.OnBestClassicTimeChanged += (oldValue, newValue) => SubmitClassicMinute();
        m_services.Initialise(leaderboards, achievements, HandleSignedIn, HandleSignInFailed, HandleSignedOut);
    }

    public void SignIn()
    {
        m_services.SignIn();
    }

    public void SignOut()
    {
        bool wasSignedIn = m_services.SignedIn;
        m_signedOutReported = false;
        m_services.SignOut();

        // Only Google Play reports a sign-out; for a back end that signed out without saying so,
        // it is reported here so the choice is remembered.
        if (wasSignedIn && !m_signedOutReported && !m_services.SignedIn)
            HandleSignedOut();
    }

    public void ShowLeaderboards()
    {
        m_services.ShowAllLeaderboards();
    }

    public void ShowAchievements()
    {
        m_services.ShowAchievements();
    }

    /// <summary>
    /// The standard achievement for a classic run of a minute, sent with the best time; the back
    /// end unlocks it once the time reaches the target.
    /// </summary>
    private void SubmitClassicMinute()
    {
        m_services.SubmitAchievement(CLASSIC_MINUTE_ACHIEVEMENT, Math.Min(m_stats.BestClassicTime, CLASSIC_MINUTE_TIME), CLASSIC_MINUTE_TIME);
    }

    private void HandleSignedIn()
    {
        // A minute reached while signed out is sent now.
        SubmitClassicMinute();
        if (OnSignInSucceeded != null)
            OnSignInSucceeded();
    }

    private void HandleSignInFailed()
    {
        Debug.Log("Game services sign-in failed");
    }

    private void HandleSignedOut()
    {
        m_signedOutReported = true;
        if (OnSignedOut != null)
            OnSignedOut();
    }
}
