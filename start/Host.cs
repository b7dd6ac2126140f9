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
                    return Click(line.Trim().Substring(5).Trim());
                case "type":
                    GameObject field = FindUI(arg);
                    if (field == null || !Type(field, parts.Length > 2 ? parts[2] : ""))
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

        /// <summary>The active UI element of that name that a click can reach (a usable one first, then the one on top).</summary>
        private static GameObject FindUI(string name)
        {
            return UnityEngine.Object.FindObjectsOfType<RectTransform>()
                .Select(t => t.gameObject)
                .Where(g => g.name == name && g.GetComponentInParent<Canvas>() != null)
                .OrderByDescending(g => g.GetComponent<Selectable>() is Selectable s && s.IsInteractable())
                .ThenByDescending(g => g.GetComponentsInParent<Canvas>().Last().sortingOrder)
                .FirstOrDefault();
        }

        /// <summary>The usable UI element whose label reads so.</summary>
        private static GameObject FindLabel(string label)
        {
            return UnityEngine.Object.FindObjectsOfType<Selectable>()
                .FirstOrDefault(s => s.IsInteractable() && s.GetComponentsInChildren<TMPro.TMP_Text>().Any(t => t.text == label))?.gameObject;
        }

        /// <summary>Types into an input field; on a slider the typed number is where the handle is dragged to, on a
        /// dropdown the typed option (its text or its index) is the one picked from the list.</summary>
        private static bool Type(GameObject field, string text)
        {
            if (field.GetComponent<Slider>() is Slider slider)
            {
                if (!slider.IsInteractable() || !float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float value))
                    return false;
                slider.value = value;
                return true;
            }
            var options = field.GetComponent<TMPro.TMP_Dropdown>()?.options.Select(o => o.text).ToList()
                ?? field.GetComponent<Dropdown>()?.options.Select(o => o.text).ToList();
            if (options != null)
            {
                int index = options.IndexOf(text);
                return UIInput.Choose(field, index >= 0 || !int.TryParse(text, out int i) ? index : i);
            }
            return UIInput.Type(field, text);
        }

        /// <summary>Clicks a UI element, else a world object through the game's own raycast: the mouse is put on the
        /// object's collider as the main camera sees it (with a gun drawn, the view turns onto it and follows it: Aim), then
        /// the left button goes down and up. "name n" clicks the n-th element of that name (the buttons in the order that
        /// screen lists them, the world objects in the hierarchy's order) when no element bears the whole text as its name.</summary>
        private static string Click(string text)
        {
            string name = text;
            int index = 0, space = text.LastIndexOf(' ');
            if (space > 0 && int.TryParse(text.Substring(space + 1), out int n) && n > 0 && FindUI(text) == null && GameObject.Find(text) == null && FindLabel(text) == null)
            {
                name = text.Substring(0, space);
                index = n;
            }
            // The n-th usable element of that name, canvas by canvas in the hierarchy's order (the order of screen's buttons).
            GameObject ui = index == 0 ? FindUI(name) : UnityEngine.Object.FindObjectsOfType<Canvas>().Where(c => c.isRootCanvas).SelectMany(c => c.GetComponentsInChildren<RectTransform>())
                .Select(t => t.gameObject).Where(g => g.name == name && (g.GetComponent<Selectable>() is Selectable s ? s.IsInteractable() : g.GetComponent<IPointerClickHandler>() != null))
                .ElementAtOrDefault(index - 1);
            if (ui != null)
            {
                if (!UIInput.Click(ui))
                    return "can't click: " + text;
                Frames(2);
                return "";
            }
            GameObject world = index == 0 ? GameObject.Find(name) : UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)
                .SelectMany(t => t.GetComponentsInChildren<Transform>()).Select(t => t.gameObject).Where(g => g.name == name).ElementAtOrDefault(index - 1);
            Collider collider = world?.GetComponentsInChildren<Collider>().FirstOrDefault(c => c.enabled);
            Camera camera = Camera.main;
            if ((collider == null || camera == null) && index == 0 && FindLabel(name) is GameObject labelled)
            {
                UIInput.Click(labelled);
                Frames(2);
                return "";
            }
            if (collider == null || camera == null)
                return "nothing to click: " + text;
            if (Controllers.CombatPlayer.INSTANCE && Controllers.CombatPlayer.INSTANCE.CurrentGun && !Player.CURRENT_WORKSPACE && !Player.CURRENT_POST)
            {
                UIInput.Exit();
                Aim(camera, collider, true);
                Frames(2);
                return "";
            }
            // Walking, the player turns the view onto an object out of sight before clicking it.
            Vector3 point = camera.WorldToScreenPoint(collider.bounds.center);
            if ((point.z <= 0f || point.x < 0f || point.y < 0f || point.x > camera.pixelWidth || point.y > camera.pixelHeight) && Player.FPP_CONTROL_ENABLED)
            {
                Aim(camera, collider);
                point = camera.WorldToScreenPoint(collider.bounds.center);
            }
            if (point.z <= 0f)
                return "not in view: " + text;
            Input.SetMousePosition(new Vector3(point.x, point.y, 0f));
            UIInput.Exit();
            Frames(1);
            Input.PressKey(KeyCode.Mouse0);
            Frames(3);
            return "";
        }

        /// <summary>With a gun drawn in first person the game shoots along the view, not at the cursor: as a player moves the
        /// mouse, the view turns onto the object through the Mouse X/Y axes (the turn per unit of axis learnt from the first
        /// move) and follows it for half a second while the sights settle, leading a moving object by its last frame's move;
        /// the cursor stays in the middle. With fire, the left button goes down in the frame of the last turn.</summary>
        private static void Aim(Camera camera, Collider target, bool fire = false)
        {
            Input.SetMousePosition(new Vector3(camera.pixelWidth / 2f, camera.pixelHeight / 2f, 0f));
            // The yaw and pitch of a direction, in the world's frame, as a player's mouse turns them.
            Vector2 YawPitch(Vector3 d) => new Vector2(Mathf.Atan2(d.x, d.z), Mathf.Atan2(d.y, new Vector2(d.x, d.z).magnitude)) * Mathf.Rad2Deg;
            Vector2 Delta(Vector2 want, Vector2 have) => new Vector2(((want.x - have.x) % 360f + 540f) % 360f - 180f, want.y - have.y);
            Vector2 turn = Vector2.zero;
            Vector3 last = target.bounds.center;
            for (int frame = 0; frame < 300 && !Quit; frame++)
            {
                if (!target || !target.gameObject.activeInHierarchy)
                    return;
                Vector3 now = target.bounds.center, point = now + (now - last) * AimLead;
                last = now;
                // The view is on the object when it looks where the object is now; it turns onto where it will be.
                Vector2 have = YawPitch(camera.transform.forward), error = Delta(YawPitch(point - camera.transform.position), have);
                bool settled = frame >= 15 && Delta(YawPitch(now - camera.transform.position), have).magnitude <= 0.2f || frame == 299;
                if (settled && !fire)
                    return;
                Vector2 axis = new Vector2(Axis(error.x, turn.x), Axis(error.y, turn.y));
                Input.SetAxis("Mouse X", axis.x);
                Input.SetAxis("Mouse Y", axis.y);
                if (settled)
                    Input.PressKey(KeyCode.Mouse0);
                Frames(1);
                if (settled)
                    return;
                Vector2 turned = Delta(YawPitch(camera.transform.forward), have);
                if (axis.x != 0f && Mathf.Abs(turned.x) > 0.05f && turn.x == 0f)
                    turn.x = turned.x / axis.x;
                if (axis.y != 0f && Mathf.Abs(turned.y) > 0.05f && turn.y == 0f)
                    turn.y = turned.y / axis.y;
            }
        }

        /// <summary>How many frames of its last move a moving object is led by: where it is when the turned view fires.</summary>
        private const float AimLead = 1f;

        /// <summary>The axis that turns the view by the error, or a small move toward it while the turn per unit is unknown.</summary>
        private static float Axis(float error, float turn) => Mathf.Abs(error) < 0.02f ? 0f : turn != 0f ? error / turn : Mathf.Sign(error) * 0.01f;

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
