/*
 * Connects leaderboards and achievements to Google Play Games via the GooglePlayConnection and
 * GooglePlayManager singletons, listening for their events by name. Initialise stores the local
 * data and callbacks, subscribes the handlers, and runs OnConnected at once if already connected.
 * The first connection of each session submits every local score and loads achievements and each
 * board's scores; OnAchievmentsLoaded and OnLeaderBoardsLoaded then feed these back to the local
 * objects. Later connections show any leaderboard held back by _Show. Float scores travel as
 * hundredths, and incremental achievements as steps scaled by submitMultiplier.
 */
using UnityEngine;

public class GameServices_GooglePlay : IGameServices
{	
	private const string ALL_LEADERBOARDS = "all";
	
	public bool SignedIn { get {	return GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED; } }
	
	private string m_leaderboardToShow = string.Empty;
	private LeaderboardBase[] m_leaderboardData;
	private AchievementBase[] m_achievementData;
	private System.Action m_onSignInSuceeded;
	private System.Action m_onSignInFailed;
	private System.Action m_onSignedOut;
	
	/// <summary>
	/// Set by the first OnConnected. It keeps later reconnections from resubmitting scores and
	/// reloading data.
	/// </summary>
	private bool m_previouslyConnectedThisSession;
	/// <summary>
	/// Makes only the first successful achievement load apply service progress to the local
	/// achievements.
	/// </summary>
	private bool m_previouslyRefreshedAchievementsThisSession;
	
	/// <summary>
	/// Holds the code of the previous connection result. OnConnectionResult compares against it
	/// before overwriting it.
	/// </summary>
	private GP_ConnectionResultCode m_previousConnectionResultCode;
	
	public void Initialise(LeaderboardBase[] leaderBoardData, AchievementBase[] achievementData, System.Action onSignedIn, System.Action onSignInFailed, System.Action onSignedOut)
	{			
		m_leaderboardData = leaderBoardData;
		m_achievementData = achievementData;
		m_onSignInSuceeded = onSignedIn;
		m_onSignInFailed = onSignInFailed;
		m_onSignedOut = onSignedOut;
		
		SA_Singleton<GooglePlayConnection>.instance.addEventListener("player_connected", OnConnected);
		SA_Singleton<GooglePlayConnection>.instance.addEventListener("player_disconnected", OnDisconnected);
		SA_Singleton<GooglePlayConnection>.instance.addEventListener("connection_result_received", OnConnectionResult);
		
		SA_Singleton<GooglePlayManager>.instance.addEventListener("score_submited", OnScoreSubmited);
		SA_Singleton<GooglePlayManager>.instance.addEventListener("achievements_loaded", OnAchievmentsLoaded);
		SA_Singleton<GooglePlayManager>.instance.addEventListener("score_request_received", OnLeaderBoardsLoaded);
		
		// Subscribing after a connection was already made would miss that event, so the
		// first-connection sync is run directly here.
		if(GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
		{
			OnConnected();
		}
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
		// Called without a connection check, and nothing is stored for replay, unlike leaderboard
		// requests.
		SA_Singleton<GooglePlayManager>.instance.ShowAchievementsUI();
	}
	
	public void SubmitScore(int score, string leaderboardId)
	{
		if(GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
		{		
			SA_Singleton<GooglePlayManager>.instance.SubmitScoreById(leaderboardId, score);
		}
	}
	
	public void SubmitScore(float score, string leaderboardId)
	{
		if(GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
		{		
			// Floats go up as hundredths, so 12.346 becomes 1235; OnLeaderBoardsLoaded divides by
			// 100 to reverse it.
			SA_Singleton<GooglePlayManager>.instance.SubmitScoreById(leaderboardId, Mathf.RoundToInt(score * 100f));
		}
	}
	
	public void SubmitAchievement(string id, double increment, double value, double target, double submitMultiplier)
	{
		if(GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
		{
			// The truncating cast drops fractions: increment 2.5 with multiplier 10 gives 25
			// steps, but 0.05 * 10 = 0.5 gives 0 and nothing is sent.
			int amountToIncrement = (int)(increment * submitMultiplier);
			if(amountToIncrement > 0)
			{
				SA_Singleton<GooglePlayManager>.instance.IncrementAchievementById(id, amountToIncrement);
			}
		}
	}
	
	public void SubmitAchievement(string id, double value, double target)
	{
		// A standard achievement is unlocked only once value reaches target, and is then revealed.
		if(GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED && value >= target)
		{
			SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById(id);
			SA_Singleton<GooglePlayManager>.instance.RevealAchievementById(id);
		}
	}
	
	public void SignIn()
	{
		SA_Singleton<GooglePlayConnection>.instance.connect();
	}
	
	public void SignOut()
	{
		SA_Singleton<GooglePlayConnection>.instance.disconnect();
	}
	
	private void _Show(string leaderboard)
	{
		m_leaderboardToShow = leaderboard;
		
		if(GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
		{
			_ShowLeaderboard(m_leaderboardToShow);
		}
		else
		{
			SA_Singleton<GooglePlayConnection>.instance.connect();
		}
	}
	
	private void _ShowLeaderboard(string leaderboard)
	{
		if(!string.IsNullOrEmpty(leaderboard))
		{
			// The "all" value opens the leaderboard list; any other non-empty string is treated as
			// a single board ID.
			if(leaderboard == ALL_LEADERBOARDS)
			{
				SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoardsUI();
			}
			else 
			{
				SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoardById(leaderboard);
			}
		}
		
		Reset();
	}

	private void Reset()
	{
		m_leaderboardToShow = string.Empty;
	}

	private void OnConnected()
	{		
		if(!m_previouslyConnectedThisSession)
		{
			SubmitScores();
			
			SA_Singleton<GooglePlayManager>.instance.LoadAchievements();
			
			foreach(LeaderboardBase leaderboard in m_leaderboardData)		
			{
				// Requests five player-centred all-time global scores per board.
				// OnLeaderBoardsLoaded reads the player's own entry from them.
				SA_Singleton<GooglePlayManager>.instance.LoadPlayerCenteredScores(leaderboard.ID, GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL, 5);
			}
			
			m_previouslyConnectedThisSession = true;
		}
		else
		{
			// Later connections submit nothing, so a request held by _Show is shown here.
			_ShowLeaderboard(m_leaderboardToShow);
		}
		
		// Runs on every connection, not only the first.
		if(m_onSignInSuceeded != null) m_onSignInSuceeded();
	}
	
	private void OnDisconnected()
	{		
		if(m_onSignedOut != null) m_onSignedOut();
	}
	
	private void OnConnectionResult(UnionAssets.FLE.CEvent e)
	{
		GooglePlayConnectionResult result = e.data as GooglePlayConnectionResult;
		
		// Every result that leaves the state disconnected reports sign-in failure through the
		// callback.
		if(GooglePlayConnection.state == GPConnectionState.STATE_DISCONNECTED && m_onSignInFailed != null) m_onSignInFailed();
		
		// The failure dialog is skipped for the result that directly follows a SIGN_IN_REQUIRED
		// result.
		if(GooglePlayConnection.state == GPConnectionState.STATE_DISCONNECTED && m_previousConnectionResultCode != GP_ConnectionResultCode.SIGN_IN_REQUIRED)
		{
			string title = I2.Loc.LocalizationManager.GetTermTranslation("SIGN_IN_FAILED");
			string message = I2.Loc.LocalizationManager.GetTermTranslation("SIGN_IN_PROBLEM_MESSAGE");
			AndroidMessage.Create(title, message);
		}
		
		// Stored after the checks, so the next result is compared against this one.
		m_previousConnectionResultCode = result.code;
	}
	
	private void OnAchievmentsLoaded(UnionAssets.FLE.CEvent e)
	{
		GooglePlayResult result = (e.data as GooglePlayResult);
		if(!m_previouslyRefreshedAchievementsThisSession && result.isSuccess)
		{
			m_previouslyRefreshedAchievementsThisSession = true;
			foreach(string serviceAchievementID in SA_Singleton<GooglePlayManager>.instance.achievements.Keys)
			{
				RefreshAchievement(SA_Singleton<GooglePlayManager>.instance.GetAchievement(serviceAchievementID));
			}
		}
	}
	
	private void RefreshAchievement(GPAchievement serviceAchievement)
	{
		AchievementBase achievement = null;
		foreach(var localAchievement in m_achievementData)
		{
			if(localAchievement.ID == serviceAchievement.id)
			{
				achievement = localAchievement;
				break;
			}
		}
		
		if(achievement != null)
		{
			if(serviceAchievement.type == GPAchievementType.TYPE_STANDARD)
			{
				// A standard achievement maps to 1 when unlocked and 0 otherwise, through the
				// float Refresh overload.
				achievement.Refresh(serviceAchievement.state == GPAchievementState.STATE_UNLOCKED ? 1f : 0f);
			}
			else if(serviceAchievement.type == GPAchievementType.TYPE_INCREMENTAL)
			{
				// Steps go to the int Refresh overload. There they are divided by
				// submitMultiplier, which reverses the scaling in SubmitAchievement.
				achievement.Refresh(serviceAchievement.currentSteps);
			}
		}
	}
	
	private void OnLeaderBoardsLoaded(UnionAssets.FLE.CEvent e)
	{
		// The event data is ignored. Every configured board is re-read from the manager each time
		// any score request completes.
		foreach(LeaderboardBase leaderboard in m_leaderboardData)
		{
			GPLeaderBoard serviceLeaderboard = SA_Singleton<GooglePlayManager>.instance.GetLeaderBoard(leaderboard.ID);
			
			if(serviceLeaderboard != null)
			{
				// A board on which the player has no score yet has no current player score.
				GPScore currentPlayerScore = serviceLeaderboard.GetCurrentPlayerScore(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL);
				
				if(currentPlayerScore == null) continue;
				
				if(leaderboard is Leaderboard<int>)
				{
					(leaderboard as Leaderboard<int>).Refresh((int)currentPlayerScore.score);
				}
				else if(leaderboard is Leaderboard<float>)
				{
					(leaderboard as Leaderboard<float>).Refresh(currentPlayerScore.score / 100f);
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
	
	/// <summary>
	/// The first connection submits every score. The first submit to land then replays the
	/// leaderboard request held by _Show, which clears it.
	/// </summary>
	private void OnScoreSubmited()
	{
		if(!string.IsNullOrEmpty(m_leaderboardToShow))
		{
			_Show(m_leaderboardToShow);
		}
	}
}
