// Unity's part, done by hand: builds Color Snake's scene the way its scene file and prefabs would, with blank placeholder sprites.
// Every object is built inactive, its serialized fields are set, then the roots are activated so Awake runs after them, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CalsaLio.Config;
using CalsaLio.Utils.Extensions;
using H.Games.Template.Tutorial;
using IXI.ReferenceVariables;
using IXI.ScriptableVariables;
using UnityEngine;
using UnityEngine.UI;

namespace ColorSnake.Example
{
    /// <summary>
    /// Build fills a new Scene and keeps the objects the host reads afterwards, such as Player for
    /// Show and Tutorial for the game state.
    /// </summary>
    public class Scene
    {
        /// <summary>
        /// Names of the segment prefabs; the index of a name here also rotates its obstacle colours
        /// in Segment.
        /// </summary>
        public static readonly string[] Segments = { "Row", "Gate", "Orbit", "Fall", "Fuzz" };
        /// <summary>
        /// The x positions of the four obstacle columns, 1.8 apart and centred on 0.
        /// </summary>
        static readonly float[] columns = { -2.7f, -0.9f, 0.9f, 2.7f };

        public GameObject Camera, Game, Pools, Map, Player, Canvas, Background, Quad, Letter, Tutorial;
        /// <summary>
        /// A single IntVariable handed to both MapControl and Player through separate
        /// IntReferences, so both work on the same value.
        /// </summary>
        public IntVariable PointsScale;
        /// <summary>
        /// Only Root adds to this list; every other object hangs under a root or is a prefab that
        /// stays inactive.
        /// </summary>
        readonly List<GameObject> roots = new List<GameObject>();

        /// <summary>
        /// Roots are switched on in the order they were made, Main Camera first and Letter Hit
        /// last, so Awake runs in that order, with each object's children after it.
        /// </summary>
        public static Scene Build()
        {
            var s = new Scene();
            s.BuildScene();
            foreach (var root in s.roots) root.SetActive(true);
            return s;
        }

        void BuildScene()
        {
            Camera = Root("Main Camera", new Vector3(0, 2, -10), typeof(Camera), typeof(MapInvertBehaviour));
            // Tagged MainCamera so that Camera.main finds it.
            Camera.tag = "MainCamera";
            // A half height of 6.4 units on a 1280-pixel-high screen gives 100 pixels per unit,
            // the same scale Sprite uses for its textures.
            Camera.GetComponent<Camera>().orthographicSize = 6.4f;
            // Local (0, 9, 10) under the camera at (0, 2, -10) puts the segment start at world (0,
            // 11, 0).
            var segmentStart = Child("Segment Start", Camera, new Vector3(0, 9, 10));
            Quad = Child("Background Quad", Camera, new Vector3(0, 0, 20), typeof(OffsetScrollBehaviour));
            Set(Quad.GetComponent<OffsetScrollBehaviour>(), "scrollSpeed", 0.05f);

            Tutorial = Root("Tutorial", Vector3.zero, typeof(TutorialBehaviour));
            Game = Root("Game", Vector3.zero, typeof(GameManager), typeof(InputManager), typeof(AudioManager));
            Game.GetComponent<GameManager>().tutorial = Tutorial;
            var clips = new[] { "score", "color switch", "fire boost", "game over", "diamond" };
            // Five one-channel clips of 4410 samples at 44100 Hz, a tenth of a second each.
            Set(Game.GetComponent<AudioManager>(), "sounds", clips.Select(n => AudioClip.Create(n, 4410, 1, 44100, false)).ToList());

            Pools = Root("Pools", Vector3.zero, typeof(PoolManager));
            var prefabs = new Dictionary<string, GameObject>();
            // The dictionary keys become the pool names below, and each pool holds 3 copies of its
            // prefab.
            foreach (var name in Segments) prefabs[name] = Segment(name);
            prefabs["Color Switch"] = ColorSwitch();
            prefabs["Fire Boost"] = FireBoost();
            prefabs["Soft Currency"] = Pickup("Soft Currency", "SoftCurrency", typeof(DeactivateOnColision));
            Set(prefabs["Soft Currency"].GetComponent<DeactivateOnColision>(), "delay", 0.1f);
            Set(Pools.GetComponent<PoolManager>(), "poolList", prefabs.Select(p => Pool(p.Key, Pools, p.Value, 3)).ToList());

            PointsScale = ScriptableObject.CreateInstance<IntVariable>();
            Map = Root("Map", Vector3.zero, typeof(MapControl));
            Set(Map.GetComponent<MapControl>(), "scoreScale", new IntReference { Variable = PointsScale }, "startSegmentPos", segmentStart.transform);

            Canvas = Root("Canvas", new Vector3(0, 4, 0));
            // Three Text children in this order: index 0 is the point indicator, 1 the tutorial
            // hint and 2 the highscore banner, matching the Player fields set below.
            var texts = new[] { "Point Indicator", "Tutorial Extended", "Highscore" }.Select(n => Child(n, Canvas, Vector3.zero, typeof(Text), typeof(IgnoreVerticalFlip)).GetComponent<Text>()).ToArray();
            texts[1].text = "Hit the obstacles of your colour!";
            texts[2].text = "New best!";
            texts[2].gameObject.AddComponent<Animation>();

            // The Rigidbody2D makes the Player a side that Engine.Triggers checks from, because it
            // skips colliders without a body.
            Player = Root("Player", Vector3.zero, typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(Player));
            Player.tag = "Player";
            Player.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
            // For each item of the first customization category this makes two inactive children,
            // a plain one and a Fire one, named Representation plus the item; Show finds the fire
            // child by that name.
            foreach (var skin in CalsaLio.API.HApi.Utils.GetConfig<CustomizationConfig>().categories[0].items)
                foreach (var suffix in new[] { "", " Fire" })
                    Child("Representation " + skin + suffix, Player, Vector3.zero, typeof(SpriteRenderer), typeof(Ara.AraTrail), typeof(TrailRenderer), typeof(ParticleSystem)).SetActive(false);
            // Each splash pools 2 copies of an inactive particle prefab under Player; see Splash.
            foreach (var name in new[] { "Color Splash", "Rainbow Splash" }) Splash(name, typeof(ColorSplashBehaviour));
            Splash("Death Flame", typeof(DeathParticlesBehaviour));
            Set(Player.GetComponent<Player>(), "pointsScale", new IntReference { Variable = PointsScale }, "lerpProbeScaleX", 0.2f,
                "speed", new Vector3(2, 3, 0), "pointIndicator", texts[0], "tutorialEx", texts[1], "highscore", texts[2],
                "whiteParticlesGradient", new ParticleSystem.MinMaxGradient(Color.white));

            // The ObjectPool filled below comes with BackgroundWrapBehaviour, the only component
            // added besides the Transform.
            Background = Root("Background", Vector3.zero, typeof(BackgroundWrapBehaviour));
            var tile = Prefab("Background Tile", typeof(SpriteRenderer));
            // A tile 5.12 units square is a 512 by 512 texture, and the pool keeps 21 of them.
            Sprite(tile, 5.12f, 5.12f, Color.gray);
            Set(Background.GetComponent<ObjectPool>(), "objectToPool", tile, "amountToPool", 21);

            // A trigger 4 units wide and 0.6 high at (0, 4, 0), showing the letter C.
            Letter = Root("Letter Hit", new Vector3(0, 4, 0), typeof(BoxCollider2D), typeof(LetterQuestHit));
            Trigger(Letter, 4, 0.6f);
            var background = Child("Background", Letter, Vector3.zero, typeof(SpriteRenderer));
            Set(Letter.GetComponent<LetterQuestHit>(), "text", Child("Letter", Letter, Vector3.zero, typeof(TMPro.TextMeshPro)).GetComponent<TMPro.TextMeshPro>(),
                "background", background.GetComponent<SpriteRenderer>(), "bgGlow", Particles("Glow", Letter), "collectEffect", Particles("Collect", Letter));
            Letter.GetComponent<LetterQuestHit>().Letter = 'C';
        }

        GameObject Root(string name, Vector3 position, params Type[] components)
        {
            // Prefab leaves the object inactive; Build activates it along with the other roots.
            var go = Prefab(name, components);
            go.transform.position = position;
            roots.Add(go);
            return go;
        }

        /// <summary>
        /// SetActive(false) comes before AddComponent so that no Awake runs while serialized fields
        /// are still unset.
        /// </summary>
        static GameObject Prefab(string name, params Type[] components)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            foreach (var type in components) go.AddComponent(type);
            return go;
        }

        /// <summary>
        /// A new GameObject starts active, so it is parented first, keeping its local values, which
        /// puts it under the inactive parent before any component is added and keeps Awake from
        /// running yet.
        /// </summary>
        static GameObject Child(string name, GameObject parent, Vector3 localPosition, params Type[] components)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = localPosition;
            foreach (var type in components) go.AddComponent(type);
            return go;
        }

        /// <summary>
        /// Takes name and value pairs and sets each field through reflection, private fields
        /// included, searching from the component's own type up through its base types. A name that
        /// no type in the chain declares runs t to null and throws, and so does a value of the
        /// wrong type.
        /// </summary>
        public static void Set(Component component, params object[] fieldsAndValues)
        {
            for (var i = 0; i < fieldsAndValues.Length; i += 2)
            {
                FieldInfo field = null;
                for (var t = component.GetType(); field == null; t = t.BaseType)
                    field = t.GetField((string) fieldsAndValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                field.SetValue(component, fieldsAndValues[i + 1]);
            }
        }

        /// <summary>
        /// Reuses a SpriteRenderer if there is one. The texture is 100 pixels per unit, so 1.6 by
        /// 0.5 units gives 160 by 50 pixels, with the pivot in the middle.
        /// </summary>
        static SpriteRenderer Sprite(GameObject go, float width, float height, Color color)
        {
            var sr = go.GetComponent<SpriteRenderer>() ?? go.AddComponent<SpriteRenderer>();
            sr.sprite = UnityEngine.Sprite.Create(new Texture2D((int) (width * 100), (int) (height * 100)), new Rect(0, 0, width * 100, height * 100), new Vector2(0.5f, 0.5f));
            sr.color = color;
            return sr;
        }

        /// <summary>
        /// Reuses the box if there is one, so a second call resizes it, as ColorSwitch and
        /// FireBoost do after Pickup.
        /// </summary>
        static BoxCollider2D Trigger(GameObject go, float width, float height)
        {
            var box = go.GetComponent<BoxCollider2D>() ?? go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(width, height);
            return box;
        }

        static ParticleSystem Particles(string name, GameObject parent) => Child(name, parent, Vector3.zero, typeof(ParticleSystem)).GetComponent<ParticleSystem>();

        static GameObject Pool(string name, GameObject parent, GameObject prefab, int amount)
        {
            var pool = Child(name, parent, Vector3.zero, typeof(ObjectPool));
            Set(pool.GetComponent<ObjectPool>(), "objectToPool", prefab, "amountToPool", amount);
            return pool;
        }

        /// <summary>
        /// The particle prefab, with its Sparks child, stays inactive; the ObjectPool set here
        /// comes with the behaviour, the only component given to the child under Player.
        /// </summary>
        void Splash(string name, Type behaviour)
        {
            var particles = Prefab(name + " Particles", typeof(ParticleSystem));
            Particles("Sparks", particles);
            Set(Child(name, Player, Vector3.zero, behaviour).GetComponent<ObjectPool>(), "objectToPool", particles, "amountToPool", 2);
        }

        /// <summary>
        /// A clear sprite 7 units wide; SegmentConfigurator reads its width to space the diamonds.
        /// </summary>
        static void ShapeMask(GameObject prefab, float height) => Sprite(Child("ShapeMask", prefab, Vector3.zero), 7, height, Color.clear);

        // A segment: a ShapeMask, a row of obstacles in the four colours and, at its top, the trigger that tells the pass.
        static GameObject Segment(string name)
        {
            var segment = Prefab(name, typeof(BoxCollider2D), typeof(SegmentPassTrigger), typeof(DeactivateOnColision));
            // A trigger 20 units wide and 0.3 high, 1.5 above the segment's origin, spans the
            // whole row.
            Trigger(segment, 20, 0.3f).offset = new Vector2(0, 1.5f);
            Set(segment.GetComponent<DeactivateOnColision>(), "delay", 1f);
            ShapeMask(segment, 3);
            // Each segment rotates the four colours by its index in Segments: Gate puts colors[1]
            // in column 0, and Fuzz, at index 4, wraps back to the same order as Row.
            var shift = Array.IndexOf(Segments, name);
            var obstacles = columns.Select((x, i) =>
            {
                // Obstacles sit 0.75 above the origin, below the pass trigger at 1.5.
                var obstacle = Child("Obstacle " + i, segment, new Vector3(x, 0.75f, 0));
                obstacle.tag = "Obstacle";
                Sprite(obstacle, 1.6f, 0.5f, GameManager.colors[(i + shift) % 4]);
                Trigger(obstacle, 1.6f, 0.5f);
                return obstacle;
            }).ToList();
            switch (name)
            {
                case "Row":
                    obstacles.ForEach(o => o.AddComponent<FadeOutOnCollision>());
                    obstacles.ForEach(o => o.AddComponent<DeactivateOnColision>());
                    break;
                case "Gate":
                    // The Gate pivots sit at x ±3.5, just outside the outer obstacles at ±2.7.
                    var left = Child("Left", segment, new Vector3(-3.5f, 0.75f, 0)).transform;
                    var right = Child("Right", segment, new Vector3(3.5f, 0.75f, 0)).transform;
                    obstacles.ForEach(o => Set(o.AddComponent<RotateGate>(), "DeltaAngle", 10f, "Left", left, "Right", right, "ParentTransform", segment.transform, "RotationSpeed", 1f));
                    break;
                case "Orbit":
                    // Orbit: all four obstacles are satellites of a centre at the middle of the
                    // row.
                    var center = Child("Center", segment, new Vector3(0, 0.75f, 0), typeof(Orbital));
                    Set(center.GetComponent<Orbital>(), "centerObject", center.transform, "satelites", obstacles.Select(o => o.transform).ToArray(), "speed", 20f);
                    break;
                case "Fall":
                    // Fall: a trigger 8 wide, one unit below the origin, gets the obstacles as its
                    // fallDownObjects.
                    var fallTrigger = Child("Fall Trigger", segment, new Vector3(0, -1, 0), typeof(FallDownTriggerBehaviour));
                    Trigger(fallTrigger, 8, 0.3f);
                    Set(fallTrigger.GetComponent<FallDownTriggerBehaviour>(), "fallDownObjects", obstacles);
                    obstacles.ForEach(o => Set(o.AddComponent<FallDownBehaviour>(), "fallSpeed", 4f, "magnitude", new Vector3(0, 0, 15)));
                    break;
                case "Fuzz":
                    obstacles.ForEach(o => o.AddComponent<Fuzz>());
                    foreach (var o in obstacles)
                    {
                        // Each glow copies its obstacle's local position and becomes the follower
                        // of that obstacle's FollowActiveState.
                        var glow = Child(o.name + " Glow", segment, o.transform.localPosition, typeof(Animator));
                        Sprite(glow, 1.8f, 0.7f, Color.white);
                        Set(o.AddComponent<FollowActiveState>(), "followers", new List<GameObject> { glow });
                    }
                    break;
            }
            return segment;
        }

        static GameObject Pickup(string name, string tag, params Type[] components)
        {
            var pickup = Prefab(name, components);
            pickup.tag = tag;
            // The sprite is 0.4 units square and the trigger 0.6 square.
            Sprite(pickup, 0.4f, 0.4f, Color.white);
            Trigger(pickup, 0.6f, 0.6f);
            return pickup;
        }

        static GameObject ColorSwitch()
        {
            var colorSwitch = Pickup("Color Switch", "ColorSwitch", typeof(ColorSwitchBlink), typeof(ParticleSystem));
            // Widens the trigger that Pickup made to 8 by 0.6.
            Trigger(colorSwitch, 8, 0.6f);
            ShapeMask(colorSwitch, 1);
            Sprite(Child("Ring", colorSwitch, Vector3.zero), 0.8f, 0.8f, Color.white);
            return colorSwitch;
        }

        static GameObject FireBoost()
        {
            var fireBoost = Pickup("Fire Boost", "FireBoost", typeof(FireBoost), typeof(ParticleSystem));
            Trigger(fireBoost, 8, 0.6f);
            ShapeMask(fireBoost, 1);
            var explosion = Child("Explosion", fireBoost, Vector3.zero, typeof(FireBoostStart));
            // The explosion child points back at the pickup root.
            Set(explosion.GetComponent<FireBoostStart>(), "fireBoostRootObject", fireBoost);
            Child("Flame", explosion, Vector3.zero, typeof(Animator));
            Particles("Shine", fireBoost);
            // Glow Static starts fully transparent.
            Sprite(Child("Glow Static", fireBoost, Vector3.zero), 1, 1, Color.white.FromAlpha(0));
            return fireBoost;
        }
    }
}
