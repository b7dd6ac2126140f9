// The ShootingRange scene's indoor lanes, far east of the start: the board that opens the game's selection window
// (IndoorShootingBoardActivator), the firing position, three rows of hanging targets at 20, 30 and 40 m that slide and
// bob (IndoorShootingTarget, grouped by IndoorShootingMovingTargets; the rows stand apart so that none hides another),
// each with a baffle that hides its raised sheets, the zones whose leaving warns and then ends the game
// (IndoorShootingArea), the game (IndoorShootingGameController), and the range UI's selection window of the lanes (a
// button per mode, which starts it).
using System.Collections.Generic;
using Controllers;
using Shooting;
using UnityEngine;
using UserInterface;

namespace Start
{
    public static partial class Scenes
    {
        static partial void BuildRangeIndoor()
        {
            IndoorShootingMovingTargets Row(int distance, params float[] xs)
            {
                IndoorShootingMovingTargets row = Make.Go<IndoorShootingMovingTargets>("IndoorTargets" + distance + "m");
                row.distance = distance;
                List<IndoorShootingTarget> targets = new List<IndoorShootingTarget>();
                foreach (float x in xs)
                    targets.Add(HangingTarget($"Indoor{distance}m{targets.Count + 1}", row.transform, new Vector3(x, 1.3f, distance), targets.Count % 2 == 0));
                // The row's baffle, just before the raised sheets (the hanger 1.2 m up) and above the line of fire to the lowered ones,
                // which slide 0.75 m either way and bob up to 0.35 m: a shot at a sheet raised out of view ends in it.
                Block("IndoorBaffle" + distance + "m", null, "Metal", new Vector3((xs[0] + xs[xs.Length - 1]) / 2f, 2.7f, distance - 0.3f),
                    new Vector3(xs[xs.Length - 1] - xs[0] + 3f, 1.24f, 0.05f));
                return Make.Set(row, "targets", targets);
            }
            IndoorShootingGameController game = Make.Go<IndoorShootingGameController>("IndoorShootingGame");
            game.indoorShootingWindowNameLocKey = "CQB/INDOOR_SHOOTING";
            game.indoorShootingWindowDescriptionLocKey = "CQB/INDOOR_SHOOTING_DESC";
            Make.Set(game, "maxTargetsInOneMoment", 3, "targets20m", Row(20, 62f, 64.5f, 67f), "targets30m", Row(30, 70f, 72.5f, 75f), "targets40m", Row(40, 79f, 81.5f, 84f),
                "shootingPositionWaypoint", Waypoint("IndoorFiringPosition", new Vector3(70f, 1f, 0f)));
            Board<IndoorShootingBoardActivator>("IndoorBoard", new Vector3(70f, 1f, 1.5f), "CQB/INDOOR_LANES");
            Area<IndoorShootingArea>("IndoorZone", new Vector3(70f, 1f, 0f), new Vector3(8f, 4f, 10f), IndoorShootingPhase.LeavingArea);
            Area<IndoorShootingArea>("IndoorBounds", new Vector3(70f, 1f, 0f), new Vector3(14f, 4f, 16f), IndoorShootingPhase.LeaveArea);

            IndoorShootingTypeSelectionWindow window = Make.Get<IndoorShootingTypeSelectionWindow>(RangeUI, "indoorShootingTypeSelectionWindow");
            Make.Text("Title", window.transform, "GAME_UI/L_SELECT_GAME_MODE");
            Make.Set(window, "selectionButtons", ModeButtons<IndoorTypeSelectionButton>(window.transform, b => b.SelectMode,
                ("IndoorOneMinute", "CQB/B_ONE_MINUTE", IndoorShootingMode.OneMinute), ("IndoorShootAllTargets", "CQB/B_SHOOT_ALL_TARGETS", IndoorShootingMode.ShootAllTargets)));
            Make.Button("LeaveIndoor", window.transform, "GAME_UI/L_LEAVE_TABLE", window.LeaveIndoorShooting);
        }

        /// <summary>A hanging paper target as the lanes' model has it, in units of a hundredth (its model is scaled by 100):
        /// the slider runs across the lane on the model's Y, the hanger under it on its own Y up and down (lowered in
        /// view, raised out of it) and the sheet (0.8 m, the scoring rings' bullseye in its middle) hangs from it.</summary>
        private static IndoorShootingTarget HangingTarget(string name, Transform parent, Vector3 position, bool front)
        {
            IndoorShootingTarget target = Make.Go<IndoorShootingTarget>(name, parent);
            target.transform.position = position;
            Transform model = Make.Go("Model", target.transform).transform;
            model.localScale = new Vector3(100f, 100f, 100f);
            model.localRotation = Quaternion.Euler(0f, 0f, -90f);
            Transform slider = Make.Go("Slider", model).transform;
            slider.localRotation = Quaternion.Euler(0f, 0f, 90f);
            Transform hang = Make.Go("Hanger", slider).transform;
            Make.Go("Face", hang, typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(0.008f, 0.008f, 0.0002f);
            hang.GetChild(0).tag = "Target";
            return Make.Set(target, "isTargetFront", front, "targetHang", hang, "targetSlider", slider, "Bullseye", Make.Go("Bullseye", hang).transform);
        }
    }
}
