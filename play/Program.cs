/*
 * Runs one level of the scene under scripted input. Main checks for a single level argument,
 * builds that level through Start, and then passes each line of standard input to Run until input
 * ends. Run splits the line into words and maps the first word to pointer, joystick, key, wait or
 * show actions. Most input commands end with Engine.Tick, so their effects are in place before the
 * next line is read. Find turns a slash path into a Transform, and Describe formats what show
 * prints.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Bone2D;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Play
{
    /// <summary>
    /// The host: plays level N, then reads one command a line from standard input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Exactly one argument is accepted, and it must parse as an integer from 1 to 5. For
            // example, "0", "6" and "two" all fail. Exit code 2 marks a usage error; a normal end
            // of input returns 0.
            if (args.Length != 1 || !int.TryParse(args[0], out int level) || level < 1 || level > 5)
            {
                Console.Error.WriteLine("usage: dotnet run --project play -- N   (N is the level, 1 to 5)");
                return 2;
            }
            Start(level);
            string line;
            // ReadLine returns null only at end of input, which ends the loop. Blank lines still
            // reach Run, which ignores them.
            while ((line = Console.ReadLine()) != null)
            {
                Run(line);
            }
            return 0;
        }

        /// <summary>Resets the engine, builds level N's scene, activates it and runs its first frame.</summary>
        public static void Start(int level)
        {
            // Load does no reset of its own, so Start is the entry point for a fresh run.
            Engine.Reset();
            Load(level);
        }

        /// <summary>Builds level N's scene, activates it and runs its first frame.</summary>
        public static void Load(int level)
        {
            // Build returns only the roots listed for activation; GameView is not among them.
            foreach (var root in Scenes.Build(level))
            {
                root.SetActive(true);
            }
            Engine.Tick();
        }

        /// <summary>Runs one command; an unknown command or path prints one error line.</summary>
        public static void Run(string line)
        {
            // RemoveEmptyEntries drops runs of spaces, so "tap   GameUI/BookBtn" still gives
            // exactly two words. Only the space character splits words.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // A blank or all-space line does nothing and prints nothing.
            if (words.Length == 0) return;
            try
            {
                // A command with too few words indexes past the array, for example a bare "tap".
                // The IndexOutOfRangeException is caught below and printed as an error line.
                switch (words[0])
                {
                    case "tap":
                        // Press and release share one point and one Tick, so both land before the
                        // same frame.
                        Vector2 at = Find(words[1]).position;
                        EventSystem.PointerDown(at);
                        EventSystem.PointerUp(at);
                        Engine.Tick();
                        break;
                    case "drag":
                        // Drag with zero seconds skips Drag's rubbing loop, so the pointer is
                        // released right after the ten-step move.
                        Drag(Find(words[1]), Find(words[2]).position, 0);
                        break;
                    case "rub":
                        Drag(Find(words[1]), Find(words[2]).position, Number(words[3]));
                        break;
                    case "joy":
                        Joy(Number(words[1]), Number(words[2]));
                        break;
                    case "key":
                        // Enum.Parse throws ArgumentException for a name that is not a KeyCode
                        // member, and the catch below reports it.
                        Input.PressKey(Enum.Parse<KeyCode>(words[1]));
                        Engine.Tick();
                        break;
                    case "wait":
                        Engine.Run(Number(words[1]));
                        break;
                    case "show":
                        Console.WriteLine(Describe(Find(words[1])));
                        break;
                    default:
                        Console.WriteLine("error: unknown command " + words[0]);
                        break;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }

        /// <summary>A path from a scene root, inactive objects included.</summary>
        public static Transform Find(string path)
        {
            // The count of 2 keeps everything after the first slash whole. For example,
            // "GameUI/FirstBar/ClothTool" becomes the root name "GameUI" and the child path
            // "FirstBar/ClothTool" for Transform.Find.
            string[] parts = path.Split('/', 2);
            // When two roots share a name, the first in Engine.Roots wins.
            GameObject root = Engine.Roots.FirstOrDefault(r => r.name == parts[0]);
            // A path with no slash names the root itself.
            Transform found = root == null ? null : parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
            if (found == null) throw new ArgumentException("no object " + path);
            return found;
        }

        /// <summary>
        /// InvariantCulture makes "0.5" parse the same way on any machine. "0,5" or "x" throws
        /// FormatException.
        /// </summary>
        static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

        /// <summary>Presses on the object, moves to the point over 10 frames, keeps moving a little there for the given seconds, then releases.</summary>
        static void Drag(Transform item, Vector2 to, float seconds)
        {
            // at records the last position sent, so the release happens where the pointer really
            // is.
            Vector2 from = item.position, at = from;
            EventSystem.PointerDown(from);
            // Each step sends the point at fraction i/10 and ticks once. From (0,0) to (1,0) the
            // points are 0.1, 0.2 and so on up to exactly 1.0 on the tenth step.
            for (int i = 1; i <= 10; i++)
            {
                EventSystem.PointerMove(at = from + (to - from) * (i / 10f));
                Engine.Tick();
            }
            // This loop runs while frame * FrameTime is below seconds: zero frames for 0 seconds,
            // one frame for exactly one FrameTime. Even frames sit at +0.05 on x and odd frames at
            // -0.05, so the pointer jitters around the target.
            for (int frame = 0; frame * Engine.FrameTime < seconds; frame++)
            {
                EventSystem.PointerMove(at = to + new Vector2(frame % 2 == 0 ? 0.05f : -0.05f, 0));
                Engine.Tick();
            }
            EventSystem.PointerUp(at);
            Engine.Tick();
        }

        /// <summary>Holds the joystick at x (-1 to 1) for the given seconds, then releases it.</summary>
        static void Joy(float x, float seconds)
        {
            JoystickController joystick = Engine.SceneOrder().Select(g => g.GetComponent<JoystickController>()).FirstOrDefault(j => j != null);
            if (joystick == null) throw new ArgumentException("no joystick in this level");
            // x is scaled by the joystick's radius along the horizontal only, so x = -1 presses
            // one radius to the left. Values beyond ±1 are not clamped here.
            Vector2 at = joystick.transform.position + new Vector3(x * joystick.radius, 0);
            // The press is held without any move events while Engine.Run advances time, and it is
            // released at the same point.
            EventSystem.PointerDown(at);
            Engine.Run(seconds);
            EventSystem.PointerUp(at);
            Engine.Tick();
        }

        /// <summary>The object's state as the show command prints it.</summary>
        public static string Describe(Transform item)
        {
            // The name, activity, position and scale are always printed. Component details follow
            // in a fixed order. The format 0.## prints up to two decimals, so 0.5 prints as "0.5"
            // and 1 prints as "1".
            var text = new StringBuilder($"{item.name}: active {item.gameObject.activeInHierarchy}, position {item.position}, scale {item.localScale}");
            if (item.GetComponent<Slot>() is Slot slot) text.Append($", slot {slot.displayIndex}, alpha {slot.color.a:0.##}");
            if (item.GetComponent<DisplaySpriteFrames>() is DisplaySpriteFrames frames) text.Append($", frame {frames.displayIndex}");
            // A missing sprite prints as "none" instead of failing.
            if (item.GetComponent<Image>() is Image image) text.Append($", fill {image.fillAmount:0.##}, alpha {image.color.a:0.##}, sprite {image.sprite?.name ?? "none"}");
            if (item.GetComponent<SpriteRenderer>() is SpriteRenderer sprite) text.Append($", sprite {sprite.sprite?.name ?? "none"}");
            if (item.GetComponent<UIToolCompleteCheck>() is UIToolCompleteCheck tool) text.Append($", complete {tool.Complete}, touch {tool.touchEnable}, click {tool.clickTool}");
            return text.ToString();
        }
    }
}
