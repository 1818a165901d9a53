using System;
using System.IO;
using System.Linq;
using ColorSnake;
using ColorSnake.Example;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// A test on the example's scene, as the host joins it, with the game's log captured.
public abstract class GameTest : EngineTest
{
    protected readonly Scene scene;
    protected readonly StringWriter log = new StringWriter();
    /// <summary>
    /// Kept so Dispose can put the console back after the test.
    /// </summary>
    readonly TextWriter console = Console.Out;

    protected GameTest()
    {
        // Redirected before the scene is built, so output written during the build is captured
        // too.
        Console.SetOut(log);
        scene = Scene.Build();
        Engine.Frame();
    }

    public override void Dispose()
    {
        // Restored before the base teardown, so later output reaches the real console.
        Console.SetOut(console);
        base.Dispose();
    }

    protected static GameManager Game => GameManager.Instance;
    protected Transform Snake => scene.Player.transform;
    protected LevelManager Levels => scene.Map.GetComponent<LevelManager>();
    protected GameObject Child(string name) => Snake.Find(name).gameObject;
    protected Text Text(int index) => scene.Canvas.transform.GetChild(index).GetComponent<Text>();
    protected ObjectPool Pool(string name) => scene.Pools.GetComponent<PoolManager>().GetPool(name);

    /// <summary>
    /// Holds or releases the mouse at (x, 640), then steps one frame so the input is read.
    /// </summary>
    protected static void Press(bool held, float x = 360)
    {
        Engine.SetMouse(new Vector2(x, 640), held);
        Engine.Frame();
    }

    protected void Tap() => Program.Play(scene, "tap");

    protected void Drag(float dx) => Program.Play(scene, "drag " + dx);

    // The lowest active object with the tag that matches.
    protected static GameObject Find(string tag, Func<SpriteRenderer, bool> match = null) =>
        Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.CompareTag(tag) && (match == null || match(r)))
            .OrderBy(r => r.transform.position.y).First().gameObject;

    /// <summary>
    /// With ownColour true, only obstacles of the snake's current colour match. A segment prefix
    /// narrows the match by the parent's name.
    /// </summary>
    protected static GameObject Obstacle(bool ownColour, string segment = "") =>
        Find("Obstacle", r => r.color == (Color) Game.CurrentColor == ownColour && r.transform.parent.name.StartsWith(segment));

    // A segment from its pool, active, out of the snake's way.
    protected GameObject Segment(string name)
    {
        var segment = Pool(name).Take();
        // Placed at x = 20, away from the snake's path.
        segment.transform.position = new Vector3(20, 0, 0);
        segment.SetActive(true);
        return segment;
    }

    // Moves the target's segment so the target's collider lies just ahead of the snake, then flies into it.
    protected void Reach(GameObject target, float seconds = 0.3f)
    {
        // The whole segment moves with its root. With the snake at (0, 5) and the collider's
        // centre at (3, 10), the root shifts by (-3, -4.2), which puts that centre at (0, 5.8).
        target.transform.root.position += Snake.position + Vector3.up * 0.8f - target.GetComponent<Collider2D>().bounds.center;
        Engine.Run(seconds);
    }
}
