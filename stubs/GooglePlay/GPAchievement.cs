// Stand-in for Stan's Assets "Android Native" GPAchievement with GPAchievementType and
// GPAchievementState: one Google Play achievement as the service holds it for the player.

public enum GPAchievementType { TYPE_STANDARD, TYPE_INCREMENTAL }

/// <summary>The plugin's values (unlocked is 0).</summary>
public enum GPAchievementState { STATE_UNLOCKED, STATE_REVEALED, STATE_HIDDEN }

public class GPAchievement
{
	public string id { get; private set; }
	public GPAchievementType type { get; private set; }
	public GPAchievementState state { get; internal set; }
	/// <summary>Steps done of an incremental achievement (whole steps, as the game submits them).</summary>
	public int currentSteps { get; internal set; }
	internal int m_totalSteps;

	internal GPAchievement(string id, int totalSteps)
	{
		this.id = id;
		m_totalSteps = totalSteps;
		type = totalSteps > 0 ? GPAchievementType.TYPE_INCREMENTAL : GPAchievementType.TYPE_STANDARD;
		state = GPAchievementState.STATE_REVEALED;
	}
}
