// Stand-in for the Unity player: boots COW.COWGameEntry, runs the frame loop on game time and, between
// frames, takes typed commands (the input devices and the screen), one a line, from stdin or a script.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using SolneZa;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string script = null;
            string data = Path.Combine(Directory.GetCurrentDirectory(), "data");
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else script = args[i];
            }
            TextReader input = script != null ? new StreamReader(script) : Console.In;
            var player = new GamePlayer(data);
            player.Boot();
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (!player.Execute(line, Console.Out)) return 0;
            }
            player.Execute("quit", Console.Out);
            return 0;
        }
    }

    /// <summary>
    /// The player's part, usable in-process by the tests: boot, frames, typed commands.
    /// </summary>
    public class GamePlayer
    {
        private bool m_StickHeld;

        public GamePlayer(string dataFolder)
        {
            EndProcess();
            EngineLoop.Reset();
            EngineLoop.DataFolder = dataFolder;
            // The build's scenes: those Config/Resconf names (the game loads them by lowercased path).
            UnityEngine.SceneManagement.SceneManager.buildSceneNames.Clear();
            UnityEngine.SceneManagement.SceneManager.buildSceneNames.AddRange(new[] { "FrontEnd", "Brawler", "Loading", "Waiting", "House", "Barn", "Cave" });
        }

        /// <summary>
        /// A boot is a process of its own: what the game keeps for the whole process ends as at
        /// process exit and starts fresh (TSingleton forgets itself on EngineLoop.Reset). The
        /// SingletonModule instances run OnCleanup and are forgotten; the logger, held in a static
        /// readonly field, is shut down and put back as constructed.
        /// </summary>
        private static void EndProcess()
        {
            const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
            foreach (Type type in typeof(SingletonModule<>).Assembly.GetTypes())
            {
                Type module = type.BaseType;
                if (module == null || !module.IsGenericType || module.GetGenericTypeDefinition() != typeof(SingletonModule<>)) continue;
                FieldInfo field = module.GetField("s_Instance", all);
                object instance = field.GetValue(null);
                if (instance == null) continue;
                module.GetMethod("OnCleanup", all).Invoke(instance, null);
                field.SetValue(null, null);
            }
            BSLog.Instance.Shutdown();
            object fresh = Activator.CreateInstance(typeof(BSLog), true);
            foreach (FieldInfo field in typeof(BSLog).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                field.SetValue(BSLog.Instance, field.GetValue(fresh));
        }

        public void Boot()
        {
            new GameObject("COWGameEntry").AddComponent<COW.COWGameEntry>();
            EngineLoop.RunSeconds(1f);
        }

        /// <summary>Runs one command; false after quit.</summary>
        public bool Execute(string line, TextWriter output)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return true;
            string[] parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string command = parts[0];
            string target = parts.Length > 1 ? parts[1] : null;
            string rest = parts.Length > 2 ? parts[2] : null;
            try
            {
                switch (command)
                {
                    case "wait":
                        EngineLoop.RunSeconds(float.Parse(target, CultureInfo.InvariantCulture));
                        return true;
                    case "ui":
                        output.Write(DescribeUI());
                        return true;
                    case "quit":
                        EngineLoop.Quit();
                        return false;
                    case "stick":
                        Stick(float.Parse(target, CultureInfo.InvariantCulture), float.Parse(rest, CultureInfo.InvariantCulture));
                        break;
                    default:
                        GameObject go = FindWidget(target);
                        if (go == null)
                        {
                            output.WriteLine("no widget: " + target);
                            return true;
                        }
                        Touch(command, go, rest);
                        break;
                }
            }
            catch (Exception e) when (!(e is OutOfMemoryException))
            {
                output.WriteLine("error: " + e.Message);
            }
            EngineLoop.RunFrame();
            return true;
        }

        private static void Touch(string command, GameObject go, string text)
        {
            switch (command)
            {
                case "click":
                case "toggle": UICamera.SimulateClick(go); break;
                case "press": UICamera.Notify(go, "OnPress", true); break;
                case "release": UICamera.Notify(go, "OnPress", false); UICamera.Notify(go, "OnClick", null); break;
                case "type": go.GetComponent<UIInput>().value = text ?? ""; break;
                case "submit": go.GetComponent<UIInput>().Submit(); break;
                case "slide": go.GetComponent<UIProgressBar>().value = float.Parse(text, CultureInfo.InvariantCulture); break;
                case "select": go.GetComponent<UIPopupList>().value = text; break;
                case "drag":
                    GameObject onto = FindWidget(text);
                    if (onto == null) throw new ArgumentException("no widget: " + text);
                    UICamera.SimulateDrag(go, onto);
                    break;
                default: throw new ArgumentException("unknown command " + command);
            }
        }

        /// <summary>
        /// The move joystick as a held touch (finger 0): pressed on the move stick's area, which the
        /// in-game scene puts at (0.12, 0.27) of the screen, then dragged (X, Y) times a tenth of the
        /// screen width from there; stick 0 0 lets go.
        /// </summary>
        private void Stick(float x, float y)
        {
            if (x == 0f && y == 0f)
            {
                if (m_StickHeld) EngineLoop.EndTouch(0);
                m_StickHeld = false;
                return;
            }
            Vector2 centre = new Vector2(0.12f * Screen.width, 0.27f * Screen.height);
            if (!m_StickHeld)
            {
                EngineLoop.SetTouch(0, centre);
                EngineLoop.RunFrame();
                m_StickHeld = true;
            }
            EngineLoop.SetTouch(0, centre + new Vector2(x, y) * (0.1f * Screen.width));
        }

        private static IEnumerable<GameObject> UIObjects()
        {
            List<GameObject> roots = EngineLoop.AllObjects.Where(o => o.activeInHierarchy && o.GetComponent<UIRoot>() != null).ToList();
            if (roots.Count == 0) roots = EngineLoop.AllObjects.Where(o => o.transform.parent == null && o.activeInHierarchy).ToList();
            foreach (GameObject root in roots)
                foreach (Transform t in root.GetComponentsInChildren<Transform>())
                    yield return t.gameObject;
        }

        public static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        /// <summary>An active widget by its hierarchy path, or by a name that only one active object has.</summary>
        public static GameObject FindWidget(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            List<GameObject> objects = UIObjects().ToList();
            GameObject byPath = objects.FirstOrDefault(o => PathOf(o.transform) == path || PathOf(o.transform).EndsWith("/" + path));
            if (byPath != null) return byPath;
            List<GameObject> byName = objects.Where(o => o.name == path).ToList();
            return byName.Count == 1 ? byName[0] : null;
        }

        /// <summary>Every active widget under the UI roots: path, type and text, value, sprite or state.</summary>
        public static string DescribeUI()
        {
            var sb = new StringBuilder();
            foreach (GameObject go in UIObjects())
            {
                foreach (MonoBehaviour c in go.GetComponents<MonoBehaviour>())
                {
                    string state = Describe(c);
                    if (state != null) sb.AppendLine(PathOf(go.transform) + " [" + c.GetType().Name + "]" + state);
                }
            }
            return sb.ToString();
        }

        private static string Describe(MonoBehaviour c)
        {
            UILabel label = c as UILabel;
            if (label != null) return " \"" + label.text + "\"";
            UIInput input = c as UIInput;
            if (input != null) return " value=\"" + input.value + "\"";
            UIToggle toggle = c as UIToggle;
            if (toggle != null) return " value=" + toggle.value;
            UIProgressBar bar = c as UIProgressBar;
            if (bar != null) return " value=" + bar.value.ToString("0.##", CultureInfo.InvariantCulture);
            UIPopupList popup = c as UIPopupList;
            if (popup != null) return " value=\"" + popup.value + "\" items=" + string.Join("|", popup.items);
            UIButton button = c as UIButton;
            if (button != null) return button.isEnabled ? "" : " disabled";
            UISprite sprite = c as UISprite;
            if (sprite != null) return " sprite=" + sprite.spriteName;
            if (c is UIWidget) return "";
            return null;
        }
    }
}
