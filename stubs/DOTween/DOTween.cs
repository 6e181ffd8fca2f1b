// Stand-in for the DOTween plug-in (not the real plug-in): tweens stepped once a frame by Engine.Frame with the frame's scaled time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// Five eases only, while DOTween defines many more, such as Sine, Cubic and Elastic forms.
    /// </summary>
    public enum Ease { Linear, InQuad, OutQuad, InBack, OutBack }

    public class Tween
    {
        internal object id, target;
        internal float delay, duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal Action begin;
        internal Action<float> apply;
        internal bool started, killed;
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        /// <summary>
        /// Does nothing; tweens here run without setup, while DOTween's Init sets up its engine and
        /// global settings.
        /// </summary>
        public static void Init() { }

        /// <summary>
        /// Only float and Color tweens exist here, whereas DOTween.To also has overloads for other
        /// value types such as int, Vector2 and Vector3.
        /// </summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float from = 0f;
            return Add(new Tweener { duration = duration, begin = () => from = getter(), apply = f => setter(from + (endValue - from) * f) });
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            Color from = default(Color);
            return Add(new Tweener { duration = duration, begin = () => from = getter(), apply = f => setter(Color.LerpUnclamped(from, endValue, f)) });
        }

        // Tweens only the alpha; the other channels stay as the getter reads them.
        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            float from = 0f;
            return Add(new Tweener
            {
                duration = duration,
                begin = () => from = getter().a,
                apply = f => { var c = getter(); c.a = from + (endValue - from) * f; setter(c); }
            });
        }

        // Kills the tweens with this id or target; with complete they jump to their end first.
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
            {
                if (t.killed || !(Equals(t.id, targetOrId) || ReferenceEquals(t.target, targetOrId))) continue;
                if (complete) Finish(t); else t.killed = true;
                n++;
            }
            return n;
        }

        internal static Tweener Add(Tweener t)
        {
            tweens.Add(t);
            return t;
        }

        internal static void Clear() { tweens.Clear(); }

        internal static void Step(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.killed) continue;
                t.elapsed += dt;
                float run = t.elapsed - t.delay;
                if (run < -1e-4f) continue;
                float f = t.duration > 0f ? Math.Max(0f, run / t.duration) : 1f;
                if (f >= 1f - 1e-4f) { Finish(t); continue; }
                if (!t.started) { t.started = true; Engine.Catch(t.begin); }
                Engine.Catch(() => t.apply(Evaluate(t.ease, f)));
            }
            tweens.RemoveAll(t => t.killed);
        }

        static void Finish(Tween t)
        {
            if (!t.started) { t.started = true; Engine.Catch(t.begin); }
            t.killed = true;
            Engine.Catch(() => t.apply(1f));
            if (t.onComplete != null) Engine.Catch(() => t.onComplete());
        }

        // In and Out forms of the base curve named by the ease (Quad, Back).
        static float Evaluate(Ease ease, float t)
        {
            if (ease == Ease.Linear) return t;
            string n = ease.ToString();
            bool back = n.EndsWith("Back");
            Func<float, float> f = x => back ? 2.70158f * x * x * x - 1.70158f * x * x : x * x;
            return n.StartsWith("In") ? f(t) : 1f - f(1f - t);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    // Transform shortcuts (the game's own ShortcutExtensions holds the NGUI fades).
    public static class DOTweenShortcuts
    {
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) { return Vec(t, false, endValue, true, true, true, duration); }
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration) { return Vec(t, true, endValue, true, true, true, duration); }
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration) { return Vec(t, true, new Vector3(endValue, 0, 0), true, false, false, duration); }
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration) { return Vec(t, true, new Vector3(0, endValue, 0), false, true, false, duration); }
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) { return Vec(t, null, endValue, true, true, true, duration); }
        public static Tweener DOScale(this Transform t, float endValue, float duration) { return Vec(t, null, Vector3.one * endValue, true, true, true, duration); }
        public static Tweener DOScaleX(this Transform t, float endValue, float duration) { return Vec(t, null, new Vector3(endValue, 0, 0), true, false, false, duration); }

        // local: true localPosition, false position, null localScale; only the chosen axes move.
        static Tweener Vec(Transform t, bool? local, Vector3 end, bool x, bool y, bool z, float duration)
        {
            Func<Vector3> get = () => local == null ? t.localScale : local.Value ? t.localPosition : t.position;
            Action<Vector3> set = v => { if (local == null) t.localScale = v; else if (local.Value) t.localPosition = v; else t.position = v; };
            Vector3 from = default(Vector3);
            return DOTween.Add(new Tweener
            {
                target = t,
                duration = duration,
                begin = () => from = get(),
                apply = f =>
                {
                    Vector3 v = get(), n = Vector3.LerpUnclamped(from, end, f);
                    if (x) v.x = n.x;
                    if (y) v.y = n.y;
                    if (z) v.z = n.z;
                    set(v);
                }
            });
        }
    }
}
