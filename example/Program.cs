// The host of the example: Unity's part. It seeds Random, builds the scene, runs the engine stand-in's frame loop
// at a fixed step and turns one host event a line from standard input into input, application events and shop or menu calls.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using CalsaLio.API;
using CalsaLio.LetterCollection.Implementation.Game;
using UnityEngine;

namespace ColorSnake.Example
{
    public static class Program
    {
        /// <summary>
        /// Name returns the entry at the index where a colour sits in GameManager.colors, so this
        /// order has to follow that list: a colour at index 2 there prints as blue.
        /// </summary>
        static readonly string[] colourNames = { "red", "green", "blue", "yellow" };
        /// <summary>
        /// Tags of the sprites that Show lists on its ahead line; sprites with any other tag are
        /// left out.
        /// </summary>
        static readonly string[] shownTags = { "Obstacle", "ColorSwitch", "FireBoost", "SoftCurrency" };
        /// <summary>
        /// Taken once, when Program is first used, from the screen size at that moment: 720 by 1280
        /// gives (360, 640), and a later resolution change does not move it.
        /// </summary>
        static readonly Vector2 center = new Vector2(Screen.width / 2f, Screen.height / 2f);
        const string HELP = "commands: tap | drag DX | wait SECONDS | pause | resume | continue | skin NAME | dev KEY | show";

        public static void Main(string[] args)
        {
            // When the variable is unset it gets a new temporary directory with a colorsnake-
            // prefix, so each such run has a directory of its own.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")))
                Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory("colorsnake-").FullName);
            // Seeds from the first argument, or 7 when there is none; a first argument that is not
            // an integer makes int.Parse throw before the scene exists.
            UnityEngine.Random.InitState(args.Length > 0 ? int.Parse(args[0]) : 7);
            var scene = Scene.Build();
            // Half a second at the default 1/60 step is 30 frames, so Awake, Start and the first
            // Updates have run before the first command is read.
            Engine.Run(0.5f);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                // Blank lines and lines starting with # are skipped without being echoed.
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                Play(scene, line);
            }
        }

        public static void Play(Scene scene, string line)
        {
            // Splits into at most two parts: the command word, and the rest of the line as one
            // argument, which is empty when there is none.
            var words = line.Split(' ', 2);
            var argument = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "tap":
                    Press(center, center);
                    break;
                // DX is parsed with the invariant culture, so the decimal point is a dot; the drag
                // runs along x centred on the screen, so drag 100 goes from x 310 to 410. An empty
                // or non-numeric DX makes float.Parse throw.
                case "drag":
                    var half = new Vector2(float.Parse(argument, CultureInfo.InvariantCulture) / 2, 0);
                    Press(center - half, center + half);
                    break;
                case "wait":
                    // Runs RoundToInt(seconds × 60) frames: wait 1 is 60 frames, while wait 0.005
                    // rounds to none.
                    Engine.Run(float.Parse(argument, CultureInfo.InvariantCulture));
                    break;
                case "pause":
                case "resume":
                    // pause sends true and resume sends false; the following frame lets scripts
                    // act on the new state.
                    Engine.Broadcast("OnApplicationPause", words[0] == "pause");
                    Engine.Frame();
                    break;
                case "continue":
                    HApi.Gameplay.ContinueGame();
                    Engine.Frame();
                    break;
                case "skin":
                    HApi.Economy.ActivateCustomizationItem(new CustomizationID("Protagonist Skins", argument));
                    Engine.Frame();
                    break;
                case "dev":
                    Console.WriteLine(HApi.Development.RunCustomDevAction(argument) ? "dev action ran: " + argument : "no dev action: " + argument);
                    Engine.Frame();
                    break;
                case "show":
                    Show(scene);
                    break;
                default:
                    Console.WriteLine(HELP);
                    break;
            }
        }

        // Move to from, press, move to to over ten frames, release: a tap when both are the same.
        static void Press(Vector2 from, Vector2 to)
        {
            // One frame with the button up at from comes first, so the next frame reads as a press
            // that begins there.
            Engine.SetMouse(from, false);
            Engine.Frame();
            // Eleven held frames: i = 0 is at from and i = 10 is at to, so drag 100 moves 10
            // pixels a frame, while a tap stays still for all of them.
            for (var i = 0; i <= 10; i++)
            {
                Engine.SetMouse(from + (to - from) * (i / 10f), true);
                Engine.Frame();
            }
            Engine.SetMouse(to, false);
            Engine.Frame();
        }

        static string Name(Color color)
        {
            // Alpha is set to 1 before the exact match, so a colour that has only faded still
            // finds its name; colours not in the list print as white.
            color.a = 1;
            var index = GameManager.colors.FindIndex(c => (Color) c == color);
            return index < 0 ? "white" : colourNames[index];
        }

        /// <summary>
        /// Prints the game state, then the snake, then the tracked sprites from half a unit below
        /// the snake to 8 units above it, ordered bottom to top and then left to right.
        /// </summary>
        static void Show(Scene scene)
        {
            var gm = GameManager.Instance;
            var snake = scene.Player.transform.position;
            var skin = gm.GetCurrentRepresentation();
            // Looks up the fire child by the name Scene gives it for the current skin; if there is
            // no such child, Find returns null.
            var fire = scene.Player.transform.Find("Representation " + skin + " Fire").gameObject.activeSelf;
            // The game reads on while it is started, not started while the tutorial object is
            // shown, and over otherwise; paused means timeScale is 0.
            Console.WriteLine($"score {gm.Score} | best {HApi.Gameplay.GetBestScore()} | diamonds {HApi.Economy.GetSoftCurrency()} | letters {LetterGameBaseAsset.CollectedLetters} | game {(gm.GameStarted ? "on" : scene.Tutorial.activeSelf ? "not started" : "over")} | immortal {(gm.ImmortalActive ? "on" : "off")} | paused {(Time.timeScale == 0 ? "yes" : "no")}");
            Console.WriteLine($"snake x {F(snake.x)} y {F(snake.y)} colour {Name(gm.CurrentColor)} skin {skin} fire {(fire ? "on" : "off")}");
            // Obstacles are named by their sprite colour and colour switches by their
            // LineRenderer's start colour; the other tags are listed without a colour.
            var ahead = UnityEngine.Object.FindObjectsOfType<SpriteRenderer>()
                .Where(r => shownTags.Contains(r.tag) && r.transform.position.y > snake.y - 0.5f && r.transform.position.y < snake.y + 8)
                .OrderBy(r => r.transform.position.y).ThenBy(r => r.transform.position.x)
                .Select(r => $"{r.tag} {(r.CompareTag("Obstacle") || r.CompareTag("ColorSwitch") ? Name(r.CompareTag("ColorSwitch") ? r.GetComponent<LineRenderer>().startColor : r.color) + " " : "")}x {F(r.transform.position.x)} y {F(r.transform.position.y)}");
            Console.WriteLine("ahead: " + string.Join("; ", ahead));
        }

        static string F(float value) => value.ToString("0.00", CultureInfo.InvariantCulture);
    }
}
