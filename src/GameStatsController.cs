using System;
using UnityEngine;

/// <summary>
/// Records each run, keeps the bests and the total gates in the game data, and tells the game
/// services when they change. The last run's values are kept for the game-over screens.
/// </summary>
public class GameStatsController : MonoBehaviour
{
    /// <summary>
    /// Raised with the old and new best, only when a best rises.
    /// </summary>
    public event Action<float, float> OnBestClassicTimeChanged;
    public event Action<int, int> OnBestRushGatesChanged;
    /// <summary>
    /// Raised with the old and new total when a run adds gates.
    /// </summary>
    public event Action<double, double> OnTotalGatesChanged;

    private GameDataController m_gameData = null;

    private float m_lastTime = 0f;
    private int m_lastClassicGates = 0;
    private int m_lastRushGates = 0;

    public float LastTime
    {
        get
        {
            return m_lastTime;
        }
    }
    public int LastClassicGates
    {
        get
        {
            return m_lastClassicGates;
        }
    }
    public int LastRushGates
    {
        get
        {
            return m_lastRushGates;
        }
    }
    public float BestClassicTime
    {
        get
        {
            return m_gameData.BestClassicTime;
        }
    }
    public int BestClassicGates
    {
        get
        {
            return m_gameData.BestClassicGates;
        }
    }
    public int BestRushGates
    {
        get
        {
            return m_gameData.BestRushGates;
        }
    }
    public int TotalGates
    {
        get
        {
            return m_gameData.TotalGates;
        }
    }

    void Awake()
    {
        // MainController adds the game data just before this on the same object.
        m_gameData = GetComponent<GameDataController>();
    }

    /// <summary>
    /// A classic run's time in play, in seconds.
    /// </summary>
    public void SubmitTime(float seconds)
    {
        m_lastTime = seconds;
        SetBestClassicTimeIfGreater(seconds);
    }

    public void SubmitClassicGates(int gates)
    {
        m_lastClassicGates = gates;
        if (gates > m_gameData.BestClassicGates)
            m_gameData.BestClassicGates = gates;
        AddGates(gates);
    }

    public void SubmitRushGates(int gates)
    {
        m_lastRushGates = gates;
        SetBestRushGatesIfGreater(gates);
        AddGates(gates);
    }

    /// <summary>
    /// Keeps the larger of the saved best and the given time (a run's, or the service's).
    /// </summary>
    public void SetBestClassicTimeIfGreater(float seconds)
    {
        float best = m_gameData.BestClassicTime;
        if (seconds > best)
        {
            m_gameData.BestClassicTime = seconds;
            if (OnBestClassicTimeChanged != null)
                OnBestClassicTimeChanged(best, seconds);
        }
    }

    public void SetBestRushGatesIfGreater(int gates)
    {
        int best = m_gameData.BestRushGates;
        if (gates > best)
        {
            m_gameData.BestRushGates = gates;
            if (OnBestRushGatesChanged != null)
                OnBestRushGatesChanged(best, gates);
        }
    }

    /// <summary>
    /// Takes the total from the service when it is ahead of the game's.
    /// </summary>
    public void SetTotalGates(double gates)
    {
        // No change is raised: the service already holds this progress, and a change would send it
        // back as an increment.
        m_gameData.TotalGates = (int)Math.Round(gates);
    }

    private void AddGates(int gates)
    {
        if (gates > 0)
        {
            int total = m_gameData.TotalGates;
            m_gameData.TotalGates = total + gates;
            if (OnTotalGatesChanged != null)
                OnTotalGatesChanged(total, total + gates);
        }
    }
}
