// The start: does Unity's part for the game's scripts. It builds the scene, runs the stand-in
// engine's frame loop in real time, reads one command a line from standard input and prints the
// screen's texts (the renderer's stand-in). Debug output goes to stderr.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Program
    {
        /// <summary>
        /// This is the built scene, kept so the show command can list its panels.
        /// </summary>
        static SceneKit scene;

        /// <summary>
        /// Clears the engine before building. A "tools" argument anywhere on the command line
        /// selects ToolsScene instead of GameScene. The loop ends when the engine requests a quit
        /// or input runs out, and empty results print nothing.
        /// </summary>
        public static int Main(string[] args)
        {
            Engine.NewScene();
            Engine.RealTime = true;
            scene = args.Contains("tools") ? (SceneKit)ToolsScene.Build() : GameScene.Build();
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                string output = Run(scene, line);
                if (output.Length > 0)
                    Console.WriteLine(output);
            }
            return 0;
        }

        /// <summary>
        /// Parses with the invariant culture, so "0.5" always reads as one half whatever the system
        /// locale.
        /// </summary>
        static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
        /// <summary>
        /// This is the screen centre in pixels, where drag and pinch gestures start.
        /// </summary>
        static Vector2 Centre { get { return new Vector2(Screen.width / 2f, Screen.height / 2f); } }

        /// Carries out one command and returns what it prints.
        public static string Run(SceneKit scene, string line)
        {
            // Splitting drops repeated spaces, and a blank line gives empty output.
            string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0)
                return "";
            switch (w[0])
            {
                case "tap":
                    GameObject go = Engine.Find(w[1]);
                    if (go == null)
                        return "no object " + w[1];
                    // Four or more words tap at the given X Y. One Step follows so the tap's
                    // effects are in place before the next command.
                    bool tapped = w.Length > 3 ? Engine.Tap(go, new Vector2(F(w[2]), F(w[3]))) : Engine.Tap(go);
                    Engine.Step();
                    return tapped ? "" : w[1] + " is not tappable now";
                case "press":
                    // Key names are parsed ignoring case, so "return" and "Return" both work.
                    Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
                    Engine.Step();
                    return "";
                case "drag":
                    // The deltas are fractions of the screen: on a screen 1000 pixels wide, "drag
                    // 0.5 0" moves 500 pixels right.
                    Drag(new Vector2(F(w[1]) * Screen.width, F(w[2]) * Screen.height));
                    return "";
                case "pinch":
                    Pinch(F(w[1]) * Screen.width);
                    return "";
                case "wait":
                    Engine.Run(F(w[1]));
                    return "";
                case "call":
                    // Any words after the method name are rejoined with single spaces into one
                    // argument.
                    return Call(w[1], w[2], w.Length > 3 ? string.Join(" ", w.Skip(3)) : null);
                case "show":
                    return Show(scene);
                default:
                    return "commands: tap NAME [X Y], press KEY, drag DX DY, pinch D, wait S, call NAME METHOD [ARG], show";
            }
        }

        /// <summary>
        /// The button is pressed at the centre for one frame, moved a tenth of delta per frame for
        /// ten frames, then released at the end point, twelve frames in all.
        /// </summary>
        static void Drag(Vector2 delta)
        {
            Engine.SetMouse(Centre, true);
            Engine.Step();
            for (int i = 1; i <= 10; i++)
            {
                Engine.SetMouse(Centre + delta * (i / 10f), true);
                Engine.Step();
            }
            Engine.SetMouse(Centre + delta, false);
            Engine.Step();
        }

        static void Pinch(float distance)
        {
            // The two fingers start 100 pixels each side of the centre and spread by step / 2 each
            // frame. With distance 200, step is 20 and half reaches 200 at i = 10, so the fingers
            // end 400 apart, 200 more than at the start. A negative distance moves them together,
            // and the final empty SetTouches lifts both fingers.
            float step = distance / 10f;
            for (int i = 1; i <= 10; i++)
            {
                float half = 100f + step * i / 2f;
                Engine.SetTouches(
                    new Touch { fingerId = 0, position = Centre - new Vector2(half, 0), deltaPosition = new Vector2(-step / 2f, 0), phase = TouchPhase.Moved },
                    new Touch { fingerId = 1, position = Centre + new Vector2(half, 0), deltaPosition = new Vector2(step / 2f, 0), phase = TouchPhase.Moved });
                Engine.Step();
            }
            Engine.SetTouches();
            Engine.Step();
        }

        /// Calls a public method by name on the object's components, as an inspector-wired event or an
        /// editor button would.
        static string Call(string objectName, string method, string arg)
        {
            GameObject go = Engine.Find(objectName);
            if (go == null)
                return "no object " + objectName;
            foreach (Component c in go.GetComponents<Component>())
            {
                MethodInfo m = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
                if (m == null)
                    continue;
                object[] ps = arg == null ? null : new[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
                object result = m.Invoke(c, ps);
                Engine.Step();
                return result == null || m.ReturnType == typeof(void) ? "" : method + " -> " + result;
            }
            return "no method " + method + " on " + objectName;
        }

        /// The text screen: the game mode, the active panels, every shown text and the sprites of
        /// shown images.
        public static string Show(SceneKit scene)
        {
            StringBuilder sb = new StringBuilder();
            GameManager gm = UnityEngine.Object.FindObjectOfType<GameManager>();
            if (gm == null || gm.enabled)
                sb.AppendLine("mode: " + (gm == null ? "starting" : gm.gameMode.ToString()));
            sb.AppendLine("panels: " + string.Join(", ", scene.Panels.Where(p => p.activeInHierarchy).Select(p => p.name)));
            foreach (GameObject o in Engine.Objects.Where(o => o.activeInHierarchy))
            {
                Text t = o.GetComponent<Text>();
                if (t != null && t.enabled && !string.IsNullOrEmpty(t.text))
                    sb.AppendLine(o.name + ": " + t.text.Replace("\n", " / "));
                Image i = o.GetComponent<Image>();
                Sprite sprite = i == null ? null : i.overrideSprite ?? i.sprite;
                if (sprite != null && i.enabled)
                    sb.AppendLine(o.name + ": [" + sprite.name + "]");
            }
            return sb.ToString().TrimEnd();
        }
    }
}
