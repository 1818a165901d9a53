// Stand-in for DOTween (DG.Tweening): own code written from the game's callers; tweens really play.
using System;
using System.Collections.Generic;
using UnityEngine;
using UObject = UnityEngine.Object;

namespace DG.Tweening;

public delegate void TweenCallback();
public enum Ease { OutQuad, Linear, InBounce, OutCubic }
public enum RotateMode { Fast }

public struct Color2 { public Color ca, cb; public Color2(Color ca, Color cb) { this.ca = ca; this.cb = cb; } }

public abstract class Tween
{
    internal bool alive = true, started, paused, unscaled;
    internal int loops = 1, loop;
    internal float pos;
    internal Ease ease;
    internal TweenCallback done;
    internal Tween() => DOTween.Add(this);
    internal abstract float D { get; }
    internal virtual bool Lost => false;
    internal virtual void Begin() { }
    internal abstract void Apply(float e);
    void Render(float t) => Apply(DOTween.E(ease, t));
    void Start() { if (!started) { started = true; Begin(); } }
    void Finish() { pos = D; Render(1); alive = false; done?.Invoke(); }
    internal void Seek(float x) { Start(); pos = Math.Min(x, D); Render(D > 0 ? pos / D : 1); }
    internal void Step(float dt)
    {
        Start();
        float d = D;
        pos += dt;
        while (d > 0 && pos >= d && (loops < 0 || loop < loops - 1)) { pos -= d; loop++; }
        if (loops >= 0 && loop >= loops - 1 && pos >= d) Finish(); else Render(d > 0 ? pos / d : 1);
    }
    public void Kill(bool complete = false) { if (alive && complete) { Start(); Finish(); } alive = false; }
    public bool IsPlaying() => alive && !paused;
    /// <summary>
    /// includeDelay is ignored, since tweens in this stub have no delay to rewind.
    /// </summary>
    public void Rewind(bool includeDelay = true) { if (alive) { paused = true; loop = 0; if (started) Seek(0); } }
}

public sealed class Tweener : Tween
{
    internal UObject target;
    internal float dur;
    internal Action begin;
    internal Action<float> set;
    internal override float D => dur;
    internal override bool Lost => (object)target != null && target == null;
    internal override void Begin() => begin?.Invoke();
    internal override void Apply(float e) => set(e);
}

public sealed class Sequence : Tween
{
    readonly List<Tween> kids = new();
    public Sequence() => ease = Ease.Linear;
    readonly List<float> at = new();
    float dur;
    internal override float D => dur;
    internal override bool Lost => kids.Exists(k => k.Lost);
    public Sequence Append(Tween t) { DOTween.all.Remove(t); at.Add(dur); kids.Add(t); dur += t.D; return this; }
    internal override void Apply(float e)
    {
        float p = e * dur;
        for (int i = kids.Count; i-- > 0;) if (at[i] > p && kids[i].pos > 0) kids[i].Seek(0);
        for (int i = 0; i < kids.Count; i++) if (at[i] <= p) kids[i].Seek(p - at[i]);
    }
}

public static class TweenSettingsExtensions
{
    public static T OnComplete<T>(this T t, TweenCallback a) where T : Tween { t.done = a; return t; }
    /// <summary>
    /// Every loop restarts from the beginning; unlike DOTween, there is no LoopType for yoyo or
    /// incremental loops.
    /// </summary>
    public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops < 0 || loops == int.MaxValue ? -1 : loops; return t; }
    public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
    public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
    public static T Play<T>(this T t) where T : Tween { if (t != null) t.paused = false; return t; }
    public static T Pause<T>(this T t) where T : Tween { if (t != null) t.paused = true; return t; }
}

public static class DOTween
{
    internal static readonly List<Tween> all = new();
    static GameObject host;

    public static Sequence Sequence() => new Sequence();

    internal static void Add(Tween t)
    {
        if (host == null)
        {
            foreach (var o in all) o.alive = false;
            all.Clear();
            host = new GameObject("[DOTween]");
            UObject.DontDestroyOnLoad(host);
            host.AddComponent<Updater>();
        }
        all.Add(t);
    }

    internal static void Step()
    {
        foreach (var t in all.ToArray())
            if (t.alive && !t.paused)
                try { if (t.Lost) t.alive = false; else t.Step(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime); }
                catch (Exception e) { t.alive = false; Debug.LogException(e); }
        all.RemoveAll(t => !t.alive);
    }

    internal static float E(Ease e, float t) => e switch
    {
        Ease.Linear => t,
        Ease.InBounce => 1 - Bounce(1 - t),
        Ease.OutCubic => 1 - (1 - t) * (1 - t) * (1 - t),
        _ => t * (2 - t),
    };

    static float Bounce(float t) =>
        t < 1 / 2.75f ? Sq(t) : t < 2 / 2.75f ? Sq(t - 1.5f / 2.75f) + .75f :
        t < 2.5f / 2.75f ? Sq(t - 2.25f / 2.75f) + .9375f : Sq(t - 2.625f / 2.75f) + .984375f;

    static float Sq(float x) => 7.5625f * x * x;

    sealed class Updater : MonoBehaviour { void Update() => Step(); }
}

public static class ShortcutExtensions
{
    static Tweener Make(UObject o, float d, Action begin, Action<float> set) => new Tweener { target = o, dur = d, begin = begin, set = set };

    static Tweener To(UObject o, Func<float> get, Action<float> set, float end, float d)
    {
        float a = 0;
        return Make(o, d, () => a = get(), t => set(a + (end - a) * t));
    }

    static Tweener Fade(UObject o, Func<Color> get, Action<Color> set, float end, float d) =>
        To(o, () => get().a, v => { var c = get(); c.a = v; set(c); }, end, d);

    public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration) => Fade(r, () => r.color, c => r.color = c, endValue, duration);
    public static Tweener DOFade(this UnityEngine.UI.Text r, float endValue, float duration) => Fade(r, () => r.color, c => r.color = c, endValue, duration);
    public static Tweener DOFade(this TMPro.TextMeshPro r, float endValue, float duration) => Fade(r, () => r.color, c => r.color = c, endValue, duration);
    public static Tweener DOFade(this CanvasGroup g, float endValue, float duration) => To(g, () => g.alpha, v => g.alpha = v, endValue, duration);

    static Color Mix(Color a, Color b, float t) =>
        new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);

    public static Tweener DOColor(this LineRenderer l, Color2 startValue, Color2 endValue, float duration) =>
        Make(l, duration, null, t => { l.startColor = Mix(startValue.ca, endValue.ca, t); l.endColor = Mix(startValue.cb, endValue.cb, t); });

    public static Tweener DOLocalRotate(this Transform tr, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
    {
        Vector3 a = default, d = default;
        float A(float x, float y) => Mathf.DeltaAngle(x, y);
        return Make(tr, duration, () => { a = tr.localEulerAngles; d = new Vector3(A(a.x, endValue.x), A(a.y, endValue.y), A(a.z, endValue.z)); },
            t => tr.localEulerAngles = a + d * t);
    }

    // Offsets: 0 at both ends, random between, alternating, shrinking if fadeOut.
    static Func<float, Vector3> Shake(float d, Vector3 s, int v, float r, bool fade)
    {
        int n = (int)(v * d) + 2;
        var k = new Vector3[n + 1];
        // Here randomness only scales the size of each offset, between 1 − randomness/180 and full
        // strength, and the axes alternate in sign; in DOTween it varies the direction of the
        // shake instead.
        float lo = 1 - Math.Clamp(r / 180f, 0f, 1f);
        float R() => UnityEngine.Random.Range(lo, 1f);
        for (int i = 1; i < n; i++)
            k[i] = new Vector3(s.x * R(), s.y * R(), s.z * R()) * ((i % 2 == 0 ? 1 : -1) * (fade ? 1 - (float)i / n : 1));
        return t =>
        {
            float x = Math.Clamp(t, 0f, 1f) * n;
            int i = Math.Min((int)x, n - 1);
            return Vector3.LerpUnclamped(k[i], k[i + 1], x - i);
        };
    }

    public static Tweener DOShakeRotation(this Transform tr, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
    {
        Quaternion q = default;
        Func<float, Vector3> f = null;
        return Make(tr, duration, () => { q = tr.localRotation; f = Shake(duration, strength, vibrato, randomness, fadeOut); },
            t => tr.localRotation = t >= 1 ? q : q * Quaternion.Euler(f(t)));
    }

    public static Tweener DOShakeScale(this Transform tr, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
    {
        Vector3 a = default;
        Func<float, Vector3> f = null;
        return Make(tr, duration, () => { a = tr.localScale; f = Shake(duration, strength, vibrato, randomness, fadeOut); },
            t => tr.localScale = t >= 1 ? a : a + f(t));
    }

    public static Tweener DOPunchScale(this Transform tr, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
    {
        Vector3 a = default;
        return Make(tr, duration, () => a = tr.localScale, t =>
        {
            float s = MathF.Sin(t * MathF.PI * vibrato);
            tr.localScale = t >= 1 ? a : a + punch * ((1 - t) * (s < 0 ? s * elasticity : s));
        });
    }
}
