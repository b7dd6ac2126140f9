// The CQB scene's killhouse, ahead of the start: the board that opens the game's selection window
// (KillhouseBoardActivator), the start position before the start gate, two rooms whose doorway lasers raise their
// pop-up targets (KillhouseLaser, KillhouseTarget: enemies, and a hostage, by group), the end of the run and the exit
// gate, the zones (KillhouseArea: the end and the exit, the yards beside the house whose entering warns, the bounds whose
// leaving ends the run), the game (KillhouseGameController) and the range UI's selection window (a button per mode).
using Controllers;
using Helpers;
using Shooting;
using UnityEngine;
using UserInterface;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>
        /// Lays the course out along z at x = 10, front to back: the board at 16.5, the start
        /// waypoint at 18, the start gate at 19, room 1's laser at 21 and room 2's at 31, each
        /// room's targets 6 further in, the end zone at 41, the exit gate at 42.5 and the exit zone
        /// at 44.5.
        /// </summary>
        static partial void BuildKillhouse()
        {
            // Every gate stands at x 10, height 1.2, with its own Animator, and its
            // SetAnimatorParam drives the parameter "Open".
            SetAnimatorParam Gate(string name, float z)
            {
                SetAnimatorParam gate = Make.Go(name, null, typeof(Animator), typeof(SetAnimatorParam)).GetComponent<SetAnimatorParam>();
                gate.transform.position = new Vector3(10f, 1.2f, z);
                gate.ParamName = "Open";
                return gate;
            }
            // These four materials are made once and shared by both rooms: every laser gets the
            // same red and green pair, and every target gets the same enemy and hostage pair.
            Material red = new Material(GameData.StandardShader) { name = "Laser red" }, green = new Material(GameData.StandardShader) { name = "Laser green" };
            Material enemy = new Material(GameData.StandardShader) { name = "Enemy" }, hostage = new Material(GameData.StandardShader) { name = "Hostage" };
            // The group number is the one link between a doorway's laser and its targets: the same
            // value goes into the laser's laserGroup and every target's laserGroup. Targets stand
            // 6 units past the laser, at z + 6.
            void Room(int group, float z, params (string name, float x, bool hostage)[] targets)
            {
                KillhouseLaser laser = Make.Go("Laser" + group, null, typeof(BoxCollider), typeof(MeshRenderer), typeof(KillhouseLaser)).GetComponent<KillhouseLaser>();
                laser.transform.position = new Vector3(10f, 1f, z);
                // A 3 wide, 2 high, 0.1 deep trigger makes a thin plane across the doorway that
                // reports the player passing without blocking them.
                laser.GetComponent<BoxCollider>().size = new Vector3(3f, 2f, 0.1f);
                laser.GetComponent<BoxCollider>().isTrigger = true;
                // Layer 2 is Unity's built-in Ignore Raycast layer, so raycasts pass through the
                // laser's box.
                laser.gameObject.layer = 2;
                // Every laser starts red; the green material is only handed over as a field for
                // KillhouseLaser to use.
                laser.GetComponent<MeshRenderer>().sharedMaterial = red;
                Make.Set(laser, "laserGroup", group, "laserMaterialRed", red, "laserMaterialGreen", green);
                foreach (var t in targets)
                {
                    GameObject go = Block(t.name, null, "Target", new Vector3(t.x, 1.3f, z + 6f), new Vector3(0.5f, 1.6f, 0.05f));
                    // Unlike the shared enemy and hostage materials, each target gets a material
                    // instance of its own.
                    go.AddComponent<MeshRenderer>().sharedMaterial = new Material(GameData.StandardShader) { name = "Target" };
                    go.AddComponent<Animator>();
                    go.AddComponent<SetAnimatorParam>();
                    // The tuple's third item becomes isHostageOnStart, so in room 1 "Hostage1"
                    // starts as a hostage and "Enemy1" does not.
                    Make.Set(go.AddComponent<KillhouseTarget>(), "laserGroup", group, "enemyMaterial", enemy, "hostageMaterial", hostage, "isHostageOnStart", t.hostage);
                }
            }
            // Room 1 at z 21 puts Enemy1 at x 12 and Hostage1 at x 8, both at z 27; room 2 at z 31
            // puts Enemy2 and Enemy3 at x 8.5 and 11.5, at z 37.
            Room(1, 21f, ("Enemy1", 12f, false), ("Hostage1", 8f, true));
            Room(2, 31f, ("Enemy2", 8.5f, false), ("Enemy3", 11.5f, false));

            KillhouseGameController game = Make.Go<KillhouseGameController>("KillhouseGame");
            // The game's point values: -5 for a hostage and 2 for an enemy.
            game.hostagePoints = -5f;
            game.enemyPoints = 2f;
            // The selection window's title and description terms, one pair for each of the two
            // modes.
            game.killhouseRandomTargetsWindowNameLocKey = "CQB/KILLHOUSE_RANDOM";
            game.killhouseRandomTargetsWindowDescriptionLocKey = "CQB/KILLHOUSE_RANDOM_DESC";
            game.killhouseStaticTargetsWindowNameLocKey = "CQB/KILLHOUSE_STATIC";
            game.killhouseStaticTargetsWindowDescriptionLocKey = "CQB/KILLHOUSE_STATIC_DESC";
            // The start gate at z 19 sits between the start waypoint (18) and room 1's laser (21);
            // the exit gate at 42.5 sits between the end zone (41) and the exit zone (44.5).
            Make.Set(game, "WaypointStartPos", Waypoint("KillhouseStart", new Vector3(10f, 1f, 18f)), "killhouseStartGate", Gate("StartGate", 19f), "killhouseExitGate", Gate("ExitGate", 42.5f));
            Board<KillhouseBoardActivator>("KillhouseBoard", new Vector3(10f, 1f, 16.5f), "CQB/KILLHOUSE");
            // Each zone carries the phase that it belongs to: the end zone is tied to Game and the
            // exit zone to GoToExit.
            Area<KillhouseArea>("KillhouseEnd", new Vector3(10f, 1f, 41f), new Vector3(4f, 4f, 2f), KillhousePhase.Game);
            Area<KillhouseArea>("KillhouseExit", new Vector3(10f, 1f, 44.5f), new Vector3(4f, 4f, 2f), KillhousePhase.GoToExit);
            // The yards cover x 14–17 (east) and x 3–6 (west) over z 15–45. They lie inside the
            // bounds box, which covers x 3–17 and z 12–48, along its two long edges.
            Area<KillhouseArea>("KillhouseYardEast", new Vector3(15.5f, 1f, 30f), new Vector3(3f, 6f, 30f), KillhousePhase.LeavingArea);
            Area<KillhouseArea>("KillhouseYardWest", new Vector3(4.5f, 1f, 30f), new Vector3(3f, 6f, 30f), KillhousePhase.LeavingArea);
            Area<KillhouseArea>("KillhouseBounds", new Vector3(10f, 1f, 30f), new Vector3(14f, 6f, 36f), KillhousePhase.LeaveArea);

            // The window already exists on RangeUI; it is fetched by field name and then given its
            // title, its mode buttons and its leave button.
            KillhouseTypeSelectionWindow window = Make.Get<KillhouseTypeSelectionWindow>(RangeUI, "killhouseTypeSelectionWindow");
            Make.Text("Title", window.transform, "GAME_UI/L_SELECT_GAME_MODE");
            // ModeButtons gets one entry per mode: an object name, a label term and the
            // KillhouseMode. The lambda picks the handler that each button calls, and the buttons
            // made are stored in selectionButtons.
            Make.Set(window, "selectionButtons", ModeButtons<KillhouseTypeSelectionButton>(window.transform, b => b.SelectMode,
                ("KillhouseRandom", "CQB/B_RANDOM_TARGETS", KillhouseMode.RandomCivilsAndTargets), ("KillhouseStatic", "CQB/B_STATIC_TARGETS", KillhouseMode.StaticCivilsAndTargets)));
            Make.Button("LeaveKillhouse", window.transform, "GAME_UI/L_LEAVE_TABLE", window.LeaveKillhouse);
        }
    }
}
