// Stand-in for DOTween (DG.Tweening): the static DOTween API (Init, To, Sequence) and the hidden
// driver object whose Update advances every live tween by scaled Time.deltaTime.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum LogBehaviour { ErrorsOnly }

    public static class DOTween
    {
        static readonly List<Tween> s_tweens = new List<Tween>();
        static DOTweenComponent s_driver;

        /// <summary>Creates the driver; the settings themselves change nothing here.</summary>
        public static void Init(bool recycleAllByDefault, bool useSafeMode, LogBehaviour logBehaviour)
        {
            EnsureDriver();
        }

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            float start = 0;
            return Add(new Tweener(duration, null, () => start = getter(), e => setter(start + (endValue - start) * e)));
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            s_tweens.Add(tween);
            EnsureDriver();
            return tween;
        }

        internal static void Remove(Tween tween)
        {
            s_tweens.Remove(tween);
        }

        // The driver is an ordinary scene object, so a level load destroys it; it is made again on demand.
        static void EnsureDriver()
        {
            if (s_driver == null)
                s_driver = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
        }

        internal static void Update(float deltaTime)
        {
            foreach (Tween tween in s_tweens.ToArray())
            {
                if (tween.IsActive && tween.IsPlaying)
                    tween.Advance(deltaTime);
            }
            s_tweens.RemoveAll(t => !t.IsActive);
        }
    }

    /// <summary>The hidden driver object ("[DOTween]").</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update(Time.deltaTime);
        }
    }
}
