// Stand-in for DOTween (DG.Tweening): the tweens, sequences and eases that src/ calls, played by the
// frame loop in Engine.cs.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        OutQuad,
        Linear,
        InExpo
    }

    public static class DOTween
    {
        private static readonly List<Tween> playing = new List<Tween>();

        static DOTween()
        {
            Engine.Tick += deltaTime =>
            {
                foreach (Tween tween in playing.ToArray())
                {
                    if (tween.frame < Engine.frame && tween.Advance(deltaTime) >= 0)
                    {
                        playing.Remove(tween);
                    }
                }
            };
            Engine.Unload += playing.Clear;
        }

        public static Sequence Sequence() => Play(new Sequence());

        internal static T Play<T>(T tween) where T : Tween
        {
            tween.frame = Engine.frame;
            playing.Add(tween);
            return tween;
        }

        internal static void Own(Tween tween) => playing.Remove(tween);
    }

    /// <summary>
    /// Plays from the next frame; takes its start value when it begins.
    /// </summary>
    public class Tween : INotifyCompletion
    {
        internal int frame;
        private readonly float duration;
        private readonly Func<Action<float>> begin;
        private Action<float> apply;
        private float elapsed;
        private Ease ease;
        private Action onComplete;
        private readonly List<Action> continuations = new List<Action>();

        internal Tween(float duration, Func<Action<float>> begin)
        {
            this.duration = duration;
            this.begin = begin;
        }

        public bool IsCompleted { get; private set; }

        public Tween SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        public Tween OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        /// <summary>
        /// Returns the time left over once complete, or -1 while it still runs.
        /// </summary>
        internal virtual float Advance(float deltaTime)
        {
            apply ??= begin?.Invoke();
            elapsed += deltaTime;
            float t = duration <= 0 ? 1 : Math.Min(elapsed / duration, 1);
            apply?.Invoke(ease == Ease.Linear ? t : ease == Ease.InExpo ? (t == 0 ? 0 : MathF.Pow(2, 10 * (t - 1))) : t * (2 - t));
            return elapsed < duration ? -1 : Complete(elapsed - duration);
        }

        protected float Complete(float left)
        {
            IsCompleted = true;
            onComplete?.Invoke();
            continuations.ForEach(action => action());
            return left;
        }

        public Tween GetAwaiter() => this;

        public void OnCompleted(Action continuation) => continuations.Add(continuation);

        public void GetResult()
        {
        }
    }

    /// <summary>
    /// Plays its tweens and intervals in turn.
    /// </summary>
    public class Sequence : Tween
    {
        private readonly List<Tween> items = new List<Tween>();
        private int current;

        internal Sequence() : base(0, null)
        {
        }

        public Sequence Append(Tween tween)
        {
            DOTween.Own(tween);
            items.Add(tween);
            return this;
        }

        public Sequence AppendInterval(float interval) => Append(new Tween(interval, null));

        internal override float Advance(float deltaTime)
        {
            for (; current < items.Count; current++)
            {
                deltaTime = items[current].Advance(deltaTime);
                if (deltaTime < 0)
                {
                    return -1;
                }
            }
            return Complete(deltaTime);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOMove(this Transform target, Vector3 endValue, float duration) =>
            DOTween.Play(new Tween(duration, () =>
            {
                Vector3 start = target.position;
                return t => target.position = start + (endValue - start) * t;
            }));

        public static Tween DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.Play(new Tween(duration, () =>
            {
                float start = target.alpha;
                return t => target.alpha = start + (endValue - start) * t;
            }));
    }
}
