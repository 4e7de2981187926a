/*
 * Connects leaderboards and achievements to Game Center through the static GameCenterManager.
 * Initialise keeps the leaderboards and callbacks and subscribes to the authentication and
 * score-submission events; the achievement list is not stored. A leaderboard requested before
 * initialization is held in m_leaderboardToShow while init runs. Successful authentication submits
 * every local score, and each reported submission replays the held request.
 */
using UnityEngine;

/// <summary>
/// Game Center back end; sign-out does nothing, as Game Center has none in the game.
/// </summary>
public class GameServices_iOS : IGameServices
{	
	private const string ALL_LEADERBOARDS = "all";
	
	public bool SignedIn { get {	return GameCenterManager.IsInitialized; } }
	
	private string m_leaderboardToShow = string.Empty;
	private LeaderboardBase[] m_leaderboardData;
	private System.Action m_onSignInSuceeded;
	private System.Action m_onSignInFailed;
	
	public void Initialise(LeaderboardBase[] leaderBoardData, AchievementBase[] achievementData, System.Action onSignedIn, System.Action onSignInFailed, System.Action onSignedOut)
	{		
		m_leaderboardData = leaderBoardData;
		m_onSignInSuceeded = onSignedIn;
		m_onSignInFailed = onSignInFailed;
		
		GameCenterManager.OnAuthFinished += HandleOnAuthFinished;	
		GameCenterManager.OnScoreSubmitted += HandleOnScoreSubmited;	
	}

	public void ShowLeaderboard(string leaderboadID)
	{
		_Show(leaderboadID);
	}
	
	public void ShowAllLeaderboards()
	{
		_Show(ALL_LEADERBOARDS);
	}
	
	public void ShowAchievements()
	{
		if(GameCenterManager.IsInitialized)
		{
			GameCenterManager.ShowAchievements();
		}
	}
	
	public void SubmitScore(int score, string leaderboardId)
	{
		if(GameCenterManager.IsInitialized)
		{		
			GameCenterManager.ReportScore(score, leaderboardId);
		}
	}
	
	public void SubmitScore(float score, string leaderboardId)
	{
		if(GameCenterManager.IsInitialized)
		{		
			// The float is passed as is, with no hundredths scaling as on Google Play.
			GameCenterManager.ReportScore(score, leaderboardId);
		}
	}
	
	public void SubmitAchievement(string id, double increment, double value, double target, double submitMultiplier)
	{
		// Game Center keeps absolute progress as a percentage, as GameCircle does.
		SubmitAchievement(id, value, target);
	}
	
	public void SubmitAchievement(string id, double value, double target)
	{
		if(GameCenterManager.IsInitialized)
		{
			// Progress is sent as a percentage: value 3 of target 4 gives 75.
			GameCenterManager.SubmitAchievement((float)(value / target) * 100f, id);
		}
	}
	
	public void SignIn()
	{
		if(!GameCenterManager.IsInitialized)
		{
			GameCenterManager.init();
		}
	}
	
	public void SignOut()
	{
		
	}
	
	private void _Show(string leaderboard)
	{
		m_leaderboardToShow = leaderboard;
		
		if(GameCenterManager.IsInitialized)
		{
			_ShowLeaderboard(m_leaderboardToShow);
		}
		else
		{
			// Authentication reports back through HandleOnAuthFinished. The stored request is
			// shown only after a score submission follows.
			GameCenterManager.init();
		}
	}
	
	private void _ShowLeaderboard(string leaderboard)
	{
		if(!string.IsNullOrEmpty(leaderboard))
		{
			if(leaderboard == ALL_LEADERBOARDS)
			{
				GameCenterManager.ShowLeaderboards();
			}
			else 
			{
				GameCenterManager.ShowLeaderboard(leaderboard);
			}
		}
		
		Reset();
	}

	private void Reset()
	{
		m_leaderboardToShow = string.Empty;
	}
	
	private void SubmitScores()
	{
		foreach(var leaderboard in m_leaderboardData)
		{
			leaderboard.SubmitScore();
		}
	}
	
	private void HandleOnAuthFinished(ISN_Result result)
	{
		if(result.IsSucceeded) 
		{
			// Each submission raises OnScoreSubmitted, which replays any held leaderboard request.
			SubmitScores();
			
			if(m_onSignInSuceeded != null) m_onSignInSuceeded();
		}
		else 
		{
			// A failed sign-in drops the held request so that a later sign-in does not open it.
			Reset();
			if(m_onSignInFailed != null) m_onSignInFailed();
		}
	}
	
	private void HandleOnScoreSubmited(ISN_Result result)
	{
		// When nothing is held, the empty string reaches _ShowLeaderboard, which shows nothing.
		// The first submission after a request shows it and clears it.
		ShowLeaderboard(m_leaderboardToShow);
	}
}
