// Stand-in for Unity's engine (UnityEngine.MonoBehaviour, Coroutine, YieldInstruction, WaitForSeconds):
// scripts and their coroutines. A coroutine runs to its first yield at once, then resumes each frame
// (yield null), after the given scaled seconds (WaitForSeconds), or when a yielded coroutine ends; it stops
// when its object is destroyed or made inactive.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_started;
        internal Messages m_messages;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (IsAsset || m_destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            if (co.Resume()) EngineHost.s_coroutines.Add(co);
            return co;
        }
    }

    public class YieldInstruction {}

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour m_owner;
        readonly IEnumerator m_routine;
        double m_resumeAt = double.MinValue;
        Coroutine m_waitFor;
        internal bool m_done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_routine = routine;
        }

        /// <summary>Runs to the next yield when due; false once finished (or its owner is gone).</summary>
        internal bool Resume()
        {
            if (m_done) return false;
            if (m_owner.m_destroyed || !m_owner.gameObject.activeInHierarchy) { m_done = true; return false; }
            if (m_waitFor != null && !m_waitFor.m_done) return true;
            if (Time.s_time < m_resumeAt) return true;
            m_waitFor = null;
            bool more;
            try { more = m_routine.MoveNext(); }
            catch (System.Exception e) { Debug.LogError(e.ToString()); more = false; }
            if (!more) { m_done = true; return false; }
            object yielded = m_routine.Current;
            WaitForSeconds wait = yielded as WaitForSeconds;
            if (wait != null) m_resumeAt = Time.s_time + wait.m_Seconds;
            else if (yielded is Coroutine) m_waitFor = (Coroutine)yielded;
            else if (yielded is IEnumerator) m_waitFor = m_owner.StartCoroutine((IEnumerator)yielded);
            return true;
        }
    }
}
