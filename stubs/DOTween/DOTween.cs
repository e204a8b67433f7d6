// Stand-in for DG.Tweening tweens on transforms (DOTween), written for this project.
// Tweens run on scaled time in the frame loop; the start value is read on the first step, the end value is set exactly.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// A subset of DOTween's eases; Evaluate treats Linear and any other value as linear.
    /// </summary>
    public enum Ease { Linear, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, OutBack }

    /// <summary>
    /// Only Fast exists here, and DORotate ignores the mode; DOTween also has FastBeyond360,
    /// WorldAxisAdd and LocalAxisAdd.
    /// </summary>
    public enum RotateMode { Fast }

    public class Tween
    {
        internal static readonly List<Tween> active = new List<Tween>();
        readonly UnityEngine.Object target;
        readonly float duration;
        readonly Action begin, end;
        readonly Action<float> apply;
        float elapsed;
        bool begun;
        Ease ease = Ease.OutQuad;
        TweenCallback onComplete;

        internal Tween(UnityEngine.Object target, float duration, Action begin, Action<float> apply, Action end)
        {
            this.target = target; this.duration = duration; this.begin = begin; this.apply = apply; this.end = end;
            active.Add(this);
        }

        public Tween SetEase(Ease ease) { this.ease = ease; return this; }
        public Tween OnComplete(TweenCallback action) { onComplete = action; return this; }
        /// <summary>
        /// Takes no complete flag, unlike DOTween's Kill(bool complete = false); the tween just
        /// stops without reaching its end value.
        /// </summary>
        public void Kill() => active.Remove(this);

        // Returns false once the tween is over.
        internal bool Step(float dt)
        {
            if (target == null) return false;
            if (!begun) { begun = true; begin(); }
            elapsed += dt;
            if (elapsed < duration) { apply(Evaluate(ease, elapsed / duration)); return true; }
            end();
            onComplete?.Invoke();
            return false;
        }

        static float Evaluate(Ease e, float t)
        {
            switch (e)
            {
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2f - t);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: { float u = 1f - t; return 1f - u * u * u; }
                case Ease.InOutCubic: { if (t < 0.5f) return 4f * t * t * t; float u = 1f - t; return 1f - 4f * u * u * u; }
                case Ease.OutBack: { const float s = 1.70158f; float u = t - 1f; return 1f + u * u * ((s + 1f) * u + s); }
                default: return t;
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOMoveY(this Transform target, float endValue, float duration)
        {
            float from = 0f;
            void SetY(float y) { Vector3 p = target.position; p.y = y; target.position = p; }
            return new Tween(target, duration, () => from = target.position.y, t => SetY(from + (endValue - from) * t), () => SetY(endValue));
        }

        public static Tween DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Quaternion from = Quaternion.identity, to = Quaternion.Euler(endValue);
            return new Tween(target, duration, () => from = target.rotation, t => target.rotation = Quaternion.SlerpUnclamped(from, to, t), () => target.rotation = to);
        }
    }
}

namespace UnityEngine
{
    public static partial class Engine
    {
        static partial void TweenStep()
        {
            foreach (var t in DG.Tweening.Tween.active.ToArray())
                if (DG.Tweening.Tween.active.Contains(t) && !t.Step(Time.deltaTime)) DG.Tweening.Tween.active.Remove(t);
        }
    }
}
