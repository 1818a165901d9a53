/*
 * xUnit tests for shared framework code, each on EngineTest's fresh scene and saves folder. They
 * cover HTTP image loading with memory and disk caches, saved preferences, pooling, pause
 * forwarding, mouse input, singletons, fade effects and small extensions. Private state is reached
 * through Priv.Field reflection. Time only moves when a test calls Engine.Frame or Engine.Run, so
 * expected values are counted in frames.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using CalsaLio.Development;
using CalsaLio.Utils;
using CalsaLio.Utils.Effects;
using CalsaLio.Utils.Extensions;
using CalsaLio.Utils.PlayerPrefs;
using strange.extensions.mediation.api;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace FrameworkTests;

static class Priv
{
    /// <summary>
    /// Finds instance or static fields, but only non-public ones; a public field name gives null.
    /// </summary>
    public static FieldInfo Field(Type type, string name) =>
        type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic);
}

public class ImageCacheTest : EngineTest
{
    static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAIAAAASFvFNAAAAEElEQVR4nGP4z8AAQQxwFgBB0gX7h/C5SAAAAABJRU5ErkJggg==");

    /// <summary>
    /// Pumps at most 300 frames with 5 ms sleeps, about 1.5 seconds, and then lets the assertions
    /// run whether or not the load finished.
    /// </summary>
    static void Until(Func<bool> done)
    {
        for (var i = 0; i < 300 && !done(); i++, Thread.Sleep(5)) Engine.Frame();
    }

    [Fact]
    public void LoadsFromWebMemoryOrDiskOrFails()
    {
        // Port 0 lets the OS choose a free port, which is read and released so HttpListener can
        // bind it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var root = $"http://127.0.0.1:{((IPEndPoint) probe.LocalEndpoint).Port}/";
        probe.Stop();
        using var server = new HttpListener { Prefixes = { root } };
        server.Start();
        var hits = 0;
        // Serves four requests. Only /a.png gets 200 with the image bytes; any other path gets a
        // 404 with an empty body. hits counts every request that arrives.
        _ = Task.Run(async () =>
        {
            for (var i = 0; i < 4; i++)
            {
                var c = await server.GetContextAsync();
                Interlocked.Increment(ref hits);
                var ok = c.Request.Url.AbsolutePath == "/a.png";
                c.Response.StatusCode = ok ? 200 : 404;
                c.Response.Close(ok ? Png : new byte[0], false);
            }
        });
        // Clearing ImageCache's private memory dictionary forces the next load to read from disk.
        // The finally block clears it again so no sprite carries over into other tests.
        var caches = (IDictionary) Priv.Field(typeof(ImageCache), "imageCaches").GetValue(null);
        try
        {
            Sprite first = null, disk = null;
            var errors = 0;
            // The first load fetches over HTTP. The assertion expects width 3, height 2, no error
            // and, later, exactly one hit.
            ImageCache.Load(root + "a.png", s => first = s, () => errors++);
            Until(() => first != null || errors > 0);
            Assert.Equal((3f, 2f, 0), (first.rect.width, first.rect.height, errors));
            ImageCache.Load(root + "a.png", s => disk = s);
            Assert.Same(first, disk);
            caches.Clear();
            // With memory cleared, a new sprite object comes back while hits stays 1, so it was
            // read from disk and not fetched again.
            ImageCache.Load(root + "a.png", s => disk = s, () => errors++);
            Until(() => disk != null || errors > 0);
            Assert.NotSame(first, disk);
            Assert.Equal((3f, 2f, 0, 1), (disk.rect.width, disk.rect.height, errors, hits));
            // A 404 runs only the error callback, which leaves disk set and raises hits to 2. A
            // repeat request for the same URL hits the server again, so failures are not cached.
            ImageCache.Load(root + "gone.png", s => disk = null, () => errors++);
            Until(() => errors > 0);
            Assert.Equal((1, 2, true), (errors, hits, disk != null));
            ImageCache.Load(root + "gone.png", s => disk = null, () => errors++);
            Until(() => errors > 1);
            Assert.Equal((2, 3), (errors, hits));
        }
        finally
        {
            caches.Clear();
        }
    }
}

public class AppTest : EngineTest
{
    [Serializable] public struct Score { public int points; public string name; }
    public class SpritePool : MonoPool<SpriteRenderer> { }
    public class Solo : HSingleton<Solo> { }

    [Fact]
    public void CustomPPGivesDefaultThenRoundTrips()
    {
        // The constructor default is returned while nothing is stored. After a write, a new
        // instance on the same key with no default reads the saved struct back through the
        // implicit conversion.
        var pref = new CustomPP<Score>("score", new Score { points = 3 });
        Assert.Equal(3, pref.Value.points);
        pref.Value = new Score { points = 42, name = "ann" };
        Score read = new CustomPP<Score>("score");
        Assert.Equal((42, "ann"), (read.points, read.name));
    }

    [Fact]
    public void MonoPoolReusesAndReturnsAll()
    {
        var pool = new GameObject("pool").AddComponent<SpritePool>();
        Priv.Field(typeof(MonoPool<SpriteRenderer>), "prefab").SetValue(pool, new GameObject("dot").AddComponent<SpriteRenderer>());
        SpriteRenderer a = pool.GetInstance(), b = pool.GetInstance();
        pool.ReturnInstance(a);
        Assert.False(a.gameObject.activeSelf);
        // A returned instance is reused before a new one is made. The child check expects it at
        // sibling index 1, after b.
        Assert.Same(a, pool.GetInstance());
        Assert.Same(a.transform, pool.transform.GetChild(1));
        Assert.True(a.gameObject.activeSelf);
        pool.ReturnAllInstances();
        Assert.False(a.gameObject.activeSelf || b.gameObject.activeSelf);
    }

    [Fact]
    public void PauseManagerForwardsPauseAndFocus()
    {
        var got = "";
        PauseManager.OnPause += v => got += "pause " + v;
        PauseManager.OnFocus += v => got += ", focus " + v;
        Engine.Broadcast("OnApplicationPause", true);
        Engine.Broadcast("OnApplicationFocus", false);
        Assert.Equal("pause True, focus False", got);
    }

    [Fact]
    public void HInputFollowsTheMouse()
    {
        // Three frames: press gives held and down, hold gives held only, release gives neither.
        // The x coordinate changes with held, so the position has to track the latest mouse
        // position.
        foreach (var (held, down) in new[] { (true, true), (true, false), (false, false) })
        {
            var at = new Vector2(held ? 12 : 5, 34);
            Engine.SetMouse(at, held);
            Engine.Frame();
            Assert.Equal((held, down, at), (HInput.IsInputPressed(), HInput.IsInputDown(), HInput.GetInputPosition()));
        }
    }

    [Fact]
    public void HSingletonCreatesOnePersistentObject()
    {
        var solo = Solo.Instance;
        Assert.Equal(typeof(Solo).ToString(), solo.name);
        Assert.NotNull(solo.GetComponent<DontDestroyOnLoad>());
        Assert.Same(solo, Solo.Instance);
    }

    [Theory]
    [InlineData(typeof(SpriteAlphaFadeLoop), .5f)]
    [InlineData(typeof(UIAlphaFadeLoop), 0f)]
    public void AlphaFadeLoopsAndPausesWhenDisabled(Type effect, float delay)
    {
        // The object starts inactive so min, max, duration and delay can be set before the effect
        // first enables. A zero delay is skipped and keeps its default.
        var go = new GameObject("fx");
        go.SetActive(false);
        var sprite = delay > 0 ? go.AddComponent<SpriteRenderer>() : null;
        var group = sprite ? null : go.AddComponent<CanvasGroup>();
        var fx = go.AddComponent(effect);
        foreach (var (name, value) in new[] { ("min", .2f), ("max", .8f), ("duration", 1f), ("delay", delay) })
            if (value > 0) Priv.Field(effect, name).SetValue(fx, value);
        float Alpha() => sprite ? sprite.color.a : group.alpha;
        go.SetActive(true);
        // At 60 frames per second (delay*60) the alpha holds at 0.8 through the delay. It hits 0.2
        // about 30 frames later, within 2 frames, and is back near 0.8 59 frames after the delay.
        var alphas = Enumerable.Range(0, 100).Select(_ => { Engine.Frame(); return Alpha(); }).ToList();
        int wait = (int) (delay * 60), low = alphas.IndexOf(alphas.Take(wait + 60).Min());
        Assert.All(alphas.Take(Math.Max(wait, 1)), a => Assert.Equal(.8f, a, 3));
        Assert.Equal(.2f, alphas[low], 2);
        Assert.InRange(low, wait + 28, wait + 32);
        Assert.InRange(alphas[wait + 59], .78f, .8f);
        Assert.InRange(alphas[99], .21f, .79f);
        // 0.3 seconds pass while disabled with no alpha change, so the loop pauses instead of
        // running on.
        go.SetActive(false);
        Engine.Run(.3f);
        Assert.Equal(alphas[99], Alpha());
    }
}

public class UtilsTest : EngineTest
{
    [Flags] public enum Parts { A = 1, B = 2, C = 4 }
    class Binding : IMediationBinding { }

    public class Listener : MonoBehaviour
    {
        public int sum;
        public void Hit() => sum++;
        public void Add(int a) => sum += a;
        public void Mul(int a, int b) => sum += a * b;
    }

    class Binder : IMediationBinder
    {
        public object result;
        public Type asked;
        public object GetBinding<T>() { asked = typeof(T); return result; }
    }

    [Fact]
    public void GameNameStripsPrefixAndDots()
    {
        Assert.Equal("colorsnake", GameName.FromBundleID);
        Assert.Equal("Unknown", GameName.BundleIdToGameName("com.norreren.."));
    }

    [Theory]
    [InlineData(1, "1st")] [InlineData(2, "2nd")] [InlineData(3, "3rd")]
    [InlineData(4, "4th")] [InlineData(11, "11th")] [InlineData(12, "12th")]
    [InlineData(13, "13th")] [InlineData(21, "21st")] [InlineData(112, "112th")]
    public void AddOrdinal(int n, string expected) => Assert.Equal(expected, n.AddOrdinal());

    [Theory]
    [InlineData("~/a/b.png", "~/a/b.png", "Assets/a/b.png")]
    [InlineData("Assets/b.png", "^/Assets/b.png", "Assets/b.png")]
    [InlineData("b.png", "~/b.png", "Assets/b.png")]
    public void PathUtilsMapsFullAndLocal(string path, string full, string local)
    {
        var data = Application.dataPath;
        string Fill(string s) => s.Replace("~", data).Replace("^", Directory.GetParent(data).FullName);
        Assert.Equal(Fill(full), PathUtils.GetFullPath(Fill(path)));
        Assert.Equal(local, PathUtils.GetLocalPath(Fill(path)));
    }

    [Fact]
    public void ColorExtensions()
    {
        Assert.Equal(new Color(.2f, .4f, .6f, .5f), new Color(.2f, .4f, .6f).FromAlpha(.5f));
        Color color = new Color32(100, 150, 200, 255);
        // A negative factor scales channels toward 0 (150 × 0.75 = 112.5, kept as 112). A positive
        // one moves them toward 255 (100 + 155 × 0.5 = 177.5, kept as 177). Alpha stays 255.
        Color32 dark = color.ChangeColorBrightness(-.25f), light = color.ChangeColorBrightness(.5f);
        Assert.Equal((75, 112, 150, 255), (dark.r, dark.g, dark.b, dark.a));
        Assert.Equal((177, 202, 227, 255), (light.r, light.g, light.b, light.a));
    }

    [Fact]
    public void EnumHasFlag()
    {
        var ab = Parts.A | Parts.B;
        Assert.True(ab.EnumHasFlag(Parts.B));
        // A combined flag only counts when all its bits are set, so A|C is not found in A|B.
        Assert.False(ab.EnumHasFlag(Parts.C) || ab.EnumHasFlag(Parts.A | Parts.C));
    }

    [Fact]
    public void ScriptingSymbolsListPlugins()
    {
        var analytics = HScriptingSymbols.directives.Find(d => d.name == "ANALYTICS").GetRequiredPlugins();
        Assert.Equal("HBI, AppsFlyerUnityPlugin_v4.14.3, firebase_unity_sdk_4.5.2", analytics);
        Assert.Equal("DoTween, TextMeshPro", HScriptingSymbols.basePlugins.GetRequiredPlugins());
    }

    [Fact]
    public void NullableColorHasColorWhenSet()
    {
        // A default NullableColor has no color. The struct is boxed so both reflection writes
        // change the same object and not separate copies.
        Assert.Null(default(NullableColor).Color);
        object boxed = new NullableColor();
        var c = new Color(.1f, .2f, .3f);
        Priv.Field(typeof(NullableColor), "hasValue").SetValue(boxed, true);
        Priv.Field(typeof(NullableColor), "color").SetValue(boxed, c);
        Assert.Equal(c, ((NullableColor) boxed).Color);
    }

    [Fact]
    public void DispatchCallsOnlyLiveTargets()
    {
        Assert.False(((UnityAction) null).Dispatch());
        var l = new GameObject("l").AddComponent<Listener>();
        // The three arities add 1, 10 and 100, giving 111. After the listener is destroyed, every
        // Dispatch returns false and the sum stays 111.
        void Check(bool live)
        {
            Assert.Equal(live, new UnityAction(l.Hit).Dispatch());
            Assert.Equal(live, new UnityAction<int>(l.Add).Dispatch(10));
            Assert.Equal(live, new UnityAction<int, int>(l.Mul).Dispatch(10, 10));
            Assert.Equal(111, l.sum);
        }
        Check(true);
        UnityEngine.Object.Destroy(l);
        // Destroy takes effect at the end of the frame, so one frame must run before the listener
        // counts as gone.
        Engine.Frame();
        Check(false);
    }

    [Fact]
    public void FindDeepChildSearchesAllBranches()
    {
        // The match lies under the second branch, so the search has to continue past the x/y
        // branch instead of stopping there.
        Transform Node(string name, Transform parent) => new GameObject(name) { transform = { parent = parent } }.transform;
        var root = Node("root", null);
        Node("y", Node("x", root));
        var deep = Node("deep", Node("a", root));
        Assert.Same(deep, root.FindDeepChild("deep"));
        Assert.Null(root.FindDeepChild("none"));
    }

    [Fact]
    public void GetMediationBindingCasts()
    {
        // The binder is asked for the given type argument. Only an IMediationBinding result is
        // returned; a string result gives null instead of a cast error.
        var binder = new Binder { result = new Binding() };
        Assert.Same(binder.result, binder.GetMediationBinding<Listener>());
        Assert.Equal(typeof(Listener), binder.asked);
        binder.result = "no binding";
        Assert.Null(binder.GetMediationBinding<Listener>());
    }
}
