// Stand-in helper, not plugin API: the server side of one sign-in service (Google Play Games,
// Amazon GameCircle or Game Center) shared by those three stand-ins. It holds what the game's
// developer console sets up (DESIGN.md: leaderboards classic_time and rush_gates, achievements
// gates_100 and classic_minute) and the player's best scores, in memory while the program runs,
// prints the service's leaderboard screen, and delivers the services' answers to the game.
using System;
using System.Collections.Generic;
using System.Globalization;

internal class ServiceAccount
{
	/// <summary>Leaderboards set up on every service; the first holds a time.</summary>
	public static readonly string[] LEADERBOARDS = { "classic_time", "rush_gates" };
	private const string TIME_LEADERBOARD = "classic_time";

	/// <summary>Achievements set up on every service, with their steps on Google Play (0: standard).</summary>
	public static readonly KeyValuePair<string, int>[] ACHIEVEMENTS =
	{
		new KeyValuePair<string, int>("gates_100", 100),
		new KeyValuePair<string, int>("classic_minute", 0),
	};

	private static readonly Queue<Action> s_answers = new Queue<Action>();
	private static bool s_answering;

	private readonly string m_name;
	private readonly int m_timeDecimals;
	private readonly Dictionary<string, long> m_best = new Dictionary<string, long>();
	private readonly Dictionary<string, float> m_percent = new Dictionary<string, float>();

	/// <summary>timeDecimals: decimal places of the time board's stored scores (2 = hundredths).</summary>
	public ServiceAccount(string name, int timeDecimals)
	{
		m_name = name;
		m_timeDecimals = timeDecimals;
	}

	/// <summary>
	/// Delivers an answer of a service (an event to the game's handlers): at once, but never inside
	/// another answer's handler; one asked for there follows when that handler returns, as native
	/// callbacks arrive one at a time after the call that asked for them.
	/// </summary>
	public static void Answer(Action answer)
	{
		s_answers.Enqueue(answer);
		if(s_answering) return;
		s_answering = true;
		try
		{
			while(s_answers.Count > 0) s_answers.Dequeue()();
		}
		finally
		{
			s_answering = false;
			s_answers.Clear();
		}
	}

	/// <summary>Records a score, keeping the best (highest); false for a board the service lacks.</summary>
	public bool Submit(string leaderboardId, long score)
	{
		if(Array.IndexOf(LEADERBOARDS, leaderboardId) < 0) return false;
		long best;
		if(!m_best.TryGetValue(leaderboardId, out best) || score > best) m_best[leaderboardId] = score;
		return true;
	}

	public bool TryGetBest(string leaderboardId, out long score)
	{
		return m_best.TryGetValue(leaderboardId, out score);
	}

	/// <summary>Prints the leaderboards screen: every board, or only the given one.</summary>
	public void ShowLeaderboards(string onlyId)
	{
		Print(onlyId == null ? "leaderboards" : "leaderboard");
		foreach(string id in LEADERBOARDS)
		{
			if(onlyId != null && id != onlyId) continue;
			long score;
			Print("  " + id + ": " + (TryGetBest(id, out score) ? Format(id, score) : "no score"));
		}
	}

	/// <summary>Records achievement progress in percent (GameCircle, Game Center), keeping the highest.</summary>
	public void SubmitPercent(string id, float percent)
	{
		foreach(KeyValuePair<string, int> setup in ACHIEVEMENTS)
		{
			if(setup.Key == id) m_percent[id] = Math.Max(GetPercent(id), Math.Min(100f, percent));
		}
	}

	public float GetPercent(string id)
	{
		float percent;
		return m_percent.TryGetValue(id, out percent) ? percent : 0f;
	}

	/// <summary>Prints the achievements screen of a service that keeps progress in percent.</summary>
	public void ShowPercentAchievements()
	{
		Print("achievements");
		foreach(KeyValuePair<string, int> setup in ACHIEVEMENTS)
		{
			float percent = GetPercent(setup.Key);
			Print("  " + setup.Key + ": " + percent.ToString("0.#", CultureInfo.InvariantCulture) + "%" + (percent >= 100f ? ", unlocked" : ""));
		}
	}

	public void Print(string line)
	{
		Console.WriteLine(m_name + " " + line);
	}

	private string Format(string id, long score)
	{
		if(id != TIME_LEADERBOARD || m_timeDecimals == 0) return score.ToString(CultureInfo.InvariantCulture);
		return (score / Math.Pow(10, m_timeDecimals)).ToString("F" + m_timeDecimals, CultureInfo.InvariantCulture);
	}
}
