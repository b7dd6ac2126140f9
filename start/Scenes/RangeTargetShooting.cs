// The ShootingRange scene's target shooting, east of the start: the board that opens the game's selection window
// (TargetShootingBoardActivator), the firing position and the free shooting panel (the waypoints; the panel's buttons
// raise a row of targets), the foldable targets at 20 and 50 m (the timed games) and at 100 and 200 m (the
// sharpshooter's), each row with a baffle that stops the shots at its folded targets, the zones whose leaving warns and
// then ends the game (TargetShootingArea), the game (TargetShootingGameController, with a help page per timed game), and
// the range UI's windows that the games share (the info window that opens and ends each game, the timer) and this game's
// selection window.
using System;
using System.Collections.Generic;
using Controllers;
using EPOOutline;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UserInterface;

namespace Start
{
    public static partial class Scenes
    {
        static partial void BuildRangeTargetShooting()
        {
            TargetShootingGameController game = Make.Go<TargetShootingGameController>("TargetShootingGame");
            game.LowerGunBeforeShoot = true;
            List<Shooting.FoldableTarget> Targets(int distance, params float[] xs)
            {
                List<Shooting.FoldableTarget> list = new List<Shooting.FoldableTarget>();
                foreach (float x in xs)
                    list.Add(Foldable($"Target{distance}m{list.Count + 1}", new Vector3(x, 1f, distance), distance));
                Baffle($"Baffle{distance}m", (xs[0] + xs[xs.Length - 1]) / 2f, distance, xs[xs.Length - 1] - xs[0]);
                return list;
            }
            List<Shooting.FoldableTarget> near = Targets(20, 30f, 32f, 34f, 36f, 38f), far = Targets(50, 42f, 44f, 46f, 48f, 50f);
            Make.Set(game, "WaypointTargetShootingPosition", Waypoint("FiringPosition", new Vector3(40f, 1f, 0f)), "WaypointTargetsPanelPosition", Waypoint("TargetsPanelPosition", new Vector3(43.4f, 1f, 0f)),
                "targets20m", near, "targets50m", far, "targets100m", Targets(100, 39.5f, 40.5f), "targets200m", Targets(200, 39f, 41f),
                "roundsPerGameOneMag", 3, "maxAmmoInMagazineOneMag", 5, "maxTargetsInOneMoment", 3, "roundsPerGameSharpshooter", 3, "maxAmmoInMagazineSharpshooter", 1,
                "helpOneMag", HelpPages(game.gameObject, "Help/TARGET_ONE_MAG"), "helpOneMinute", HelpPages(game.gameObject, "Help/TARGET_ONE_MINUTE"),
                "helpSharpshooter", HelpPages(game.gameObject, "Help/TARGET_SHARPSHOOTER"));
            // The targets panel of free shooting: a button per row raises (or folds) the row's targets.
            Block("TargetsPanel", null, "Wood", new Vector3(43.4f, 0.6f, 1.2f), new Vector3(1.2f, 0.7f, 0.6f)).layer = 15;
            foreach (List<Shooting.FoldableTarget> row in new[] { near, far })
            {
                GameObject button = Block("Raise" + row[0].ShootingDistance + "m", null, "Metal", new Vector3(row == near ? 43.1f : 43.7f, 0.97f, 1.2f), new Vector3(0.1f, 0.05f, 0.1f));
                button.layer = 10;
                Make.Set(button.AddComponent(typeof(Player).Assembly.GetType("Shooting.RangeButton")), "Targets", row, "mOutline", button.AddComponent<Outlinable>());
            }
            Board<Shooting.TargetShootingBoardActivator>("TargetShootingBoard", new Vector3(40f, 1f, 1.5f), "ShootingRange/TARGET_SHOOTING");
            Area<TargetShootingArea>("TargetShootingZone", new Vector3(40f, 1f, 0f), new Vector3(16f, 4f, 8f), TargetShootingPhase.LeavingArea);
            Area<TargetShootingArea>("TargetShootingBounds", new Vector3(40f, 1f, 0f), new Vector3(24f, 4f, 14f), TargetShootingPhase.LeaveArea);

            ShootingRangeUI ui = RangeUI;
            MiniGameWindows(ui);
            TargetShootingTypeSelectionWindow window = Make.Get<TargetShootingTypeSelectionWindow>(ui, "targetShootingTypeSelectionWindow");
            Make.Text("Title", window.transform, "ShootingRange/L_TARGET_SHOOTING_SELECTION");
            ToggleGroup modes = ModeToggles(window.transform, out List<Toggle> toggles, "TargetOneMag", "TargetOneMinute", "TargetSharpshooter", "TargetFreeShooting");
            TargetShootingTypeSelectionButton[] buttons = new TargetShootingTypeSelectionButton[toggles.Count];
            for (int i = 0; i < toggles.Count; i++)
            {
                buttons[i] = Make.Set(toggles[i].gameObject.AddComponent<TargetShootingTypeSelectionButton>(), "mode", (TargetShootingMode)(i + 1), "toggleButton", toggles[i],
                    "toggleOutline", toggles[i].GetComponent<Image>());
                TargetShootingTypeSelectionButton button = buttons[i];
                toggles[i].onValueChanged.AddListener(on => button.SelectMode());
            }
            Make.Set(window, "selectionButtons", buttons, "shootingModesGroup", modes, "showGunsButtons", GunToggles(window.transform, out ToggleGroup guns), "activeGunsGroup", guns,
                "startGameButton", Make.Button("StartTargetShooting", window.transform, "ShootingRange/B_START_GAME", window.StartTargetShooting).gameObject);
            Make.Button("LeaveTargetShooting", window.transform, "GAME_UI/L_LEAVE_TABLE", window.LeaveTargetShooting);
        }

        /// <summary>The windows that every range game opens: the info window (a game's rules before it and its score after;
        /// closing it runs the game's next step) and the timer (countdowns and the stopwatch). Filled once per scene.</summary>
        private static void MiniGameWindows(ShootingRangeUI ui)
        {
            SkeetInformationWindow info = Make.Get<SkeetInformationWindow>(ui, "informationWindow");
            Make.Set(info, "visibility", info.GetComponent<CanvasGroup>(), "windowHeader", Make.Text("Header", info.transform), "windowMessage", Make.Text("Message", info.transform));
            Make.Button("CloseInfo", info.transform, "GAME_UI/B_OK", info.CloseWindow);
            SkeetTimer timer = Make.Get<SkeetTimer>(ui, "skeetTimer");
            Make.Set(timer, "display", Make.Text("Time", timer.transform));
        }

        /// <summary>A game's mode toggles (one of them on at a time), each with its label term "ShootingRange/L_MODE_" + name.</summary>
        private static ToggleGroup ModeToggles(Transform window, out List<Toggle> toggles, params string[] names)
        {
            ToggleGroup group = Make.UI<ToggleGroup>("Modes", window);
            group.allowSwitchOff = true;
            toggles = new List<Toggle>();
            foreach (string name in names)
            {
                Toggle toggle = Make.UI(name, group.transform, typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
                Make.Text("Label", toggle.transform, "ShootingRange/L_MODE_" + name.ToUpperInvariant());
                toggle.group = group;
                toggles.Add(toggle);
            }
            return group;
        }

        /// <summary>A game's mode buttons (name, label term, mode), each with its outline, its click selecting its mode.</summary>
        private static T[] ModeButtons<T>(Transform window, Func<T, UnityAction> select, params (string name, string label, object mode)[] modes) where T : Component
        {
            T[] buttons = new T[modes.Length];
            for (int i = 0; i < modes.Length; i++)
            {
                Button button = Make.Button(modes[i].name, window, modes[i].label);
                buttons[i] = Make.Set(button.gameObject.AddComponent<T>(), "mode", modes[i].mode, "button", button, "buttonOutline", Make.UI<Image>("Outline", button.transform));
                button.onClick.AddListener(select(buttons[i]));
            }
            return buttons;
        }

        /// <summary>The guns at hand, a toggle each (Gun1, Gun2... in the order of the range's guns), one on at a time.</summary>
        private static ShowAvailableGunsInteractive GunToggles(Transform window, out ToggleGroup group)
        {
            group = Make.UI<ToggleGroup>("Guns", window);
            group.allowSwitchOff = true;
            GameObject display = UIPrefab("Gun", typeof(Image), typeof(Toggle), typeof(AvailableGunButton));
            Toggle toggle = display.GetComponent<Toggle>();
            toggle.group = group;
            Make.Set(display.GetComponent<AvailableGunButton>(), "gunIcon", Make.UI<Image>("Icon", display.transform), "backgroundImage", display.GetComponent<Image>(),
                "gunToggleButton", toggle, "activeGunBG", GameData.BlankSprite, "availableGunBG", GameData.BlankSprite, "gunActive", Color.white, "gunAvailable", Color.gray,
                "blockedGunColor", Color.gray);
            return Make.Set(Make.UI<ShowAvailableGunsInteractive>("GunsAtHand", group.transform), "display", display);
        }

        /// <summary>A range post: the board (clicked within reach, it takes the player's view and opens the game's window)
        /// before its stand, which lowers the gun while the player looks at it.</summary>
        private static T Board<T>(string name, Vector3 position, string nameKey) where T : Shooting.ShootingRangePost
        {
            GameObject board = Block(name, null, "Wood", position, new Vector3(0.6f, 0.4f, 0.05f));
            board.layer = 10;
            T post = board.AddComponent<T>();
            post.cameraPosition = Place(name + "View", position + new Vector3(0f, 0.5f, -0.8f), board.transform);
            post.cameraFocus = post.goalSpritePosition = board.transform;
            post.shootingRangePostIcon = post.shootingRangePostImage = GameData.BlankSprite;
            Make.Set(post, "outline", board.AddComponent<Outlinable>(), "onCursorOverInfoKey", "ShootingRange/L_CURSOR_HINT_ENTER_POST",
                "shootingRangePostNameLocalizationKey", nameKey, "shootingRangePostDescriptionLocalizationKey", nameKey + "_DESC");
            Block(name + "Stand", board.transform, "Wood", position + new Vector3(0f, -0.5f, 0.2f), new Vector3(0.8f, 1f, 0.1f)).layer = 15;
            return post;
        }

        /// <summary>A place the game sends the player to, hidden until the game asks for it; it pulls in a player within 1.5 m.</summary>
        private static Waypoint Waypoint(string name, Vector3 position)
        {
            Waypoint waypoint = Make.Go<Waypoint>(name);
            waypoint.transform.position = position;
            waypoint.GoalSprite = GameData.BlankSprite;
            waypoint.SnapDistance = 1.5f;
            waypoint.gameObject.SetActive(false);
            return waypoint;
        }

        /// <summary>A game's zone: a trigger whose area phase says what leaving (or entering) it does.</summary>
        private static T Area<T>(string name, Vector3 center, Vector3 size, object phase) where T : MonoBehaviour
        {
            GameObject zone = Block(name, null, null, center, size);
            zone.GetComponent<BoxCollider>().isTrigger = true;
            zone.layer = 2;
            return Make.Set(zone.AddComponent<T>(), "areaPhase", phase);
        }

        /// <summary>The baffle of a row of foldable targets (its middle at x, that far down range, the outer targets that far
        /// apart): a steel screen just before where they fold away to (FoldableTarget lifts them to a height of 5.35 m), above the
        /// line of fire to the raised ones, so that a shot at a folded target ends in it.</summary>
        private static void Baffle(string name, float x, float z, float width)
        {
            Block(name, null, "Metal", new Vector3(x, 5.35f, z - 0.5f), new Vector3(width + 2.4f, 3f, 0.1f));
        }

        /// <summary>A foldable target (1.8 m face) at that place, shown at the start and folded away by itself.</summary>
        private static Shooting.FoldableTarget Foldable(string name, Vector3 position, int distance)
        {
            Shooting.FoldableTarget target = Make.Go<Shooting.FoldableTarget>(name);
            target.transform.position = position;
            target.Target = Block("Face", target.transform, "Target", position, new Vector3(1.8f, 1.8f, 0.05f));
            target.Stand = Block("Stand", target.transform, "Wood", position + new Vector3(0f, -0.95f, 0f), new Vector3(0.1f, 0.1f, 0.1f));
            target.Bullseye = Place("Bullseye", position + new Vector3(0f, 0f, -0.03f), target.Target.transform);
            target.BulletTex = GameData.BlankSprite.texture;
            target.ShootingDistance = distance;
            return target;
        }
    }
}
