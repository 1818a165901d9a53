/*
 * Drives the example game through the scene that GameTest builds, one fresh instance per fact.
 * Each test taps to start or lets frames run, then uses Reach to steer the snake into a chosen
 * object. It then checks game state, UI texts, saves read back through HApi, and lines the game
 * writes to the captured console log. Static config changed by a test is put back so it cannot
 * leak into later tests.
 */
using System.Linq;
using CalsaLio.API;
using CalsaLio.LetterCollection.Implementation.Game;
using ColorSnake;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class GameplayTests : GameTest
{
    /// <summary>
    /// Dev action name; running it toggles immortality, so a second run turns it off again.
    /// </summary>
    const string CHEAT = "Toggle IMMORTAL Snek";

    /// <summary>
    /// Map segments are root objects with a ShapeMask child, sorted bottom to top so [0] is the
    /// lowest and Last() the highest.
    /// </summary>
    static GameObject[] SpawnedSegments() => Object.FindObjectsOfType<Transform>()
        .Where(t => t.parent == null && t.Find("ShapeMask") != null).OrderBy(t => t.position.y).Select(t => t.gameObject).ToArray();

    [Fact]
    public void FirstTapStartsTheGameAndBuildsTheMapFromLevelZero()
    {
        // The map is only built by the first tap, so nothing is spawned before it.
        Assert.Empty(SpawnedSegments());
        Tap();
        Assert.True(Game.GameStarted);
        Assert.False(scene.Tutorial.activeSelf);
        Assert.Contains("[HApi] Game started.", log.ToString());
        var segments = Object.FindObjectsOfType<SegmentPassTrigger>().Select(s => s.name).ToList();
        // Level zero fills the map with ten segments, each a clone of either Row or Gate.
        Assert.Equal(10, segments.Count);
        Assert.All(segments, s => Assert.Contains(s, new[] { "Row(Clone)", "Gate(Clone)" }));
        Assert.Equal(0, Levels.CurrentMapIndex);
    }

    [Fact]
    public void SteeringMovesTheSnakeAndStopsAtTheScreensEdge()
    {
        Tap();
        var x = Snake.position.x;
        Drag(300);
        Assert.True(Snake.position.x > x + 0.5f);
        for (var i = 0; i < 6; i++) Drag(600);
        // World x of the viewport's right edge; six drags of 600 overshoot it, so the clamp must
        // hold the snake within 0.2 of it, and one more drag must not move it past.
        var edge = scene.Camera.GetComponent<Camera>().ViewportToWorldPoint(Vector3.one).x;
        Assert.InRange(Snake.position.x, edge - 0.2f, edge);
        Drag(600);
        Assert.InRange(Snake.position.x, edge - 0.2f, edge);
    }

    [Fact]
    public void AHitOfTheSnakesColourScores()
    {
        Tap();
        // Obstacle(true) is the lowest obstacle in the snake's current colour.
        Reach(Obstacle(true));
        Assert.Equal(1, Game.Score);
        Assert.True(Text(0).enabled);
        Assert.Equal("+1", Text(0).text);
        Assert.False(Text(1).enabled);
        Assert.True(HApi.Gameplay.GetCustomSave<GameManager.PlayerData>().tutorialFinished);
        Assert.True(Game.GameStarted);
    }

    [Fact]
    public void AHitOfAnotherColourEndsTheGame()
    {
        Tap();
        // Scoring once before dying is what makes the best score 1 below.
        Reach(Obstacle(true));
        var killer = Obstacle(false);
        Reach(killer);
        Assert.False(Game.GameStarted);
        Assert.Contains("player_death_custom: st1=player, st2=, st3=death, segment_name=" + killer.transform.parent.name, log.ToString());
        Assert.Equal(1, HApi.Gameplay.GetBestScore());
        // After death the background quad's texture offset must stop scrolling, and a press must
        // not register as a touch.
        var material = scene.Quad.GetComponent<MeshRenderer>().sharedMaterial;
        var offset = material.GetTextureOffset("_MainTex");
        Engine.Run(0.5f);
        Assert.Equal(offset.y, material.GetTextureOffset("_MainTex").y);
        Press(true);
        Assert.False(InputManager.instance.IsTouchDown);
    }

    [Fact]
    public void AColourSwitchRecoloursTheSnake()
    {
        Tap();
        var colorSwitch = Find("ColorSwitch");
        var colour = colorSwitch.GetComponent<LineRenderer>().startColor;
        // The switch's line colour is compared with the snake's opaque colour, so alpha is forced
        // to 1 first.
        colour.a = 1;
        Reach(colorSwitch);
        Assert.True(colour == Game.CurrentColor);
        Assert.True(colour == Child("Representation Classic").GetComponent<SpriteRenderer>().color);
    }

    [Fact]
    public void AFireBoostMakesTheSnakePassAnyColour()
    {
        var config = HApi.Utils.GetConfig<MapGenConfig>();
        // Raised to 1 so a fire boost is there for Find; the finally block sets it back to 0.3
        // even if an assertion fails.
        config.fireBoostBaseProbability = 1;
        try
        {
            Tap();
            Reach(Find("FireBoost"));
            Assert.True(Child("Representation Classic Fire").activeSelf);
            Reach(Obstacle(false));
            Assert.True(Game.GameStarted);
            Assert.Equal(1, Game.Score);
        }
        finally
        {
            config.fireBoostBaseProbability = 0.3f;
        }
    }

    [Fact]
    public void ADiamondAddsToTheSavedBalance()
    {
        Tap();
        var diamond = Find("SoftCurrency");
        Reach(diamond);
        Assert.Equal(1, HApi.Economy.GetSoftCurrency());
        Assert.False(diamond.activeSelf);
    }

    [Fact]
    public void PassingASegmentSpawnsTheNextAndTheLevelChangesAtItsTreshold()
    {
        Tap();
        // Immortality lets the snake fly on unattended while frames run.
        HApi.Development.RunCustomDevAction(CHEAT);
        var first = SpawnedSegments()[0];
        var top = SpawnedSegments().Last().transform.position.y;
        // Up to 300 frames for the lowest segment to be deactivated once passed; a new one must
        // then appear above the old top.
        for (var i = 0; i < 300 && first.activeSelf; i++) Engine.Frame();
        Assert.False(first.activeSelf);
        Assert.True(SpawnedSegments().Last().transform.position.y > top);
        // Levels stay Row and Gate up to a score of 3, then grow by Orbit and Fall once the
        // threshold is crossed.
        for (var i = 0; i < 3000 && Game.Score < 3; i++) Engine.Frame();
        Assert.Equal(new[] { "Row", "Gate" }, Levels.levels);
        for (var i = 0; i < 3000 && Levels.levels.Count == 2; i++) Engine.Frame();
        Assert.Equal(new[] { "Row", "Gate", "Orbit", "Fall" }, Levels.levels);
    }

    [Fact]
    public void ContinueClearsTwoSegmentsAndPutsTheSnakeInFireMode()
    {
        Tap();
        // The two lowest segments before death; after continuing, each must be inactive or
        // re-placed at least 20 units above the snake.
        var cleared = SpawnedSegments().Take(2).ToList();
        Reach(Obstacle(false));
        HApi.Gameplay.ContinueGame();
        Engine.Frame();
        Assert.True(Game.GameStarted);
        Assert.All(cleared, s => Assert.False(s.activeSelf && s.transform.position.y < Snake.position.y + 20));
        Assert.True(Child("Representation Classic Fire").activeSelf);
        // Continue leaves the snake in fire mode, so a wrong-colour hit no longer ends the game.
        Reach(Obstacle(false));
        Assert.True(Game.GameStarted);
    }

    [Fact]
    public void PauseStopsTimeInputAndTheSnakeAndResumeRestoresThem()
    {
        Tap();
        Engine.Broadcast("OnApplicationPause", true);
        var y = Snake.position.y;
        Engine.Run(0.5f);
        Press(true);
        Assert.Equal(0, Time.timeScale);
        Assert.False(InputManager.instance.IsTouchDown);
        // Paused, the snake's height must hold to three decimal places.
        Assert.Equal(y, Snake.position.y, 3);
        // Released before resuming so the next press is a new touch down.
        Press(false);
        Engine.Broadcast("OnApplicationPause", false);
        Press(true);
        Assert.Equal(1, Time.timeScale);
        Assert.True(InputManager.instance.IsTouchDown);
        Assert.True(Snake.position.y > y);
    }

    [Fact]
    public void ASkinChangeSwapsTheRepresentation()
    {
        // No tap needed; the skin swap shows after one frame.
        HApi.Economy.ActivateCustomizationItem(new CustomizationID("Protagonist Skins", "Neon"));
        Engine.Frame();
        Assert.True(Child("Representation Neon").activeSelf);
        Assert.False(Child("Representation Classic").activeSelf);
        Assert.Equal("Neon", Game.GetCurrentRepresentation());
    }

    [Fact]
    public void TheImmortalityCheatLetsTheSnakeThroughAnyColour()
    {
        Tap();
        Assert.True(HApi.Development.RunCustomDevAction(CHEAT));
        Reach(Obstacle(false));
        Assert.True(Game.GameStarted);
        Assert.Equal(1, Game.Score);
        HApi.Development.RunCustomDevAction(CHEAT);
        Assert.False(Game.ImmortalActive);
    }

    [Fact]
    public void EachEventPlaysItsSound()
    {
        Tap();
        // Cleared so only sounds from the events below are counted; the fire boost sound comes
        // from continuing.
        log.GetStringBuilder().Clear();
        Reach(Obstacle(true));
        Reach(Find("ColorSwitch"));
        Reach(Find("SoftCurrency"));
        Reach(Obstacle(false));
        HApi.Gameplay.ContinueGame();
        Engine.Frame();
        foreach (var clip in new[] { "score", "diamond", "color switch", "game over", "fire boost" })
            Assert.Contains("[Audio] " + clip, log.ToString());
    }

    [Fact]
    public void ALetterPickupIsRecorded()
    {
        Engine.Run(2);
        Assert.Equal("C", LetterGameBaseAsset.CollectedLetters);
        Engine.Run(1.5f);
        // A destroyed Unity object compares equal to null with ==, which is why this is not
        // Assert.Null.
        Assert.True(scene.Letter == null);
    }

    [Fact]
    public void BackgroundTilesWrapAsTheCameraRises()
    {
        float[] Tiles() => scene.Background.GetComponentsInChildren<SpriteRenderer>().Select(r => r.transform.position.y).ToArray();
        var before = Tiles();
        Assert.Equal(15, before.Length);
        Engine.Run(5);
        var after = Tiles();
        Assert.True(after.Max() > before.Max());
        // Both the highest and lowest tiles rising shows that bottom tiles are moved up, not left
        // behind.
        Assert.True(after.Min() > before.Min());
    }
}
