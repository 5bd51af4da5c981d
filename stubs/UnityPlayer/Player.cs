// The player: plays the Unity host's part for the game. It reads the settings, opens scene Login with LoginPage, runs frames
// and carries out typed commands (see README). Tests use the same class in-process.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Miroza.SaveData;
using Miroza.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityPlayer
{
    public class Player
    {
        /// <summary>Frames run after each command, so that its effects (and next-frame callbacks) show.</summary>
        public int FramesPerCommand = 10;

        public static string Setting(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        /// <summary>Applies the settings, forgets any earlier run, and opens scene Login with LoginPage.</summary>
        public void Start(string saveDir = null)
        {
            Engine.Reset();
            DG.Tweening.DOTween.KillAll();
            SaveDataUtils.Clear();
            Miroza.Tutorial.TutorialManager.Instance.Reset();
            Application.persistentDataPath = Path.GetFullPath(saveDir ?? Setting("UNITY_SAVE_DIR", "save"));
            Directory.CreateDirectory(Application.persistentDataPath);
            // Unity seeds Random with a different value at each launch; here the seed comes from
            // UNITY_SEED, 1 by default, so runs repeat.
            UnityEngine.Random.InitState(int.Parse(Setting("UNITY_SEED", "1")));
            Time.frameTime = float.Parse(Setting("UNITY_FRAME_TIME", "0.02"), CultureInfo.InvariantCulture);
            HttpConnection.Instance.BaseUrl = Setting("GAME_SERVER_URL", "http://127.0.0.1:5080/");
            // Unity calls RuntimeInitializeOnLoadMethod methods from every assembly, in phases set
            // by their load type, and by default after the first scene loads. Here every marked
            // static method in LoginPage's assembly runs at once, before Login is loaded, and
            // again on each Start.
            foreach (Type type in typeof(LoginPage).Assembly.GetTypes())
            {
                foreach (MethodInfo m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false))
                        m.Invoke(null, null);
                }
            }
            LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("Login", "LoginPage");
            Frames(FramesPerCommand);
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Engine.Step();
        }

        public void Wait(float seconds)
        {
            Frames(Mathf.Max(1, Mathf.RoundToInt(seconds / Time.frameTime)));
        }

        static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        /// <summary>An active object by its full path, or by the end of its path when only one active object has it.</summary>
        public GameObject Find(string path, out string error)
        {
            error = null;
            List<GameObject> all = Engine.AllSceneObjects();
            GameObject exact = all.FirstOrDefault(g => PathOf(g.transform) == path);
            if (exact != null)
            {
                if (!exact.activeInHierarchy)
                    error = "inactive: " + path;
                return exact.activeInHierarchy ? exact : null;
            }
            List<GameObject> matches = all.Where(g => g.activeInHierarchy && (PathOf(g.transform) + "/").EndsWith("/" + path.Trim('/') + "/") && PathOf(g.transform).EndsWith(path.Trim('/'))).ToList();
            if (matches.Count == 1)
                return matches[0];
            if (matches.Count > 1)
                error = "ambiguous: " + string.Join(", ", matches.Select(g => PathOf(g.transform)));
            else if (all.Any(g => PathOf(g.transform).EndsWith("/" + path.Trim('/'))))
                error = "inactive: " + path;
            else
                error = "missing: " + path;
            return null;
        }

        /// <summary>Carries out one command line and returns what it prints.</summary>
        public string Execute(string line)
        {
            string[] parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#"))
                return "";
            string error;
            GameObject target;
            switch (parts[0])
            {
                case "click":
                    target = Find(Arg(parts, 1) + (parts.Length > 2 ? " " + parts[2] : ""), out error);
                    if (target == null)
                        return error;
                    string clicked = PathOf(target.transform);
                    if (!PointerInput.Click(target))
                        return "not interactable: " + clicked;
                    Frames(FramesPerCommand);
                    return "clicked " + clicked;
                case "type":
                    target = Find(Arg(parts, 1), out error);
                    if (target == null)
                        return error;
                    string typed = PathOf(target.transform);
                    PointerInput.Type(target, parts.Length > 2 ? parts[2] : "");
                    Frames(FramesPerCommand);
                    return "typed into " + typed;
                case "press":
                case "drag":
                {
                    string[] xy = (Arg(parts, 1) + " " + (parts.Length > 2 ? parts[2] : "")).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    Vector2 pos = new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
                    if (parts[0] == "press")
                    {
                        Input.SimulatePress(pos);
                        if (xy.Length > 2)
                        {
                            target = Find(xy[2], out error);
                            if (target == null)
                                return error;
                            PointerInput.Press(target, pos);
                        }
                        else
                            PointerInput.Press(null, pos);
                    }
                    else
                    {
                        Input.SimulateMove(pos);
                        PointerInput.Drag(pos);
                    }
                    Frames(2);
                    return parts[0] + " " + pos.x + " " + pos.y;
                }
                case "release":
                    Input.SimulateRelease();
                    PointerInput.Release(Input.mousePosition);
                    Frames(FramesPerCommand);
                    return "released";
                case "key":
                    Input.SimulateKey((KeyCode)Enum.Parse(typeof(KeyCode), Arg(parts, 1), true));
                    Frames(FramesPerCommand);
                    return "key " + parts[1];
                case "wait":
                    Wait(float.Parse(Arg(parts, 1), CultureInfo.InvariantCulture));
                    return "waited " + parts[1];
                case "show":
                    return Show(parts.Length > 1 ? line.Trim().Substring(5).Trim() : null);
                default:
                    return "unknown command: " + parts[0] + " (click, type, press, drag, release, key, wait, show, quit)";
            }
        }

        static string Arg(string[] parts, int index)
        {
            return parts.Length > index ? parts[index] : "";
        }

        /// <summary>The active UI: each active object with a text, button, toggle or input field, by path.</summary>
        public string Show(string path = null)
        {
            StringBuilder sb = new StringBuilder();
            Page page = PageManager.Instance.CurrentPage;
            sb.AppendLine("scene " + SceneManager.GetActiveScene().name + ", page " + (page == null ? "none" : page.name) + ", time scale " + Time.timeScale);
            IEnumerable<GameObject> roots = Engine.Roots().Where(g => g.GetComponent<Canvas>() != null);
            if (path != null)
            {
                GameObject found = Find(path, out string error);
                if (found == null)
                    return error;
                roots = new[] { found };
            }
            foreach (GameObject root in roots)
                ShowTree(root.transform, sb);
            return sb.ToString().TrimEnd();
        }

        static void ShowTree(Transform t, StringBuilder sb)
        {
            if (!t.gameObject.activeInHierarchy)
                return;
            List<string> marks = new List<string>();
            Text text = t.GetComponent<Text>();
            if (text != null)
                marks.Add("\"" + text.text.Replace("\n", "\\n") + "\"");
            InputField input = t.GetComponent<InputField>();
            if (input != null)
                marks.Add("[input \"" + input.text + "\"]");
            Toggle toggle = t.GetComponent<Toggle>();
            if (toggle != null)
                marks.Add(toggle.isOn ? "[on]" : "[off]");
            Button button = t.GetComponent<Button>();
            if (button != null)
                marks.Add(button.interactable ? "[button]" : "[button, disabled]");
            if (marks.Count > 0 || t.GetComponent<Page>() != null || t.GetComponent<Node>() != null)
                sb.AppendLine(PathOf(t) + " " + string.Join(" ", marks));
            foreach (Transform child in t)
                ShowTree(child, sb);
        }
    }
}
