// Stand-in for DOTween (DG.Tweening): Tween, Tweener and Sequence, with the eases and yoyo loops
// the game uses; OnComplete fires at the natural end and on Complete(), never on Kill().
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public enum Ease { Linear, InOutSine, OutSine, OutQuad }
    public enum LoopType { Yoyo }
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal bool IsActive = true;
        internal bool IsPlaying = true;
        internal bool InSequence;

        internal abstract float Duration { get; }

        /// <summary>Moves the tween on by dt; returns the time left over once it has finished, else -1.</summary>
        internal abstract float Advance(float dt);

        public void Kill()
        {
            IsActive = false;
            DOTween.Remove(this);
        }

        /// <summary>Jumps to the end and fires OnComplete; infinite loops and sequence parts ignore it.</summary>
        public void Complete()
        {
            if (IsActive && !InSequence && !float.IsInfinity(Duration))
                Advance(float.PositiveInfinity);
        }
    }

    public class Tweener : Tween
    {
        readonly float m_duration;
        readonly UnityEngine.Object m_target;
        readonly Action m_startup;
        readonly Action<float> m_apply;
        bool m_started;
        float m_position;
        int m_loops = 1;
        LoopType? m_loopType;
        Ease m_ease = Ease.OutQuad;
        TweenCallback m_onComplete;

        /// <param name="startup">captures the start value when the tween first runs</param>
        /// <param name="apply">sets the value for an eased proportion 0..1</param>
        internal Tweener(float duration, UnityEngine.Object target, Action startup, Action<float> apply)
        {
            m_duration = duration;
            m_target = target;
            m_startup = startup;
            m_apply = apply;
        }

        internal override float Duration
        {
            get { return m_duration <= 0 ? 0 : m_loops < 0 ? float.PositiveInfinity : m_duration * m_loops; }
        }

        public Tweener SetEase(Ease ease) { m_ease = ease; return this; }
        public Tweener OnComplete(TweenCallback action) { m_onComplete = action; return this; }

        /// <param name="loops">-1 loops forever</param>
        public Tweener SetLoops(int loops, LoopType loopType)
        {
            m_loops = loops == 0 ? 1 : loops;
            m_loopType = loopType;
            return this;
        }

        internal override float Advance(float dt)
        {
            // A tween on a destroyed object stops silently.
            if (m_target is object && m_target == null)
            {
                Kill();
                return dt;
            }
            if (!m_started)
            {
                m_started = true;
                m_startup();
            }
            m_position += dt;
            if (m_position >= Duration)
            {
                bool backwards = m_loopType == LoopType.Yoyo && m_loops % 2 == 0;
                m_apply(Evaluate(backwards ? 0 : 1));
                IsActive = false;
                DOTween.Remove(this);
                if (m_onComplete != null)
                    m_onComplete();
                return m_position - Duration;
            }
            if (m_loops < 0)
                m_position %= m_duration * 2;
            int loop = (int)(m_position / m_duration);
            float t = m_position / m_duration - loop;
            if (m_loopType == LoopType.Yoyo && loop % 2 == 1)
                t = 1 - t;
            m_apply(Evaluate(t));
            return -1;
        }

        float Evaluate(float t)
        {
            switch (m_ease)
            {
                case Ease.Linear: return t;
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return (float)(-0.5 * (Math.Cos(Math.PI * t) - 1));
                default: return t * (2 - t);
            }
        }
    }

    /// <summary>Runs its appended tweens one after another.</summary>
    public class Sequence : Tween
    {
        readonly List<Tween> m_tweens = new List<Tween>();
        int m_current;

        internal Sequence()
        {
        }

        internal override float Duration
        {
            get { float d = 0; foreach (Tween t in m_tweens) d += t.Duration; return d; }
        }

        public Sequence Append(Tween tween)
        {
            DOTween.Remove(tween);
            tween.InSequence = true;
            m_tweens.Add(tween);
            return this;
        }

        public Sequence Play()
        {
            IsPlaying = true;
            return this;
        }

        internal override float Advance(float dt)
        {
            for (; m_current < m_tweens.Count; m_current++)
            {
                if (m_tweens[m_current].IsActive)
                {
                    dt = m_tweens[m_current].Advance(dt);
                    if (dt < 0)
                        return -1;
                }
            }
            IsActive = false;
            DOTween.Remove(this);
            return dt;
        }
    }
}
