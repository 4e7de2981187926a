// Stand-in for Stan's Assets "Android Native" GooglePlayManager (Google Play Games leaderboards
// and achievements) with GooglePlayResult, GPLeaderBoard, GPScore, GPBoardTimeSpan and
// GPCollectionType. Scores (best kept; the time board in hundredths, as the game submits it) and
// achievement steps live in memory while the program runs and are what the loads report back;
// each call answers with the plugin's event ("score_submited", "achievements_loaded",
// "score_request_received"; see ServiceAccount.Answer). The Show calls print the service's screen as "[Google Play] ..." lines.
using System.Collections.Generic;

public enum GPBoardTimeSpan { ALL_TIME }

public enum GPCollectionType { GLOBAL }

public class GooglePlayResult
{
	public bool isSuccess { get; private set; }

	internal GooglePlayResult(bool isSuccess)
	{
		this.isSuccess = isSuccess;
	}
}

public class GPScore
{
	public long score { get; internal set; }
}

/// <summary>A loaded leaderboard; reads the player's score as the service holds it.</summary>
public class GPLeaderBoard
{
	private readonly string m_id;

	internal GPLeaderBoard(string id)
	{
		m_id = id;
	}

	/// <summary>The player's best, or null when the player has no score on the board.</summary>
	public GPScore GetCurrentPlayerScore(GPBoardTimeSpan span, GPCollectionType collection)
	{
		long best;
		if(!GooglePlayManager.s_account.TryGetBest(m_id, out best)) return null;
		GPScore score = new GPScore();
		score.score = best;
		return score;
	}
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
	internal static readonly ServiceAccount s_account = new ServiceAccount("[Google Play]", 2);
	private static readonly Dictionary<string, GPAchievement> s_serviceAchievements = CreateAchievements();

	private readonly Dictionary<string, GPLeaderBoard> m_loadedLeaderboards = new Dictionary<string, GPLeaderBoard>();

	/// <summary>The achievements fetched by the last LoadAchievements.</summary>
	public Dictionary<string, GPAchievement> achievements { get; private set; }

	public GooglePlayManager()
	{
		achievements = new Dictionary<string, GPAchievement>();
	}

	private static bool Connected { get { return GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED; } }

	private static Dictionary<string, GPAchievement> CreateAchievements()
	{
		Dictionary<string, GPAchievement> all = new Dictionary<string, GPAchievement>();
		foreach(KeyValuePair<string, int> setup in ServiceAccount.ACHIEVEMENTS) all[setup.Key] = new GPAchievement(setup.Key, setup.Value);
		return all;
	}

	public void SubmitScoreById(string leaderboardId, long score)
	{
		if(!Connected) return;
		dispatch("score_submited", new GooglePlayResult(s_account.Submit(leaderboardId, score)));
	}

	public void LoadPlayerCenteredScores(string leaderboardId, GPBoardTimeSpan span, GPCollectionType collection, int maxResults)
	{
		bool found = Connected && System.Array.IndexOf(ServiceAccount.LEADERBOARDS, leaderboardId) >= 0;
		if(found) m_loadedLeaderboards[leaderboardId] = new GPLeaderBoard(leaderboardId);
		dispatch("score_request_received", new GooglePlayResult(found));
	}

	/// <summary>A leaderboard loaded by LoadPlayerCenteredScores, else null.</summary>
	public GPLeaderBoard GetLeaderBoard(string leaderboardId)
	{
		GPLeaderBoard board;
		return m_loadedLeaderboards.TryGetValue(leaderboardId, out board) ? board : null;
	}

	public void IncrementAchievementById(string id, int steps)
	{
		GPAchievement achievement = Find(id);
		if(achievement == null || achievement.type != GPAchievementType.TYPE_INCREMENTAL || steps <= 0) return;
		achievement.currentSteps = System.Math.Min(achievement.m_totalSteps, achievement.currentSteps + steps);
		if(achievement.currentSteps == achievement.m_totalSteps) achievement.state = GPAchievementState.STATE_UNLOCKED;
	}

	public void UnlockAchievementById(string id)
	{
		GPAchievement achievement = Find(id);
		if(achievement == null) return;
		achievement.state = GPAchievementState.STATE_UNLOCKED;
		if(achievement.type == GPAchievementType.TYPE_INCREMENTAL) achievement.currentSteps = achievement.m_totalSteps;
	}

	public void RevealAchievementById(string id)
	{
		GPAchievement achievement = Find(id);
		if(achievement != null && achievement.state == GPAchievementState.STATE_HIDDEN) achievement.state = GPAchievementState.STATE_REVEALED;
	}

	/// <summary>Fetches every achievement set up for the game with the player's progress.</summary>
	public void LoadAchievements()
	{
		if(Connected) achievements = new Dictionary<string, GPAchievement>(s_serviceAchievements);
		dispatch("achievements_loaded", new GooglePlayResult(Connected));
	}

	public GPAchievement GetAchievement(string id)
	{
		GPAchievement achievement;
		return achievements.TryGetValue(id, out achievement) ? achievement : null;
	}

	public void ShowLeaderBoardsUI()
	{
		if(Connected) s_account.ShowLeaderboards(null);
		else s_account.Print("not signed in");
	}

	public void ShowLeaderBoardById(string leaderboardId)
	{
		if(Connected) s_account.ShowLeaderboards(leaderboardId);
		else s_account.Print("not signed in");
	}

	public void ShowAchievementsUI()
	{
		if(!Connected)
		{
			s_account.Print("not signed in");
			return;
		}
		s_account.Print("achievements");
		foreach(GPAchievement a in s_serviceAchievements.Values)
		{
			string steps = a.type == GPAchievementType.TYPE_INCREMENTAL ? a.currentSteps + "/" + a.m_totalSteps + " steps, " : "";
			s_account.Print("  " + a.id + ": " + steps + (a.state == GPAchievementState.STATE_UNLOCKED ? "unlocked" : "locked"));
		}
	}

	/// <summary>The player's record of an achievement set up for the game, only while signed in.</summary>
	private static GPAchievement Find(string id)
	{
		GPAchievement achievement;
		return Connected && s_serviceAchievements.TryGetValue(id, out achievement) ? achievement : null;
	}
}
