/*
 * xUnit rule tests for the snake game: obstacle motion and hits, flip mode, colour and segment
 * picking, map progression, combo points, pools, diamond layout, and HApi saves, continues, skins
 * and dev actions. Config assets come from HApi.Utils.GetConfig's shared cache, so a test that
 * changes a config value restores it in a finally block. Time only advances through Engine.Frame
 * and Engine.Run.
 */
using System.Collections.Generic;
using System.Linq;
using CalsaLio.API;
using ColorSnake;
using ColorSnake.Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class ObstacleBehaviourTests : GameTest
{
    [Fact]
    public void GatesSwingOrbitersCircleAndFuzzTurns()
    {
        Tap();
        var gate = Object.FindObjectsOfType<RotateGate>().First().transform;
        var orbit = Segment("Orbit").transform;
        var fuzz = Segment("Fuzz").transform.Find("Obstacle 0");
        var satellite = orbit.Find("Obstacle 0");
        var center = orbit.Find("Center").position;
        // Values are captured right after the first tap. An unchanged satellite-to-Center distance
        // after 0.4 seconds shows that the satellite circles Center instead of drifting.
        float gateAngle = gate.localEulerAngles.z, fuzzAngle = fuzz.localEulerAngles.z, radius = (satellite.position - center).magnitude;
        var position = satellite.position;
        Engine.Run(0.4f);
        Assert.InRange(gate.localEulerAngles.z, 79.9f, 100.1f);
        Assert.NotEqual(gateAngle, gate.localEulerAngles.z);
        Assert.NotEqual(fuzzAngle, fuzz.localEulerAngles.z);
        Assert.NotEqual(position, satellite.position);
        Assert.Equal(radius, (satellite.position - center).magnitude, 3);
    }

    [Fact]
    public void TheFallTriggerDropsAnObstacle()
    {
        var fall = Segment("Fall");
        Reach(fall.transform.Find("Fall Trigger").gameObject, 1.5f);
        // At least one falling child must drop below its start y of 0.75. FlipModeTests expects
        // that value to stay 0.75 when flip mode is on.
        Assert.Contains(fall.GetComponentsInChildren<FallDownBehaviour>(), o => o.transform.localPosition.y < 0.75f);
    }

    [Fact]
    public void AHitObstacleFadesOutAndDeactivates()
    {
        Tap();
        var obstacle = Obstacle(true, "Row");
        Reach(obstacle, 0.5f);
        Assert.False(obstacle.activeSelf);
        Assert.True(obstacle.GetComponent<SpriteRenderer>().color.a < 1);
    }

    [Fact]
    public void FollowersDissolveOnAHitAndFollowTheirObstacle()
    {
        var segment = Segment("Fuzz");
        var obstacle = Obstacle(true, "Fuzz");
        var follower = segment.transform.Find(obstacle.name + " Glow").GetComponent<Animator>();
        Reach(obstacle);
        Assert.Contains(Animator.StringToHash("ConsumeTrigger"), follower.triggers);
        obstacle.SetActive(false);
        Assert.False(follower.gameObject.activeSelf);
    }
}

public class FlipModeTests : EngineTest
{
    [Fact]
    public void FlipModeFlipsTheCameraAndTheFlaggedObjectsAndStopsFalls()
    {
        var config = HApi.Utils.GetConfig<MapGenConfig>();
        // The config is the cached shared asset, so the flag must be reset in finally or later
        // tests would build flipped scenes.
        config.verticalFlipMode = true;
        try
        {
            var scene = Scene.Build();
            Engine.Frame();
            // A negative m11 flips the projection vertically, and each UI Text is expected at y
            // scale -1 alongside it.
            Assert.True(scene.Camera.GetComponent<Camera>().projectionMatrix.m11 < 0);
            Assert.All(scene.Canvas.GetComponentsInChildren<Text>(), t => Assert.Equal(-1, t.transform.localScale.y));
            var fall = scene.Pools.GetComponent<PoolManager>().GetPool("Fall").Take();
            fall.SetActive(true);
            // Shifts the segment so its Fall Trigger sits exactly one unit above the player.
            fall.transform.position += scene.Player.transform.position + Vector3.up - fall.transform.Find("Fall Trigger").position;
            Engine.Run(1.5f);
            Assert.All(fall.GetComponentsInChildren<FallDownBehaviour>(), o => Assert.Equal(0.75f, o.transform.localPosition.y));
        }
        finally
        {
            config.verticalFlipMode = false;
        }
    }
}

public class GameRuleTests : GameTest
{
    [Fact]
    public void SelectColorRepeatsNoHeldColourUntilAllWereUsed()
    {
        var held = (List<Color32>) typeof(LevelManager).GetField("heldColors", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Levels);
        // While the held list has fewer distinct colours than GameManager.colors, a new pick must
        // not be already held. Once all colours have been held, the check is skipped.
        for (var i = 0; i < 12; i++)
        {
            var before = held.Select(c => (Color) c).ToList();
            var colour = Levels.SelectColor();
            if (before.Distinct().Count() < GameManager.colors.Count) Assert.DoesNotContain((Color) colour, before);
        }
    }

    [Fact]
    public void HoldNextGoesThroughAllSegmentsBeforeOneRepeats()
    {
        var resetHolds = typeof(LevelManager).GetMethod("ResetHolds", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        Levels.levels = new List<string> { "a", "b", "c", "d" };
        resetHolds.Invoke(Levels, null);
        // The three 4-draw windows overlap by one draw. So every index appears once per round, and
        // a round's last pick is not among the next round's first three. With one segment, every
        // draw is 0.
        var held = Enumerable.Range(0, 10).Select(_ => Levels.HoldNext()).ToList();
        Assert.Equal(new[] { 0, 1, 2, 3 }, held.Take(4).OrderBy(i => i));
        Assert.Equal(new[] { 0, 1, 2, 3 }, held.Skip(3).Take(4).OrderBy(i => i));
        Assert.Equal(new[] { 0, 1, 2, 3 }, held.Skip(6).Take(4).OrderBy(i => i));
        Levels.levels = new List<string> { "a" };
        resetHolds.Invoke(Levels, null);
        Assert.Equal(new[] { 0, 0, 0 }, Enumerable.Range(0, 3).Select(_ => Levels.HoldNext()));
    }

    [Fact]
    public void TheMapMovesOnAtEachTresholdAndStopsAtTheLastLevel()
    {
        var config = HApi.Utils.GetConfig<MapGenConfig>();
        var shippedCoins = config.levels[1].coinsPerSegment;
        config.levels[1].coinsPerSegment = 5;
        try
        {
            // With level 1's coinsPerSegment set to 5, 3 points move the map from index 0 to 1,
            // whose score scale is 2. An update without new score stays on 1, and 1000 points
            // reach index 2, where the map stays.
            Levels.UpdateMap();
            Assert.Equal(new[] { "Row", "Gate" }, Levels.levels);
            Game.AddScore(3);
            Levels.UpdateMap();
            Assert.Equal(new[] { "Row", "Gate", "Orbit", "Fall" }, Levels.levels);
            Assert.Equal((1, 2), (Levels.CurrentMapIndex, Levels.CurrentMapScoreScale));
            Levels.UpdateMap();
            Assert.Equal(1, Levels.CurrentMapIndex);
            Game.AddScore(1000);
            for (var i = 0; i < 3; i++) Levels.UpdateMap();
            Assert.Equal(new[] { "Gate", "Orbit", "Fall", "Fuzz" }, Levels.levels);
            Assert.Equal(2, Levels.CurrentMapIndex);
        }
        finally
        {
            config.levels[1].coinsPerSegment = shippedCoins;
        }
    }

    [Fact]
    public void ADestroyedSnakeHearsNoMoreGameEvents()
    {
        Tap();
        // The skin event and KillPlayer must run without touching the destroyed snake, and the
        // game still ends.
        Object.Destroy(scene.Player);
        Engine.Frame();
        HApi.Economy.ActivateCustomizationItem(new CustomizationID("Protagonist Skins", "Neon"));
        Game.KillPlayer(Obstacle(false));
        Assert.False(Game.GameStarted);
    }

    [Fact]
    public void ChainCollectClimbsTheTiersWithinTheTimeTresholdAndStartsOverAfterIt()
    {
        var chain = scene.Player.GetComponent<ChainCollectBehaviour>();
        var points = new List<int>();
        for (var i = 0; i < 5; i++)
        {
            // Collects 0.5 s apart give 2, 3, 5 and then stay at 5. After a 2 s gap the next
            // collect starts over at 1.
            chain.OnCollect();
            points.Add(chain.PointsToCollect);
            Engine.Run(0.5f);
        }
        Engine.Run(2);
        chain.OnCollect();
        points.Add(chain.PointsToCollect);
        Assert.Equal(new[] { 2, 3, 5, 5, 5, 1 }, points);
    }

    [Fact]
    public void TheBestScoreCallbackComesOnceAGame()
    {
        Tap();
        var calls = 0;
        Game.BestScoreCallback += () => calls++;
        // The callback stays silent at score 1, fires at 2 and does not fire again at 3.
        Game.AddScore(1);
        Assert.Equal(0, calls);
        Game.AddScore(1);
        Game.AddScore(1);
        Assert.Equal(1, calls);
        Assert.True(Text(2).enabled);
        Assert.True(Text(2).GetComponent<Animation>().isPlaying);
    }

    [Fact]
    public void GetRandomValueAvoidsTheExceptionsAndOtherwiseDrawsFromTheWholeList()
    {
        var list = new[] { 1, 2, 3 };
        // With 1 and 3 excluded, only 2 can come out. Without exclusions, 60 draws from the seed-7
        // Random must reach all three values.
        Assert.All(Enumerable.Range(0, 20), _ => Assert.Equal(2, GameManager.GetRandomValue(list, new[] { 1, 3 })));
        Assert.Equal(list, Enumerable.Range(0, 60).Select(_ => GameManager.GetRandomValue(list, null)).Distinct().OrderBy(i => i));
    }

    [Fact]
    public void ObjectPoolReusesGrowsAndStopsGrowingWhenTold()
    {
        var pool = Pool("Soft Currency");
        // An untaken inactive object comes back on the next Take. Activating each taken object
        // forces four distinct ones, and with shouldExpand off and none free, Take returns null.
        var first = pool.Take();
        Assert.Same(first, pool.Take());
        var taken = Enumerable.Range(0, 4).Select(_ => { var o = pool.Take(); o.SetActive(true); return o; }).ToList();
        Assert.Equal(4, taken.Distinct().Count());
        Scene.Set(pool, "shouldExpand", false);
        Assert.Null(pool.Take());
    }

    [Fact]
    public void SegmentConfiguratorLaysOutTheDiamondsAndTakesBackTheOldOnes()
    {
        var segment = Pool("Row").Take();
        // The second call replaces the first layout: of the five placed diamonds, only two remain
        // active, at x = -7/6 and 7/6.
        SegmentConfigurator.ConfigureSoftCurrency(segment, Pool("Soft Currency"), 3);
        SegmentConfigurator.ConfigureSoftCurrency(segment, Pool("Soft Currency"), 2);
        var diamonds = segment.GetComponentsInChildren<Transform>(true).Where(t => t.CompareTag("SoftCurrency") && t.gameObject.activeSelf).ToList();
        Assert.Equal(new[] { -7f / 6, 7f / 6 }, diamonds.Select(d => d.localPosition.x).OrderBy(x => x), new FloatComparer());
    }

    /// <summary>
    /// Floats match within 1e-4. The constant hash stops near-equal values from landing in
    /// different buckets.
    /// </summary>
    class FloatComparer : IEqualityComparer<float>
    {
        public bool Equals(float a, float b) => Mathf.Abs(a - b) < 1e-4f;
        public int GetHashCode(float f) => 0;
    }
}

public class HApiTests : EngineTest
{
    [Fact]
    public void TheBestScoreIsSavedOnlyOnALossAndOnlyWhenBeaten()
    {
        // The best is 0 before any loss. A loss at 5 saves 5, and a later loss at 3 leaves it
        // unchanged.
        HApi.Gameplay.StartGame();
        HApi.Gameplay.SetCurrentScore(5);
        Assert.Equal(0, HApi.Gameplay.GetBestScore());
        HApi.Gameplay.LoseGame(null);
        HApi.Gameplay.SetCurrentScore(3);
        HApi.Gameplay.LoseGame(null);
        Assert.Equal(5, HApi.Gameplay.GetBestScore());
    }

    [Fact]
    public void ContinueComesOnlyAfterALoss()
    {
        var continues = 0;
        UnityEngine.Events.UnityAction onContinue = () => continues++;
        HApi.Gameplay.OnGameContinue += onContinue;
        HApi.Gameplay.StartGame();
        // Continuing before a loss does nothing. After one loss, only the first of two continues
        // fires.
        HApi.Gameplay.ContinueGame();
        HApi.Gameplay.LoseGame(null);
        HApi.Gameplay.ContinueGame();
        HApi.Gameplay.ContinueGame();
        HApi.Gameplay.OnGameContinue -= onContinue;
        Assert.Equal(1, continues);
    }

    [Fact]
    public void ACustomSaveRoundTrips()
    {
        // A type never saved reads as its default value.
        Assert.False(HApi.Gameplay.GetCustomSave<GameManager.PlayerData>().tutorialFinished);
        HApi.Gameplay.SetCustomSave(new GameManager.PlayerData { tutorialFinished = true });
        Assert.True(HApi.Gameplay.GetCustomSave<GameManager.PlayerData>().tutorialFinished);
    }

    [Fact]
    public void AnUnknownSkinIsIgnored()
    {
        var activated = 0;
        UnityEngine.Events.UnityAction<CustomizationID> onActivated = _ => activated++;
        HApi.Economy.OnCustomizationItemActivated += onActivated;
        // Gold is not listed under Protagonist Skins, so no event fires and the active item stays
        // at the config's first entry, Classic.
        HApi.Economy.ActivateCustomizationItem(new CustomizationID("Protagonist Skins", "Gold"));
        HApi.Economy.OnCustomizationItemActivated -= onActivated;
        Assert.Equal(0, activated);
        Assert.Equal("Classic", HApi.Economy.GetActiveCustomizationItemID("Protagonist Skins"));
    }

    [Fact]
    public void ADevActionRunsByItsKeyUntilRemoved()
    {
        var runs = 0;
        HApi.Development.AddCustomDevAction("Count", () => runs++, "Test");
        Assert.True(HApi.Development.RunCustomDevAction("Count"));
        // After removal the key is unknown, so RunCustomDevAction returns false and runs stays at
        // 1.
        HApi.Development.RemoveCustomDevAction("Count");
        Assert.False(HApi.Development.RunCustomDevAction("Count"));
        Assert.Equal(1, runs);
    }
}
