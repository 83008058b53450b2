// A small working replacement for DOTween (DG.Tweening), written from the game's calls: fades and
// value tweens that run linearly over time on the player loop, OnComplete and DOKill.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public class Tween
    {
        internal readonly object target;
        private readonly Action<float> setter;
        private readonly float startValue;
        private readonly float endValue;
        private readonly float duration;
        private float elapsed;
        internal Action onComplete;

        internal Tween(object target, Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            this.target = target;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            startValue = getter();
        }

        /// <summary>Runs when the tween ends, not when it is killed.</summary>
        public Tween OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        /// <summary>Moves the tween on by deltaTime; true once it has reached its end value.</summary>
        internal bool Step(float deltaTime)
        {
            elapsed += deltaTime;
            var part = duration > 0 ? Math.Min(elapsed / duration, 1) : 1;
            setter(startValue + (endValue - startValue) * part);
            return part >= 1;
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static Runner runner;

        public static Tween To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return Add(null, getter, setter, endValue, duration);
        }

        internal static Tween Add(object target, Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            // The runner is made on first use in each scene; a new scene drops the old one's tweens.
            if (!PlayerLoop.behaviours.Contains(runner))
            {
                tweens.Clear();
                runner = new GameObject("DOTween").AddComponent<Runner>();
            }
            var tween = new Tween(target, getter, setter, endValue, duration);
            tweens.Add(tween);
            return tween;
        }

        internal static void Kill(object target, bool complete)
        {
            foreach (var tween in tweens.FindAll(t => t.target == target))
            {
                tweens.Remove(tween);
                if (complete && tween.Step(float.PositiveInfinity))
                {
                    tween.onComplete?.Invoke();
                }
            }
        }

        private class Runner : MonoBehaviour
        {
            private void Update()
            {
                // Tweens started by an OnComplete begin on the next frame.
                foreach (var tween in tweens.ToArray())
                {
                    if (tweens.Contains(tween) && tween.Step(Time.deltaTime))
                    {
                        tweens.Remove(tween);
                        tween.onComplete?.Invoke();
                    }
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Add(target, () => target.alpha, x => target.alpha = x, endValue, duration);
        }

        public static Tween DOFade(this Image target, float endValue, float duration)
        {
            var c = target.color;
            return DOTween.Add(target, () => target.color.a, x => target.color = new Color(c.r, c.g, c.b, x), endValue, duration);
        }

        public static void DOKill(this Component target, bool complete)
        {
            DOTween.Kill(target, complete);
        }
    }
}
