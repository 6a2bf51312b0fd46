// A small replacement for the two DOTween calls the game makes (Transform.DOMove and
// Image.DOBlendableColor), written from those callers. Tweens are linear and run on unscaled time;
// the engine calls TweenRunner.Update once a frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public class Tweener
    {
        internal UnityEngine.Object target;
        internal float duration, elapsed;
        internal Action<float> apply;   // sets the target for a progress of 0..1
        internal bool killed, isMove;
    }

    public static class ShortcutExtensions
    {
        /// <summary>Moves linearly from the position at the call to endValue; replaces an older DOMove
        /// on the same transform.</summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            TweenRunner.KillMoves(target);
            Vector3 start = target.position;
            return TweenRunner.Add(new Tweener
            {
                target = target, duration = duration, isMove = true,
                apply = p => target.position = start + (endValue - start) * p,
            });
        }

        /// <summary>Adds (endValue - color at the call) to the color in step with its own progress, so
        /// several such tweens on one image add up.</summary>
        public static Tweener DOBlendableColor(this Image target, Color endValue, float duration)
        {
            Color delta = endValue - target.color;
            float done = 0f;
            return TweenRunner.Add(new Tweener
            {
                target = target, duration = duration,
                apply = p => { target.color = target.color + delta * (p - done); done = p; },
            });
        }
    }

    internal static class TweenRunner
    {
        static readonly List<Tweener> tweens = new List<Tweener>();

        internal static Tweener Add(Tweener t) { tweens.Add(t); return t; }

        internal static void KillMoves(Transform target)
        {
            foreach (var t in tweens)
                if (t.isMove && ReferenceEquals(t.target, target)) t.killed = true;
        }

        /// <summary>Advances every tween by one frame of unscaled time; a tween whose target was
        /// destroyed stops.</summary>
        internal static void Update()
        {
            float dt = Time.unscaledDeltaTime;
            foreach (var t in tweens.ToArray())
            {
                if (t.killed || t.target == null) { tweens.Remove(t); continue; }
                t.elapsed += dt;
                float p = t.duration > 0f ? Mathf.Clamp01(t.elapsed / t.duration) : 1f;
                t.apply(p);
                if (p >= 1f) tweens.Remove(t);
            }
        }

        internal static void Reset() => tweens.Clear();
    }
}
