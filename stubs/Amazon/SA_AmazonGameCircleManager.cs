// Stand-in for Stan's Assets "Amazon Native" SA_AmazonGameCircleManager (Amazon GameCircle sign-in,
// leaderboards and achievements) with its AMN_* results, SA_GCAchievement and the GameCircle SDK's
// LeaderboardScope. Connect succeeds at once unless GameServicesDevice.SignInRefused. Scores (best
// kept; the time board in whole seconds, as the game submits it) and achievement progress (percent,
// highest kept) live in memory while the program runs and are what the requests report back; each
// call answers through its event (see ServiceAccount.Answer). The overlays print the service's
// screen as "[GameCircle] ..." lines.
using System;
using System.Collections.Generic;

public enum LeaderboardScope { GlobalAllTime }

public class AMN_Result
{
	public bool isSuccess { get; internal set; }
}

public class AMN_InitializeResult : AMN_Result {}

public class AMN_SubmitLeaderboardResult : AMN_Result {}

public class AMN_RequestAchievementsResult : AMN_Result
{
	public List<SA_GCAchievement> AchievementList { get; internal set; }
}

public class AMN_RequestLocalPlayerScoreResult : AMN_Result
{
	public string LeaderboardID { get; internal set; }
	public long Score { get; internal set; }
}

public class SA_GCAchievement
{
	public string Id { get; internal set; }
	/// <summary>Progress in percent, 0..100; 100 is unlocked.</summary>
	public float Progress { get; internal set; }
}

public class SA_AmazonGameCircleManager
{
	private static SA_AmazonGameCircleManager s_instance;
	private static readonly ServiceAccount s_account = new ServiceAccount("[GameCircle]", 0);

	public static SA_AmazonGameCircleManager instance
	{
		get
		{
			if(s_instance == null) s_instance = new SA_AmazonGameCircleManager();
			return s_instance;
		}
	}

	public event Action<AMN_InitializeResult> OnInitializeResult = delegate {};
	public event Action<AMN_SubmitLeaderboardResult> OnSubmitLeaderboardReceived = delegate {};
	public event Action<AMN_RequestAchievementsResult> OnRequestAchievementsReceived = delegate {};
	public event Action<AMN_RequestLocalPlayerScoreResult> OnRequestLocalPlayerScoreReceived = delegate {};

	/// <summary>True while the player is signed in to GameCircle.</summary>
	public bool IsInitialized { get; private set; }

	public void Connect()
	{
		IsInitialized = !GameServicesDevice.SignInRefused;
		AMN_InitializeResult result = new AMN_InitializeResult { isSuccess = IsInitialized };
		ServiceAccount.Answer(() => OnInitializeResult(result));
	}

	public void Disconnect()
	{
		IsInitialized = false;
	}

	public void SubmitLeaderBoardProgress(string leaderboardId, long score)
	{
		if(!IsInitialized) return;
		AMN_SubmitLeaderboardResult result = new AMN_SubmitLeaderboardResult { isSuccess = s_account.Submit(leaderboardId, score) };
		ServiceAccount.Answer(() => OnSubmitLeaderboardReceived(result));
	}

	public void RequestLocalPlayerScore(string leaderboardId, LeaderboardScope scope)
	{
		long best = 0;
		bool found = IsInitialized && s_account.TryGetBest(leaderboardId, out best);
		AMN_RequestLocalPlayerScoreResult result = new AMN_RequestLocalPlayerScoreResult { isSuccess = found, LeaderboardID = leaderboardId, Score = best };
		ServiceAccount.Answer(() => OnRequestLocalPlayerScoreReceived(result));
	}

	/// <summary>Records progress in percent; the service keeps the highest, up to 100.</summary>
	public void UpdateAchievementProgress(string achievementId, float progress)
	{
		if(IsInitialized) s_account.SubmitPercent(achievementId, progress);
	}

	/// <summary>Reports every achievement set up for the game with the player's progress.</summary>
	public void RequestAchievements()
	{
		List<SA_GCAchievement> list = new List<SA_GCAchievement>();
		if(IsInitialized)
		{
			foreach(KeyValuePair<string, int> setup in ServiceAccount.ACHIEVEMENTS) list.Add(new SA_GCAchievement { Id = setup.Key, Progress = s_account.GetPercent(setup.Key) });
		}
		AMN_RequestAchievementsResult result = new AMN_RequestAchievementsResult { isSuccess = IsInitialized, AchievementList = list };
		ServiceAccount.Answer(() => OnRequestAchievementsReceived(result));
	}

	public void ShowLeaderboardsOverlay()
	{
		if(IsInitialized) s_account.ShowLeaderboards(null);
		else s_account.Print("not signed in");
	}

	public void ShowAchievementsOverlay()
	{
		if(IsInitialized) s_account.ShowPercentAchievements();
		else s_account.Print("not signed in");
	}
}
