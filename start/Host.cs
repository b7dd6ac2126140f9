// The host's part of Unity's player: the scenes' builders, the frame loop and the input that a player types
// (key, hold, release, click, type, wait, screen, quit).
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Start
{
    public static class Host
    {
        /// <summary>True once the game called Application.Quit or the quit command came.</summary>
        public static bool Quit => Engine.QuitRequested;

        /// <summary>Registers one builder per scene that the code loads and builds the first scene.</summary>
        public static void Boot()
        {
            Scenes.Register();
            SceneManager.LoadFirstScene(PersistingSceneSwitcher.SplashSceneName);
            Engine.Frame();
        }

        /// <summary>Carries out one command line and returns what it prints.</summary>
        public static string Execute(string line)
        {
            string[] parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return "";
            string arg = parts.Length > 1 ? parts[1] : "";
            switch (parts[0])
            {
                case "key":
                case "hold":
                case "release":
                    if (!Enum.TryParse(arg, true, out KeyCode key))
                        return "unknown key: " + arg;
                    if (parts[0] == "key")
                        Input.PressKey(key);
                    else if (parts[0] == "hold")
                        Input.HoldKey(key);
                    else
                        Input.ReleaseKey(key);
                    Frames(2);
                    return "";
                case "click":
                    return Click(line.Trim().Substring(6).Trim());
                case "type":
                    GameObject field = FindUI(arg);
                    if (field == null || !UIInput.Type(field, parts.Length > 2 ? parts[2] : ""))
                        return "no input field: " + arg;
                    Frames(2);
                    return "";
                case "wait":
                    if (!float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float seconds))
                        return "not a number: " + arg;
                    Engine.Run(seconds);
                    return "";
                case "screen":
                    return Screen();
                case "quit":
                    Application.Quit();
                    return "";
                default:
                    return "unknown command: " + parts[0];
            }
        }

        private static void Frames(int count)
        {
            for (int i = 0; i < count && !Quit; i++)
                Engine.Frame();
        }

        /// <summary>The active UI element of that name that a click can reach (the last drawn first).</summary>
        private static GameObject FindUI(string name)
        {
            return UnityEngine.Object.FindObjectsOfType<RectTransform>()
                .Select(t => t.gameObject)
                .Where(g => g.name == name && g.GetComponentInParent<Canvas>() != null)
                .OrderByDescending(g => g.GetComponent<Selectable>() is Selectable s && s.IsInteractable())
                .FirstOrDefault();
        }

        /// <summary>Clicks a UI element, else a world object through the game's own raycast: the mouse is put on the
        /// object's collider as the main camera sees it, then the left button goes down and up.</summary>
        private static string Click(string name)
        {
            GameObject ui = FindUI(name);
            if (ui != null)
            {
                if (!UIInput.Click(ui))
                    return "can't click: " + name;
                Frames(2);
                return "";
            }
            Collider collider = GameObject.Find(name)?.GetComponentsInChildren<Collider>().FirstOrDefault(c => c.enabled);
            Camera camera = Camera.main;
            if (collider == null || camera == null)
                return "nothing to click: " + name;
            Vector3 point = camera.WorldToScreenPoint(collider.bounds.center);
            if (point.z <= 0f)
                return "not in view: " + name;
            Input.SetMousePosition(new Vector3(point.x, point.y, 0f));
            UIInput.Exit();
            Frames(1);
            Input.PressKey(KeyCode.Mouse0);
            Frames(3);
            return "";
        }

        /// <summary>The loaded scenes, then each open canvas with its visible texts and the buttons that can be used.</summary>
        public static string Screen()
        {
            StringBuilder sb = new StringBuilder("scenes:");
            for (int i = 0; i < SceneManager.sceneCount; i++)
                sb.Append(' ').Append(SceneManager.GetSceneAt(i).name);
            foreach ((Canvas canvas, var texts, var selectables) in UIInput.VisibleTexts())
            {
                if (texts.Count == 0 && selectables.Count == 0)
                    continue;
                sb.AppendLine().Append("[").Append(canvas.name).Append("]");
                foreach (string text in texts)
                    sb.AppendLine().Append("  ").Append(text.Replace("\n", " / "));
                if (selectables.Count > 0)
                    sb.AppendLine().Append("  buttons: ").Append(string.Join(", ", selectables));
            }
            return sb.ToString();
        }
    }
}
