// Stand-in for DOTween (DG.Tweening): tweens advance with the engine stand-in's frames.
// This file holds the entry class, the callback types and the enums the game names.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate void TweenCallback<in T>(T value);

    /// <summary>The eases the game names; OutQuad is the default of a tween without SetEase.</summary>
    public enum Ease
    {
        Linear,
        OutQuad,
        InCubic,
        OutCubic,
        InCirc,
        OutCirc,
        OutElastic
    }

    public enum PathType
    {
        Linear
    }

    public enum PathMode
    {
        Full3D
    }

    public enum RotateMode
    {
        Fast,
        LocalAxisAdd
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            Sequence sequence = new Sequence();
            TweenManager.Add(sequence);
            return sequence;
        }

        /// <summary>Tweens a float from startValue to endValue, handing each value to setter.</summary>
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return TweenManager.Create(null, duration, null, t => setter(startValue + (endValue - startValue) * t));
        }
    }

    /// <summary>Runs the live top-level tweens once per engine frame (nested ones run through their sequence).</summary>
    internal static class TweenManager
    {
        private static readonly List<Tween> s_Tweens = new List<Tween>();

        static TweenManager()
        {
            EngineLoop.OnFrame += OnFrame;
            EngineLoop.OnReset += OnReset;
        }

        internal static Tweener Create(UnityEngine.Object target, float duration, Action startup, Action<float> apply)
        {
            Tweener tweener = new Tweener(target, duration, startup, apply);
            Add(tweener);
            return tweener;
        }

        internal static void Add(Tween tween)
        {
            s_Tweens.Add(tween);
        }

        internal static void Remove(Tween tween)
        {
            s_Tweens.Remove(tween);
        }

        private static void OnFrame()
        {
            float deltaTime = Time.deltaTime;
            foreach (Tween tween in s_Tweens.ToArray())
            {
                tween.Advance(deltaTime);
            }
        }

        private static void OnReset()
        {
            s_Tweens.Clear();
        }
    }

    /// <summary>Ease curves over 0..1 (the usual textbook formulas).</summary>
    internal static class EaseCurves
    {
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InCubic:
                    return t * t * t;
                case Ease.OutCubic:
                    return 1f - (1f - t) * (1f - t) * (1f - t);
                case Ease.InCirc:
                    return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
                case Ease.OutCirc:
                    return (float)Math.Sqrt(Math.Max(0f, 1f - (t - 1f) * (t - 1f)));
                case Ease.OutElastic:
                    if (t <= 0f || t >= 1f)
                    {
                        return t <= 0f ? 0f : 1f;
                    }
                    return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
                default:
                    return 1f - (1f - t) * (1f - t);
            }
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate void DOSetter<in T>(T pNewValue);
}
