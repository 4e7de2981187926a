/*
 * Connects the game's leaderboards and achievements to Amazon GameCircle through the
 * SA_AmazonGameCircleManager singleton. Initialise must run first: it stores the local leaderboard
 * and achievement lists and the callbacks, and subscribes the result handlers. Show requests made
 * before initialization are stored in fields, and Connect is called; the handlers replay those
 * requests once the connection succeeds. On the first successful connection, local scores are
 * pushed out, and service achievement progress and scores are pulled back through the local
 * objects' Refresh methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameServices_Amazon : IGameServices
{	
	/// <summary>
	/// Any non-empty request, this value or a single ID, opens the same leaderboards overlay in
	/// _ShowLeaderboard.
	/// </summary>
	private const string ALL_LEADERBOARDS = "all";
	
	public bool SignedIn { get {	return SA_AmazonGameCircleManager.instance.IsInitialized; } }
	
	private bool m_showAchievements;
	private string m_leaderboardToShow = string.Empty;
	private LeaderboardBase[] m_leaderboardData;
	private AchievementBase[] m_achievementData;
	private Action m_onSignInSuceeded;
	private Action m_onSignInFailed;
	
	/// <summary>
	/// False until the first successful initialization has run the score and progress sync, then
	/// true for the life of this object, which sends later connections to the pending-leaderboard
	/// branch.
	/// </summary>
	private bool m_firstConnection;
	
	public void Initialise(LeaderboardBase[] leaderBoardData, AchievementBase[] achievementData, Action onSignedIn, Action onSignInFailed, Action onSignedOut)
	{
		new GameObject().AddComponent<GameCircleManager>();
		
		// The onSignedOut callback is not stored, so GameCircle sign-out reports nothing back.
		SA_AmazonGameCircleManager.instance.OnInitializeResult		+= OnInitializeResult;
		SA_AmazonGameCircleManager.instance.OnSubmitLeaderboardReceived		+= OnSubmitLeaderboardReceived;
		SA_AmazonGameCircleManager.instance.OnRequestAchievementsReceived		+= OnRequestAchievementsReceived;
		SA_AmazonGameCircleManager.instance.OnRequestLocalPlayerScoreReceived		+= OnRequestLocalPlayerScoreReceived;
		
		m_leaderboardData = leaderBoardData;
		m_achievementData = achievementData;
		m_onSignInSuceeded = onSignedIn;
		m_onSignInFailed = onSignInFailed;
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
		if(SA_AmazonGameCircleManager.instance.IsInitialized)
		{
			SA_AmazonGameCircleManager.instance.ShowAchievementsOverlay();
		}
		else
		{
			// Remembered so that OnInitializeResult opens the overlay after Connect succeeds.
			m_showAchievements = true;
			SA_AmazonGameCircleManager.instance.Connect();
		}
	}
	
	public void SubmitScore(int score, string leaderboardId)
	{
		if(SA_AmazonGameCircleManager.instance.IsInitialized)
		{		
			SA_AmazonGameCircleManager.instance.SubmitLeaderBoardProgress(leaderboardId, score);
		}
	}
	
	public void SubmitScore(float score, string leaderboardId)
	{
		if(SA_AmazonGameCircleManager.instance.IsInitialized)
		{		
			// Rounded to a whole number before submitting, so 12.4 becomes 12. No hundredths
			// scaling is applied here, unlike the Google Play back end.
			SA_AmazonGameCircleManager.instance.SubmitLeaderBoardProgress(leaderboardId, Mathf.RoundToInt(score));
		}
	}
	
	public void SubmitAchievement(string id, double increment, double value, double target, double submitMultiplier)
	{
		// Progress goes up as an absolute percentage: value 3 of target 4 gives 75. The increment
		// and multiplier are not used.
		SA_AmazonGameCircleManager.instance.UpdateAchievementProgress(id, (float)(value / target) * 100f);
	}
	
	public void SubmitAchievement(string id, double value, double target)
	{
		SA_AmazonGameCircleManager.instance.UpdateAchievementProgress(id, (float)(value / target) * 100f);
	}
	
	public void SignIn()
	{
		SA_AmazonGameCircleManager.instance.Connect();
	}
	
	public void SignOut()
	{
		SA_AmazonGameCircleManager.instance.Disconnect();
	}
	
	/// <summary>
	/// The request is stored first so it can be replayed after Connect: by OnSubmitLeaderboardReceived
	/// on the first connection, once the scores are up, and by OnInitializeResult on later ones.
	/// </summary>
	private void _Show(string leaderboard)
	{
		m_leaderboardToShow = leaderboard;
		
		if(SA_AmazonGameCircleManager.instance.IsInitialized)
		{
			_ShowLeaderboard(m_leaderboardToShow);
		}
		else
		{
			SA_AmazonGameCircleManager.instance.Connect();
		}
	}
	
	private void _ShowLeaderboard(string leaderboard)
	{
		if(!string.IsNullOrEmpty(leaderboard))
		{
			SA_AmazonGameCircleManager.instance.ShowLeaderboardsOverlay();
		}
		
		Reset();
	}

	private void Reset()
	{
		m_leaderboardToShow = string.Empty;
	}
	
	/// <summary>
	/// On the first success, the pending leaderboard is not shown here; it waits for
	/// OnSubmitLeaderboardReceived, which fires after the scores submitted here succeed. The
	/// achievements overlay and the sign-in callback run on every success.
	/// </summary>
	private void OnInitializeResult(AMN_InitializeResult result)
	{		
		if(result.isSuccess)
		{
			if(!m_firstConnection)
			{
				SubmitScores();
				
				SA_AmazonGameCircleManager.instance.RequestAchievements();
				
				foreach(var leaderboard in m_leaderboardData)
				{
					// Each reply arrives in OnRequestLocalPlayerScoreReceived, matched back to its
					// board by ID.
					SA_AmazonGameCircleManager.instance.RequestLocalPlayerScore(leaderboard.ID, LeaderboardScope.GlobalAllTime);
				}
				
				m_firstConnection = true;
			}
			else
			{
				_ShowLeaderboard(m_leaderboardToShow);
			}
			
			if(m_showAchievements)
			{
				SA_AmazonGameCircleManager.instance.ShowAchievementsOverlay();
				m_showAchievements = false;
			}
			
			if(m_onSignInSuceeded != null) m_onSignInSuceeded();
		}
		else
		{
			if(m_onSignInFailed != null) m_onSignInFailed();
		}
	}
	
	private void OnSubmitLeaderboardReceived(AMN_SubmitLeaderboardResult result)
	{
		// _Show opens the overlay and then clears the request, so only the first successful submit
		// after a request opens it.
		if(result.isSuccess && !string.IsNullOrEmpty(m_leaderboardToShow))
		{
			_Show(m_leaderboardToShow);
		}
	}
	
	private void OnRequestAchievementsReceived(AMN_RequestAchievementsResult result)
	{
		if(result.isSuccess)
		{
			List<SA_GCAchievement> achievements = result.AchievementList;
			foreach(var serviceAchievement in achievements)
			{
				RefreshAchievement(serviceAchievement);
			}
		}
	}
	
	private void RefreshAchievement(SA_GCAchievement serviceAchievement)
	{
		AchievementBase achievement = null;
		// Linear search by ID. Service achievements with no local match are skipped.
		foreach(var localAchievement in m_achievementData)
		{
			if(localAchievement.ID == serviceAchievement.Id)
			{
				achievement = localAchievement;
				break;
			}
		}
							
		if(achievement != null)
		{
			// The service reports 0–100, so 75 becomes 0.75 for the float Refresh overload.
			achievement.Refresh(serviceAchievement.Progress / 100f);
		}
	}
	
	private void OnRequestLocalPlayerScoreReceived(AMN_RequestLocalPlayerScoreResult result)
	{
		if(result.isSuccess)
		{
			foreach(var leaderboard in m_leaderboardData)
			{
				if(leaderboard.ID == result.LeaderboardID)
				{
					// The score is converted to the board's generic type; other score types are
					// not refreshed.
					if(leaderboard is Leaderboard<int>)
					{
						(leaderboard as Leaderboard<int>).Refresh((int)result.Score);
					}
					else if(leaderboard is Leaderboard<float>)
					{
						(leaderboard as Leaderboard<float>).Refresh((float)result.Score);
					}
					break;
				}
			}
		}
	}
	
	private void SubmitScores()
	{
		foreach(var leaderboard in m_leaderboardData)
		{
			leaderboard.SubmitScore();
		}
	}
}
