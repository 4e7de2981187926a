/*
 * A MonoBehaviour countdown. Reset configures the target, time source and one finish action;
 * StartTimer makes Update accumulate time. On reaching the target, the timer stops, fires the
 * action and optionally destroys its GameObject. DelayedCall builds a self-destroying timer on a
 * new GameObject that uses unscaled time.
 */
using System;
using UnityEngine;

public class Timer : MonoBehaviour 
{
    private bool m_running;
    private float m_target;
    private float m_elapsed;
    private bool m_destroyOnFinished;
    private bool m_useScaledTime;

    private event Action OnFinished;

    public static void DelayedCall(float delay, Action func)
    {
        GameObject go = new GameObject();
        Timer timer = go.AddComponent<Timer>();

        // Passing false selects unscaled time, so the delay still elapses while Time.timeScale is
        // 0.
        timer.Reset(delay, true, false, func);
        timer.StartTimer();
    }

    public float Elapsed
    {
        get { return m_elapsed; }
    }

    public bool IsRunning
    { get { return m_running; } }

    void Update()
    {
        if (m_running)
        {
            m_elapsed += m_useScaledTime ? Time.deltaTime : Time.unscaledDeltaTime;

            // Checked after adding the frame's time, so a target of 0 fires on the first Update
            // after StartTimer.
            if (m_elapsed >= m_target)
            {
                m_running = false;
                if (OnFinished != null) OnFinished();

                if (m_destroyOnFinished)
                {
                    Destroy(gameObject);
                }
            }
        }
    }

    public void Reset(float target, bool destroyOnFinished, bool useScaledTime, Action onFinished)
    {
        m_running = false;
        m_elapsed = 0;
        m_useScaledTime = useScaledTime;
        m_target = target;
        m_destroyOnFinished = destroyOnFinished;
        // Assignment replaces any handlers added earlier rather than adding to them.
        this.OnFinished = onFinished;
    }

    /// <summary>
    /// Keeps the target, time source and action, so calling StartTimer afterwards reruns the same
    /// countdown, provided the object was not destroyed on finishing.
    /// </summary>
    public void Reset()
    {
        m_running = false;
        m_elapsed = 0;
    }

    public void StartTimer()
    {
        m_running = true;
    }

    public void StopTimer()
    {
        m_running = false;
    }
}
