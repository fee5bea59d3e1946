// Stand-in for DOTween (DG.Tweening): tweens advance with the engine stand-in's frames.
// This file holds the tween settings (SetEase, callbacks) and the DO... shortcuts on Transform and
// the UI. Start values are read when a tween starts (after its delay), as DOTween does.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Each shortcut gives TweenManager.Create two things: a startup that reads the target's start
    /// value when the tween starts, and a setter that writes the value for the eased progress 0..1.
    /// The settings methods store their option on the tween and return it for chaining.
    /// </summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.m_Ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (!t.HasStarted)
            {
                t.m_Delay = Math.Max(0f, delay);
            }
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_OnStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_OnComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_OnKill = action;
            return t;
        }

        /// <summary>Called with the index of each path point reached; index 0 is the start position.</summary>
        public static T OnWaypointChange<T>(this T t, TweenCallback<int> action) where T : Tween
        {
            t.m_OnWaypointChange = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 start = Vector3.zero;
            return TweenManager.Create(target, duration, () => start = target.localPosition, t =>
            {
                target.localPosition = new Vector3(
                    Lerp(start.x, endValue.x, t, snapping),
                    Lerp(start.y, endValue.y, t, snapping),
                    Lerp(start.z, endValue.z, t, snapping));
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float start = 0f;
            return TweenManager.Create(target, duration, () => start = target.localPosition.y, t =>
            {
                Vector3 position = target.localPosition;
                target.localPosition = new Vector3(position.x, Lerp(start, endValue, t, snapping), position.z);
            });
        }

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float start = 0f;
            return TweenManager.Create(target, duration, () => start = target.localPosition.z, t =>
            {
                Vector3 position = target.localPosition;
                target.localPosition = new Vector3(position.x, position.y, Lerp(start, endValue, t, snapping));
            });
        }

        /// <summary>
        /// Fast turns to the end angles the short way round; LocalAxisAdd turns by endValue on top of
        /// the start rotation, around the local axes.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 startAngles = Vector3.zero;
            Quaternion startRotation = Quaternion.identity;
            Vector3 change = Vector3.zero;
            return TweenManager.Create(target, duration, () =>
            {
                startRotation = target.localRotation;
                startAngles = target.localEulerAngles;
                // Every mode other than LocalAxisAdd, FastBeyond360 and WorldAxisAdd included,
                // takes the short way round here through ShortAngle, so an end angle of 720 gives
                // no full turn. In DOTween, FastBeyond360 turns past 360 and WorldAxisAdd adds
                // around the world axes.
                change = mode == RotateMode.LocalAxisAdd
                    ? endValue
                    : new Vector3(ShortAngle(startAngles.x, endValue.x), ShortAngle(startAngles.y, endValue.y), ShortAngle(startAngles.z, endValue.z));
            }, t =>
            {
                if (mode == RotateMode.LocalAxisAdd)
                {
                    target.localRotation = startRotation * Quaternion.Euler(change.x * t, change.y * t, change.z * t);
                }
                else
                {
                    target.localRotation = Quaternion.Euler(startAngles.x + change.x * t, startAngles.y + change.y * t, startAngles.z + change.z * t);
                }
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            Vector3 start = Vector3.one;
            return TweenManager.Create(target, duration, () => start = target.localScale, t =>
            {
                target.localScale = new Vector3(
                    Lerp(start.x, endValue, t, false),
                    Lerp(start.y, endValue, t, false),
                    Lerp(start.z, endValue, t, false));
            });
        }

        /// <summary>
        /// Moves the world position along straight lines from where the target is through each point,
        /// at an even speed. Waypoint 0 is the start position, waypoint i the path's point i - 1.
        /// </summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D)
        {
            Vector3[] points = null;
            float[] reach = null;
            int lastWaypoint = -1;
            Tweener tweener = TweenManager.Create(target, duration, null, null);
            // pathType and pathMode are ignored, so every path here runs in straight segments,
            // whereas DOTween curves a CatmullRom path through its points.
            tweener.m_Startup = () =>
            {
                points = new Vector3[path.Length + 1];
                reach = new float[path.Length + 1];
                points[0] = target.position;
                for (int i = 0; i < path.Length; i++)
                {
                    points[i + 1] = path[i];
                    reach[i + 1] = reach[i] + Distance(points[i], points[i + 1]);
                }
            };
            tweener.m_Setter = t =>
            {
                float total = reach[reach.Length - 1];
                float along = total * t;
                int reached = 0;
                while (reached + 1 < points.Length && (t >= 1f || reach[reached + 1] <= along + 1e-5f))
                {
                    reached++;
                }
                if (reached + 1 < points.Length)
                {
                    float segment = reach[reached + 1] - reach[reached];
                    float f = segment > 0f ? (along - reach[reached]) / segment : 1f;
                    Vector3 a = points[reached];
                    Vector3 b = points[reached + 1];
                    target.position = new Vector3(a.x + (b.x - a.x) * f, a.y + (b.y - a.y) * f, a.z + (b.z - a.z) * f);
                }
                else
                {
                    target.position = points[points.Length - 1];
                }
                while (lastWaypoint < reached)
                {
                    lastWaypoint++;
                    if (tweener.m_OnWaypointChange != null)
                    {
                        tweener.m_OnWaypointChange(lastWaypoint);
                    }
                }
            };
            return tweener;
        }

        internal static float Lerp(float from, float to, float t, bool snapping)
        {
            float value = from + (to - from) * t;
            return snapping ? (float)Math.Round(value) : value;
        }

        private static float ShortAngle(float from, float to)
        {
            float change = (to - from) % 360f;
            if (change > 180f)
            {
                change -= 360f;
            }
            else if (change < -180f)
            {
                change += 360f;
            }
            return change;
        }

        private static float Distance(Vector3 a, Vector3 b)
        {
            float x = b.x - a.x;
            float y = b.y - a.y;
            float z = b.z - a.z;
            return (float)Math.Sqrt(x * x + y * y + z * z);
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            float start = 0f;
            return TweenManager.Create(target, duration, () => start = target.color.a, t =>
            {
                Color color = target.color;
                target.color = new Color(color.r, color.g, color.b, start + (endValue - start) * t);
            });
        }

        /// <summary>Adds its change on top of the current color each step, so several such tweens on one Image add up.</summary>
        public static Tweener DOBlendableColor(this Image target, Color endValue, float duration)
        {
            Color change = new Color(0f, 0f, 0f, 0f);
            float applied = 0f;
            return TweenManager.Create(target, duration, () =>
            {
                Color start = target.color;
                change = new Color(endValue.r - start.r, endValue.g - start.g, endValue.b - start.b, endValue.a - start.a);
            }, t =>
            {
                float step = t - applied;
                applied = t;
                Color color = target.color;
                target.color = new Color(color.r + change.r * step, color.g + change.g * step, color.b + change.b * step, color.a + change.a * step);
            });
        }

        public static Tweener DOHorizontalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false)
        {
            float start = 0f;
            return TweenManager.Create(target, duration, () => start = target.horizontalNormalizedPosition, t =>
            {
                target.horizontalNormalizedPosition = ShortcutExtensions.Lerp(start, endValue, t, snapping);
            });
        }
    }
}
