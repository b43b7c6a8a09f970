// Stand-in for the DOTween library (DG.Tweening): tweens and sequences that run over the engine's frames, ease, loop, and call back.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Linear, InQuad, OutQuad, InOutQuad, OutBack }
    public enum RotateMode { Fast, FastBeyond360 }

    public abstract class Tween
    {
        internal float duration, delay, elapsed;
        internal int loops = 1, completedLoops;
        internal bool killed, nested, ignoreTimeScale;
        internal TweenCallback onComplete;

        protected Tween() { DOTweenComponent.Add(this); }

        /// <summary>Shows the tween at a time within one loop (0..duration); false when its target is gone.</summary>
        internal abstract bool Render(float t, bool callbacks);
        /// <summary>Readies a new pass over the same loop.</summary>
        internal virtual void ResetPass() { }
        internal void ResetAll() { completedLoops = 0; ResetPass(); }
        /// <summary>Length inside a sequence: the delay and every loop (infinite loops count once there).</summary>
        internal float Span { get { return delay + duration * Math.Max(loops, 1); } }

        /// <summary>Goes to a time counted from the tween's start (delay included); true once all loops are done.</summary>
        internal bool Goto(float time, int loopCount)
        {
            float t = time - delay;
            if (t < 0f) return false;
            if (duration <= 0f || (loopCount >= 0 && t >= duration * loopCount))
            {
                if (!Render(duration, true)) killed = true;
                return loopCount >= 0;
            }
            int loop = (int)(t / duration);
            for (; completedLoops < loop; completedLoops++)
            {
                if (!Render(duration, true)) { killed = true; return false; }
                ResetPass();
            }
            if (!Render(t - loop * duration, true)) killed = true;
            return false;
        }

        /// <summary>One frame of a tween that runs by itself; false once it is finished or killed.</summary>
        internal bool Advance(float dt)
        {
            if (killed) return false;
            elapsed += dt;
            bool done = Goto(elapsed, loops);
            if (killed) return false;
            if (!done) return true;
            killed = true;
            if (onComplete != null) onComplete();
            return false;
        }

        internal void Kill(bool complete)
        {
            if (killed) return;
            if (complete && Render(duration, false))
            {
                killed = true;
                if (onComplete != null) onComplete();
            }
            killed = true;
            DOTweenComponent.Remove(this);
        }

        internal static float Evaluate(Ease ease, float p)
        {
            switch (ease)
            {
                case Ease.Linear: return p;
                case Ease.InQuad: return p * p;
                case Ease.InOutQuad: return p < 0.5f ? 2f * p * p : -1f + (4f - 2f * p) * p;
                case Ease.OutBack: { const float s = 1.70158f; float q = p - 1f; return q * q * ((s + 1f) * q + s) + 1f; }
                default: return p * (2f - p);
            }
        }
    }

    /// <summary>A tween of one value of one target.</summary>
    public class Tweener : Tween
    {
        internal Object target;
        internal Ease ease = Ease.OutQuad;
        internal bool captured;
        internal Action capture, makeFrom;
        internal Action<float> apply;

        internal override bool Render(float t, bool callbacks)
        {
            if ((object)target != null && target == null) return false;
            if (!captured) { captured = true; capture(); }
            float p = duration <= 0f ? 1f : Mathf.Clamp01(t / duration);
            apply(p >= 1f ? 1f : Evaluate(ease, p));
            return true;
        }

        internal static Tweener Make<T>(Object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> value)
        {
            T start = default(T);
            Tweener tw = new Tweener { target = target, duration = duration };
            tw.capture = () => start = get();
            tw.apply = p => set(value(start, end, p));
            tw.makeFrom = () => { T from = end; end = get(); start = from; tw.captured = true; set(from); };
            return tw;
        }
        internal static Tweener Make(Object target, Func<float> get, Action<float> set, float end, float duration)
        {
            return Make(target, get, set, end, duration, (a, b, p) => p == 1f ? b : a + (b - a) * p);
        }
        internal static Tweener Make(Object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
        {
            return Make(target, get, set, end, duration, (a, b, p) => p == 1f ? b : a + (b - a) * p);
        }
    }

    /// <summary>A timeline of tweens, intervals and callbacks.</summary>
    public sealed class Sequence : Tween
    {
        sealed class Item { public float at; public Tween tween; public TweenCallback callback; public bool done; }
        readonly List<Item> items = new List<Item>();
        internal float lastAt;

        internal void Add(float at, Tween t, TweenCallback cb)
        {
            if (t != null) { t.nested = true; DOTweenComponent.Remove(t); t.ResetAll(); }
            items.Add(new Item { at = at, tween = t, callback = cb });
            lastAt = at;
            duration = Math.Max(duration, at + (t == null ? 0f : t.Span));
        }
        internal void Prepend(float interval)
        {
            foreach (Item i in items) i.at += interval;
            duration += interval;
        }

        internal override bool Render(float t, bool callbacks)
        {
            foreach (Item i in items.ToArray())
            {
                if (i.done || t < i.at) continue;
                if (i.callback != null) { i.done = true; if (callbacks) i.callback(); if (killed) return true; continue; }
                float local = Math.Min(t - i.at, i.tween.Span);
                i.tween.Goto(local, Math.Max(i.tween.loops, 1));
                if (i.tween.killed) return false;
                if (local >= i.tween.Span) i.done = true;
            }
            return true;
        }
        internal override void ResetPass()
        {
            foreach (Item i in items) { i.done = false; if (i.tween != null) i.tween.ResetAll(); }
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() { return new Sequence(); }
    }

    /// <summary>Drives every live tween once a frame: a hidden object kept across scenes.</summary>
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        static DOTweenComponent instance;
        readonly List<Tween> tweens = new List<Tween>();

        static DOTweenComponent Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("[DOTween]");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<DOTweenComponent>();
                }
                return instance;
            }
        }
        internal static void Add(Tween t) { Instance.tweens.Add(t); }
        internal static void Remove(Tween t) { if (instance != null) instance.tweens.Remove(t); }

        void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.nested) { tweens.Remove(t); continue; }
                bool alive;
                try { alive = t.Advance(t.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime); }
                catch (Exception e) { Debug.LogException(e); alive = false; t.killed = true; }
                if (!alive) tweens.Remove(t);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// An ease given to a Sequence is dropped here, because only a Tweener keeps one, whereas
        /// DOTween eases a whole Sequence.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { Tweener tw = t as Tweener; if (tw != null) tw.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.ignoreTimeScale = isIndependentUpdate; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        /// <summary>Sends the target to the given value at once and tweens it back to where it was.</summary>
        public static T From<T>(this T t) where T : Tweener { t.makeFrom(); return t; }

        public static Sequence Append(this Sequence s, Tween t) { s.Add(s.duration, t, null); return s; }
        public static Sequence Join(this Sequence s, Tween t) { s.Add(s.lastAt, t, null); return s; }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s.Add(atPosition, t, null); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.duration += interval; return s; }
        public static Sequence PrependInterval(this Sequence s, float interval) { s.Prepend(interval); return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.Add(s.duration, null, callback); return s; }
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) { s.Add(atPosition, null, callback); return s; }
    }

    public static class TweenExtensions
    {
        /// <summary>Tweens play as soon as they are made; this keeps the call of the code.</summary>
        public static T Play<T>(this T t) where T : Tween { return t; }
        public static void Kill(this Tween t, bool complete = false) { t.Kill(complete); }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) { return Tweener.Make(t, () => t.position, v => t.position = v, endValue, duration); }
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration) { return Tweener.Make(t, () => t.localPosition, v => t.localPosition = v, endValue, duration); }
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
        {
            return Tweener.Make(t, () => t.localPosition.y, v => t.localPosition = new Vector3(t.localPosition.x, v, t.localPosition.z), endValue, duration);
        }
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) { return Tweener.Make(t, () => t.localScale, v => t.localScale = v, endValue, duration); }
        public static Tweener DOScale(this Transform t, float endValue, float duration) { return t.DOScale(new Vector3(endValue, endValue, endValue), duration); }
        public static Tweener DOScaleX(this Transform t, float endValue, float duration)
        {
            return Tweener.Make(t, () => t.localScale.x, v => t.localScale = new Vector3(v, t.localScale.y, t.localScale.z), endValue, duration);
        }
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Tweener.Make(t, () => t.eulerAngles, v => t.eulerAngles = v, endValue, duration, (a, b, p) =>
            {
                Vector3 d = b - a;
                if (mode == RotateMode.Fast) for (int i = 0; i < 3; i++) { d[i] %= 360f; if (d[i] > 180f) d[i] -= 360f; else if (d[i] < -180f) d[i] += 360f; }
                return p == 1f ? b : a + d * p;
            });
        }
        /// <summary>Moves to the end value in arcs of the given height.</summary>
        public static Tweener DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            // Ignores snapping and returns a Tweener, whereas DOTween builds the jump as a
            // Sequence and can snap to whole values. Each jump is a parabola on top of a straight
            // line: with 2 jumps at p 0.25, f is 0.5, which gives the full jumpPower of height.
            Tweener tw = Tweener.Make(t, () => t.position, v => t.position = v, endValue, duration, (a, b, p) =>
            {
                float f = p * Math.Max(numJumps, 1) % 1f;
                return p == 1f ? b : a + (b - a) * p + Vector3.up * (jumpPower * 4f * f * (1f - f));
            });
            tw.ease = Ease.Linear;
            return tw;
        }
        /// <summary>Shakes the scale around its value and settles back on it.</summary>
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            // Unlike DOTween, elasticity has no effect here. vibrato sets the number of
            // half-swings of one sine whose size shrinks linearly to zero, so at p 1 the scale is
            // back on its start value.
            Tweener tw = Tweener.Make(t, () => t.localScale, v => t.localScale = v, Vector3.zero, duration,
                (a, b, p) => a + punch * (float)(Math.Sin(p * Math.Max(vibrato, 1) * Math.PI) * (1f - p)));
            tw.ease = Ease.Linear;
            return tw;
        }
        public static Tweener DOShakePosition(this Camera c, float duration, float strength = 3f, int vibrato = 10, float randomness = 90f)
        {
            Transform t = c.transform;
            // Ignores vibrato and randomness, which DOTween uses to shape the shake. Each frame
            // here takes a fresh random x and y offset of up to strength times (1 - p), and the
            // last frame returns the camera to its start.
            Tweener tw = Tweener.Make(c, () => t.localPosition, v => t.localPosition = v, Vector3.zero, duration,
                (a, b, p) => p == 1f ? a : a + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0f) * strength * (1f - p));
            tw.ease = Ease.Linear;
            return tw;
        }
        public static Tweener DOOrthoSize(this Camera c, float endValue, float duration) { return Tweener.Make(c, () => c.orthographicSize, v => c.orthographicSize = v, endValue, duration); }

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration)
        {
            return Tweener.Make(t, () => (Vector3)t.anchoredPosition, v => t.anchoredPosition = v, endValue, duration);
        }
        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration)
        {
            return Tweener.Make(t, () => t.anchoredPosition.x, v => t.anchoredPosition = new Vector2(v, t.anchoredPosition.y), endValue, duration);
        }
        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration)
        {
            return Tweener.Make(t, () => t.anchoredPosition.y, v => t.anchoredPosition = new Vector2(t.anchoredPosition.x, v), endValue, duration);
        }
        public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration)
        {
            return Tweener.Make(t, () => (Vector3)t.sizeDelta, v => t.sizeDelta = v, endValue, duration);
        }
        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        {
            return Tweener.Make(g, () => g.color.a, v => g.color = new Color(g.color.r, g.color.g, g.color.b, v), endValue, duration);
        }
        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration) { return Tweener.Make(g, () => g.alpha, v => g.alpha = v, endValue, duration); }
    }
}
