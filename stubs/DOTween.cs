// Stand-in for DOTween (DG.Tweening): a small working tween engine driven by the engine stand-in's frame loop.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using V4 = System.Numerics.Vector4;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// This stub has only four eases, where DOTween has many; Eval uses OutQuad as its default
    /// case.
    /// </summary>
    public enum Ease { Linear, OutQuad, InOutCubic, OutBack }
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, FastBeyond360 }

    public abstract class Tween
    {
        internal bool active = true, started, independent, speedBased, relative, fromFixed;
        internal float delay, duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onStart, onUpdate, onComplete;
        internal UnityEngine.Object target;
        internal bool hasTarget;

        internal bool TargetGone => hasTarget && target == null;
        internal abstract void Startup();
        internal abstract void Apply(float position);
        internal virtual void DoFrom() { }

        float FinalPosition => loopType == LoopType.Yoyo && loops % 2 == 0 ? 0f : 1f;

        // Returns false if the tween ended (killed, target gone) during startup.
        bool EnsureStarted()
        {
            if (started) return true;
            started = true;
            Startup();
            onStart?.Invoke();
            if (active && TargetGone) active = false;
            return active;
        }

        internal void Advance(float dt)
        {
            if (!active) return;
            if (TargetGone) { active = false; return; }
            if (!started) {
                if (delay > 0) {
                    delay -= dt;
                    if (delay > 0) return;
                    dt = -delay;
                    delay = 0;
                }
                if (!EnsureStarted()) return;
            }
            elapsed += dt;
            bool done = duration <= 0 || (loops > 0 && elapsed >= duration * loops);
            float p = FinalPosition;
            if (!done) {
                int loop = (int)(elapsed / duration);
                p = (elapsed - loop * duration) / duration;
                if (loopType == LoopType.Yoyo && loop % 2 == 1) p = 1 - p;
            }
            Apply(p);
            onUpdate?.Invoke();
            if (!done || !active) return;
            active = false;
            if (!TargetGone) onComplete?.Invoke();
        }

        internal void DoComplete()
        {
            if (!active || loops < 0) return;
            if (TargetGone) { active = false; return; }
            if (!EnsureStarted()) return;
            Apply(FinalPosition);
            active = false;
            onComplete?.Invoke();
        }

        internal static float Eval(Ease e, float p)
        {
            const float s = 1.70158f;
            switch (e) {
                case Ease.Linear: return p;
                case Ease.InOutCubic: return p < 0.5f ? 4 * p * p * p : (p - 1) * (2 * p - 2) * (2 * p - 2) + 1;
                case Ease.OutBack: p -= 1; return p * p * ((s + 1) * p + s) + 1;
                default: return -p * (p - 2);
            }
        }
    }

    public class Tweener : Tween
    {
        readonly System.Func<V4> get;
        readonly System.Action<V4> set;
        readonly V4 given;
        V4 start, end;
        internal bool snapping, rotate, beyond360, shake;
        internal float shakeStrength;
        internal int vibrato;
        V4[] shakeOffsets;

        internal Tweener(UnityEngine.Object target, System.Func<V4> get, System.Action<V4> set, V4 endValue, float duration)
        {
            this.target = target;
            hasTarget = target is object;
            this.get = get;
            this.set = set;
            given = endValue;
            this.duration = duration;
            TweenManager.Add(this);
        }

        internal override void DoFrom()
        {
            if (started || !active) return;
            V4 cur = get();
            start = relative ? cur + given : given;
            end = cur;
            fromFixed = true;
            set(start);
        }

        internal override void Startup()
        {
            if (!fromFixed) {
                start = get();
                end = relative ? start + given : given;
            }
            if (rotate && !beyond360) {
                V4 d = end - start;
                end = start + new V4(Wrap(d.X), Wrap(d.Y), Wrap(d.Z), 0);
            }
            if (shake) {
                end = start;
                int n = vibrato < 1 ? 1 : vibrato;
                shakeOffsets = new V4[n + 1];
                for (int i = 1; i < n; i++) {
                    var r = new V4(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0);
                    if (r.LengthSquared() > 0) r = V4.Normalize(r);
                    shakeOffsets[i] = r * (shakeStrength * (1 - (float)i / n));
                }
            }
            if (speedBased) duration = duration > 0 ? V4.Distance(start, end) / duration : 0;
        }

        static float Wrap(float a)
        {
            a %= 360f;
            if (a > 180f) a -= 360f; else if (a < -180f) a += 360f;
            return a;
        }

        internal override void Apply(float p)
        {
            V4 v;
            if (shake) {
                int n = shakeOffsets.Length - 1;
                float f = p * n;
                int k = (int)f;
                v = k >= n ? start : start + shakeOffsets[k] + (shakeOffsets[k + 1] - shakeOffsets[k]) * (f - k);
            } else {
                v = start + (end - start) * Eval(ease, p);
            }
            if (snapping) v = new V4(System.MathF.Round(v.X), System.MathF.Round(v.Y), System.MathF.Round(v.Z), System.MathF.Round(v.W));
            set(v);
        }
    }

    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween t) => tweens.Add(t);

        internal static void Update()
        {
            if (tweens.Count == 0) return;
            float dt = Time.deltaTime, udt = Time.unscaledDeltaTime;
            foreach (Tween t in tweens.ToArray())
                if (t.active) Engine.Guard(() => t.Advance(t.independent ? udt : dt));
            tweens.RemoveAll(t => !t.active);
        }

        internal static void Clear()
        {
            foreach (Tween t in tweens) t.active = false;
            tweens.Clear();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null && !t.started) t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t != null) { t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops; t.loopType = loopType; }
            return t;
        }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { if (t != null) t.independent = isIndependentUpdate; return t; }
        public static T SetSpeedBased<T>(this T t) where T : Tween { if (t != null && !t.started) t.speedBased = true; return t; }
        public static T SetRelative<T>(this T t) where T : Tween { if (t != null && !t.started && !t.fromFixed) t.relative = true; return t; }
        public static T From<T>(this T t) where T : Tween { t?.DoFrom(); return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null) return;
            if (complete) t.DoComplete();
            t.active = false;
        }
        public static void Complete(this Tween t) => t?.DoComplete();
        public static bool IsPlaying(this Tween t) => t != null && t.active;
    }

    public static class ShortcutExtensions
    {
        static V4 V(Vector3 v) => new V4(v.x, v.y, v.z, 0);
        static Vector3 V3(V4 v) => new Vector3(v.X, v.Y, v.Z);

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            new Tweener(t, () => V(t.position), v => t.position = V3(v), V(endValue), duration) { snapping = snapping };

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            new Tweener(t, () => V(t.localPosition), v => t.localPosition = V3(v), V(endValue), duration) { snapping = snapping };

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false) =>
            new Tweener(t, () => new V4(t.localPosition.x, 0, 0, 0),
                v => { Vector3 p = t.localPosition; p.x = v.X; t.localPosition = p; }, new V4(endValue, 0, 0, 0), duration) { snapping = snapping };

        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) =>
            new Tweener(t, () => new V4(t.position.y, 0, 0, 0),
                v => { Vector3 p = t.position; p.y = v.X; t.position = p; }, new V4(endValue, 0, 0, 0), duration) { snapping = snapping };

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            new Tweener(t, () => V(t.localScale), v => t.localScale = V3(v), V(endValue), duration);

        public static Tweener DOScale(this Transform t, float endValue, float duration) =>
            t.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            new Tweener(t, () => V(t.eulerAngles), v => t.eulerAngles = V3(v), V(endValue), duration)
                { rotate = true, beyond360 = mode == RotateMode.FastBeyond360 };

        /// <summary>
        /// The randomness argument is ignored here, unlike DOTween, which uses it to vary shake
        /// directions; each offset here points in a fully random direction and offsets shrink
        /// linearly toward the end.
        /// </summary>
        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false) =>
            new Tweener(t, () => V(t.position), v => t.position = V3(v), V4.Zero, duration)
                { shake = true, shakeStrength = strength, vibrato = vibrato, snapping = snapping };

        public static Tweener DOFade(this Image img, float endValue, float duration) =>
            new Tweener(img, () => new V4(img.color.a, 0, 0, 0),
                v => { Color c = img.color; c.a = v.X; img.color = c; }, new V4(endValue, 0, 0, 0), duration);

        public static Tweener DOColor(this Material m, Color endValue, float duration) =>
            new Tweener(null, () => { Color c = m.color; return new V4(c.r, c.g, c.b, c.a); },
                v => m.color = new Color(v.X, v.Y, v.Z, v.W), new V4(endValue.r, endValue.g, endValue.b, endValue.a), duration);
    }
}
