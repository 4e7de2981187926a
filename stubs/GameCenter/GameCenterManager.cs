// Stand-in for Stan's Assets "iOS Native" GameCenterManager (Game Center sign-in and
// leaderboards, achievements) with ISN_Result. init() signs in at once unless GameServicesDevice.SignInRefused;
// IsInitialized is true only while signed in (the game reads it as its signed-in test). Scores
// (best kept; a double is sent as hundredths, as the plugin does) live in memory while the program
// runs, with achievement progress in percent; answers arrive through the events (see ServiceAccount.Answer). The Show calls print the
// service's screen as "[Game Center] ..." lines.
using System;

public class ISN_Result
{
	public bool IsSucceeded { get; private set; }

	public ISN_Result(bool isSucceeded)
	{
		IsSucceeded = isSucceeded;
	}
}

public class GameCenterManager
{
	private static readonly ServiceAccount s_account = new ServiceAccount("[Game Center]", 2);

	public static Action<ISN_Result> OnAuthFinished = delegate {};
	public static Action<ISN_Result> OnScoreSubmitted = delegate {};

	public static bool IsInitialized { get; private set; }

	public static void init()
	{
		if(IsInitialized) return;
		IsInitialized = !GameServicesDevice.SignInRefused;
		bool succeeded = IsInitialized;
		ServiceAccount.Answer(() => OnAuthFinished(new ISN_Result(succeeded)));
	}

	public static void ReportScore(long score, string leaderboardId)
	{
		if(!IsInitialized) return;
		bool succeeded = s_account.Submit(leaderboardId, score);
		ServiceAccount.Answer(() => OnScoreSubmitted(new ISN_Result(succeeded)));
	}

	public static void ReportScore(double score, string leaderboardId)
	{
		ReportScore((long)Math.Round(score * 100), leaderboardId);
	}

	public static void SubmitAchievement(float percent, string achievementId)
	{
		if(IsInitialized) s_account.SubmitPercent(achievementId, percent);
	}

	public static void ShowAchievements()
	{
		if(IsInitialized) s_account.ShowPercentAchievements();
		else s_account.Print("not signed in");
	}

	public static void ShowLeaderboards()
	{
		Show(null);
	}

	public static void ShowLeaderboard(string leaderboardId)
	{
		Show(leaderboardId);
	}

	private static void Show(string leaderboardId)
	{
		if(IsInitialized) s_account.ShowLeaderboards(leaderboardId);
		else s_account.Print("not signed in");
	}
}
