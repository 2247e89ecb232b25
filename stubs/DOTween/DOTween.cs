// DOTween replacement: a small working stand-in for the DG.Tweening members that src/ calls; tweens really run,
// advanced each frame by a hidden "[DOTween]" updater object. Written from how src/ calls them, not from DOTween's code.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG { }

namespace DG.Tweening.Plugins.Options
{
    // Only labels in the tween types below.
    public struct VectorOptions { }
    public struct QuaternionOptions { }
    public struct ColorOptions { }
    public struct FloatOptions { }
    public struct NoOptions { }
}

namespace DG.Tweening.Core
{
    // What every shortcut returns: T1 is the value tweened, T2 the end value given, TPlugOptions a label.
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener { }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, OutQuad, InCubic, OutBack }

    // Fast: each euler axis turns the shortest way.
    public enum RotateMode { Fast }

    public class Tween
    {
        internal UnityEngine.Object target;
        internal float duration, delay, delayLeft, elapsed;
        internal Ease ease = Ease.Unset;
        internal int loops = 1, loopsDone;
        internal TweenCallback onComplete;
        internal bool isFrom, captured, started, paused;
        internal readonly float madeAt = Time.time;   // a tween starts at the frame after the one it was made in

        // Set by the shortcut that made the tween: read the start off the target, write the value at eased time k,
        // write the exact end, write the exact start.
        internal Action capture, writeEnd, writeStart;
        internal Action<float> write;

        // One frame of dt seconds; true when the tween has just completed.
        internal bool Advance(float dt)
        {
            if (paused) return false;
            if (!started)
            {
                delayLeft -= dt;
                if (delayLeft > 0) return false;
                dt = -delayLeft;
                delayLeft = 0;
                if (!captured) capture();
                captured = started = true;
            }
            elapsed += dt;
            while (elapsed >= duration - 1e-4f)   // the margin takes up what adding up float frame times loses
            {
                if (loops >= 0 && ++loopsDone >= loops) { writeEnd(); return true; }
                if (duration <= 0) { writeEnd(); return false; }
                elapsed = Math.Max(0, elapsed - duration);   // the next loop starts again from the start
            }
            write(Eval(ease, elapsed / duration));
            return false;
        }

        internal void Rewind(bool includeDelay)
        {
            if (captured) writeStart();
            elapsed = 0;
            loopsDone = 0;
            started = false;
            delayLeft = includeDelay ? delay : 0;
            paused = true;
        }

        internal static float Eval(Ease ease, float t)
        {
            const float s = 1.70158f;
            float u = 1 - t;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutBack: return 1 - u * u * ((s + 1) * u - s);
                default: return 1 - u * u;   // OutQuad, also when no ease is set
            }
        }

        // Makes a tween of a value of type V on target; end gives the end value from the start value read.
        internal static TweenerCore<T1, T2, P> Make<T1, T2, P, V>(UnityEngine.Object target, float duration,
            Func<V> get, Action<V> set, Func<V, V> end, Func<V, V, float, V> lerp)
        {
            var tw = new TweenerCore<T1, T2, P> { target = target, duration = duration };
            V from = default, to = default;
            tw.capture = () =>
            {
                V now = get(), given = end(now);
                if (tw.isFrom) { from = given; to = now; } else { from = now; to = given; }
            };
            tw.write = k => set(lerp(from, to, k));
            tw.writeEnd = () => set(to);
            tw.writeStart = () => set(from);
            DOTweenUpdater.Add(tw);
            return tw;
        }
    }

    public class Tweener : Tween { }

    // The hidden object whose Update advances every tween, made again when a scene reset has destroyed it.
    internal class DOTweenUpdater : MonoBehaviour
    {
        static DOTweenUpdater runner;
        static readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween tween)
        {
            if (runner == null)
            {
                tweens.Clear();   // the scene they ran in is gone
                var go = new GameObject("[DOTween]");
                go.hideFlags = HideFlags.HideAndDontSave;
                runner = go.AddComponent<DOTweenUpdater>();
            }
            tweens.Add(tween);
        }

        internal static List<Tween> Of(UnityEngine.Object target) => tweens.FindAll(t => ReferenceEquals(t.target, target));

        // Stops every tween of target where it stands; their OnComplete is not called.
        internal static int Kill(UnityEngine.Object target) => tweens.RemoveAll(t => ReferenceEquals(t.target, target));

        void Update()
        {
            foreach (var tween in tweens.ToArray())
            {
                if (!tweens.Contains(tween)) continue;   // killed by an earlier tween's OnComplete this frame
                if (tween.target == null) { tweens.Remove(tween); continue; }
                if (tween.madeAt == Time.time) continue;
                if (!tween.Advance(Time.deltaTime)) continue;
                tweens.Remove(tween);
                if (tween.onComplete != null) tween.onComplete();
            }
        }
    }

    public static class ShortcutExtensions
    {
        static float Lerp(float a, float b, float k) => a + (b - a) * k;
        static Vector3 Lerp(Vector3 a, Vector3 b, float k) => a + (b - a) * k;
        internal static Color Lerp(Color a, Color b, float k) => new Color(Lerp(a.r, b.r, k), Lerp(a.g, b.g, k), Lerp(a.b, b.b, k), Lerp(a.a, b.a, k));
        static Vector3 Snap(Vector3 a, Vector3 b, float k)
        {
            Vector3 v = Lerp(a, b, k);
            return new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
        }
        static float Turn(float a, float b) { float d = (b - a) % 360; return d > 180 ? d - 360 : d < -180 ? d + 360 : d; }
        static Vector3 TurnFast(Vector3 a, Vector3 b, float k) => a + new Vector3(Turn(a.x, b.x), Turn(a.y, b.y), Turn(a.z, b.z)) * k;

        static float Get(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;
        static Vector3 With(Vector3 v, int axis, float f)
        {
            if (axis == 0) v.x = f; else if (axis == 1) v.y = f; else v.z = f;
            return v;
        }

        static TweenerCore<Vector3, Vector3, VectorOptions> Vec(Transform t, float duration, Func<Vector3> get, Action<Vector3> set,
            Vector3 endValue, bool snapping = false) =>
            Tween.Make<Vector3, Vector3, VectorOptions, Vector3>(t, duration, get, set, _ => endValue, snapping ? Snap : Lerp);

        // One axis only, so that tweens of other axes of the same vector run alongside.
        static TweenerCore<Vector3, Vector3, VectorOptions> Axis(Transform t, float duration, Func<Vector3> get, Action<Vector3> set,
            int axis, float endValue) =>
            Tween.Make<Vector3, Vector3, VectorOptions, float>(t, duration, () => Get(get(), axis), f => set(With(get(), axis, f)),
                _ => endValue, Lerp);

        static TweenerCore<Quaternion, Vector3, QuaternionOptions> Euler(Transform t, float duration, Func<Vector3> get,
            Action<Vector3> set, Vector3 endValue, RotateMode mode) =>
            Tween.Make<Quaternion, Vector3, QuaternionOptions, Vector3>(t, duration, get, set, _ => endValue, TurnFast);

        static TweenerCore<Quaternion, Quaternion, NoOptions> Rot(Transform t, float duration, Func<Quaternion> get,
            Action<Quaternion> set, Quaternion endValue) =>
            Tween.Make<Quaternion, Quaternion, NoOptions, Quaternion>(t, duration, get, set, _ => endValue, Quaternion.SlerpUnclamped);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            Vec(t, duration, () => t.position, v => t.position = v, endValue, snapping);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform t, float endValue, float duration) =>
            Axis(t, duration, () => t.position, v => t.position = v, 0, endValue);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            Vec(t, duration, () => t.localPosition, v => t.localPosition = v, endValue, snapping);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform t, float endValue, float duration) =>
            Axis(t, duration, () => t.localPosition, v => t.localPosition = v, 0, endValue);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform t, float endValue, float duration) =>
            Axis(t, duration, () => t.localPosition, v => t.localPosition = v, 1, endValue);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveZ(this Transform t, float endValue, float duration) =>
            Axis(t, duration, () => t.localPosition, v => t.localPosition = v, 2, endValue);

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform t, Vector3 endValue, float duration,
            RotateMode mode = RotateMode.Fast) =>
            Euler(t, duration, () => t.eulerAngles, v => t.eulerAngles = v, endValue, mode);
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform t, Vector3 endValue, float duration,
            RotateMode mode = RotateMode.Fast) =>
            Euler(t, duration, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue, mode);
        public static TweenerCore<Quaternion, Quaternion, NoOptions> DORotateQuaternion(this Transform t, Quaternion endValue, float duration) =>
            Rot(t, duration, () => t.rotation, q => t.rotation = q, endValue);
        public static TweenerCore<Quaternion, Quaternion, NoOptions> DOLocalRotateQuaternion(this Transform t, Quaternion endValue, float duration) =>
            Rot(t, duration, () => t.localRotation, q => t.localRotation = q, endValue);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform t, Vector3 endValue, float duration) =>
            Vec(t, duration, () => t.localScale, v => t.localScale = v, endValue);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform t, float endValue, float duration) =>
            Vec(t, duration, () => t.localScale, v => t.localScale = v, new Vector3(endValue, endValue, endValue));
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleY(this Transform t, float endValue, float duration) =>
            Axis(t, duration, () => t.localScale, v => t.localScale = v, 1, endValue);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleZ(this Transform t, float endValue, float duration) =>
            Axis(t, duration, () => t.localScale, v => t.localScale = v, 2, endValue);

        // A shake: around the start value, a new random offset vibrato times a second, shrinking to nothing; ends on the start.
        static Tweener Shake<V>(Transform t, float duration, int vibrato, Vector3 strength, Func<V> get, Action<V> set,
            Func<V, Vector3, V> offset)
        {
            int step = -1;
            Vector3 dir = Vector3.zero;
            Func<V, V, float, V> shaken = (start, _, k) =>
            {
                int now = (int)(k * duration * vibrato);
                if (now != step)
                {
                    step = now;
                    dir = new Vector3(UnityEngine.Random.Range(-1f, 1f) * strength.x, UnityEngine.Random.Range(-1f, 1f) * strength.y,
                        UnityEngine.Random.Range(-1f, 1f) * strength.z);
                }
                return offset(start, dir * (1 - k));
            };
            return Tween.Make<Vector3, Vector3, VectorOptions, V>(t, duration, get, set, start => start, shaken).SetEase(Ease.Linear);
        }

        public static Tweener DOShakePosition(this Transform t, float duration, Vector3 strength, int vibrato = 10) =>
            Shake(t, duration, vibrato, strength, () => t.localPosition, v => t.localPosition = v, (p, o) => p + o);
        public static Tweener DOShakeRotation(this Transform t, float duration, Vector3 strength, int vibrato = 10) =>
            Shake(t, duration, vibrato, strength, () => t.localRotation, q => t.localRotation = q, (q, o) => q * Quaternion.Euler(o));
        // randomness is taken as src/ passes it; the offsets here are random in every direction.
        public static Tweener DOShakeScale(this Transform t, float duration, float strength, int vibrato = 10, float randomness = 90) =>
            Shake(t, duration, vibrato, new Vector3(strength, strength, strength), () => t.localScale, v => t.localScale = v, (s, o) => s + o);

        // Sends every tween of target back to its start and pauses it.
        public static int DORewind(this Component target, bool includeDelay = true)
        {
            var found = DOTweenUpdater.Of(target);
            foreach (var tween in found) tween.Rewind(includeDelay);
            return found.Count;
        }

        public static int DOKill(this Component target) => DOTweenUpdater.Kill(target);
        public static int DOKill(this Material target) => DOTweenUpdater.Kill(target);

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Material m, Color endValue, float duration) =>
            Tween.Make<Color, Color, ColorOptions, Color>(m, duration, () => m.color, c => m.color = c, _ => endValue, Lerp);
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Material m, Color endValue, string property, float duration) =>
            Tween.Make<Color, Color, ColorOptions, Color>(m, duration, () => m.GetColor(property), c => m.SetColor(property, c),
                _ => endValue, Lerp);
        public static TweenerCore<float, float, FloatOptions> DOFloat(this Material m, float endValue, string property, float duration) =>
            Tween.Make<float, float, FloatOptions, float>(m, duration, () => m.GetFloat(property), f => m.SetFloat(property, f),
                _ => endValue, Lerp);
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Light l, Color endValue, float duration) =>
            Tween.Make<Color, Color, ColorOptions, Color>(l, duration, () => l.color, c => l.color = c, _ => endValue, Lerp);
    }

    // DOTween's UI module: tweens of UnityEngine.UI graphics.
    public static class DOTweenModuleUI
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Image image, Color endValue, float duration) =>
            Tween.Make<Color, Color, ColorOptions, Color>(image, duration, () => image.color, c => image.color = c, _ => endValue,
                ShortcutExtensions.Lerp);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }   // -1: for ever
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = t.delayLeft = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        // Makes the given end value the start: the target jumps there now and tweens back to the value it had.
        public static T From<T>(this T t) where T : Tweener
        {
            t.isFrom = true;
            t.capture();
            t.captured = true;
            t.writeStart();
            return t;
        }
    }
}
