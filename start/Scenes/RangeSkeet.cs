// The ShootingRange scene's skeet field, west of the start: the high house and the low house at the ends of the field
// and the trap house in it (SkeetLauncher each), the seven competitive stations on the arc between the houses and the
// trap station (SkeetPosition, a waypoint each), the board that opens the game's selection window (SkeetBoardActivator),
// the zones whose leaving warns and then ends the game (SkeetArea), the disc (SkeetTarget, broken by a hit through
// HitToEvent) and its fragments, the game (SkeetGameController: the volleys of each station, the stations' names), and
// the range UI's skeet windows (the selection, the station and hits, the competitive result with retry).
using System.Collections.Generic;
using System.Reflection;
using Controllers;
using I2.Loc;
using Shooting;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UserInterface;

namespace Start
{
    public static partial class Scenes
    {
        static partial void BuildRangeSkeet()
        {
            GameObject field = Block("SkeetField", null, "Ground", new Vector3(-40f, -0.5f, 10f), new Vector3(60f, 1f, 50f));
            field.AddComponent<Terrain>();
            Make.Go("Discs", null);
            Make.Go("DiscFragments", null);

            // The clay disc: a hit breaks it (HitToEvent calls CrushDisk), its flight is DiscFlight's. Its hit box (0.6 m) is
            // wider than a clay: the shot's eight pellets in their 3° cone would seldom find an 11 cm disc at 15 m or more.
            GameObject disc = Make.Prefab("Disc", typeof(BoxCollider), typeof(Rigidbody), typeof(MeshRenderer), typeof(SkeetTarget), typeof(HitToEvent), typeof(DiscFlight));
            disc.GetComponent<BoxCollider>().size = new Vector3(0.6f, 0.2f, 0.6f);
            // Clay, as the bullet marks know it: a hit throws up the rock's splash and leaves no mark on a disc that breaks.
            disc.tag = "Rock";
            disc.GetComponent<HitToEvent>().mEvent = new UnityEngine.Events.UnityEvent();
            GameObject crushed = Make.Prefab("CrushedDisc");
            for (int i = 0; i < 3; i++)
                Make.Go("Fragment" + i, crushed.transform, typeof(Rigidbody), typeof(MeshRenderer));
            Make.Set(disc.GetComponent<SkeetTarget>(), "rigid", disc.GetComponent<Rigidbody>(), "mesh", disc.GetComponent<MeshRenderer>(), "trans", disc.transform,
                "CrushedDisk", crushed);
            disc.GetComponent<DiscFlight>().ground = field.GetComponent<Collider>();

            // The launchers: the houses throw across the field toward each other, the trap house at random away from the trap station.
            SkeetLauncher Launcher(string name, SkeetShootType type, Vector3 position, Vector3 euler)
            {
                SkeetLauncher launcher = Make.Go<SkeetLauncher>(name);
                launcher.transform.position = position;
                launcher.transform.rotation = Quaternion.Euler(euler);
                return Make.Set(launcher, "shootType", type, "trans", launcher.transform);
            }
            List<SkeetLauncher> launchers = new List<SkeetLauncher> { Launcher("HighHouse", SkeetShootType.high, new Vector3(-58f, 3f, 15f), new Vector3(-25f, 84f, 0f)),
                Launcher("LowHouse", SkeetShootType.low, new Vector3(-22f, 1f, 15f), new Vector3(-20f, -84f, 0f)), Launcher("TrapHouse", SkeetShootType.medium, new Vector3(-36f, 0.5f, 5f), new Vector3(-35f, 40f, 0f)) };

            // Stations 0-6 on the arc (each throws its singles, high then low, and the two at either end a double), 7 the trap station.
            List<SkeetPosition> positions = new List<SkeetPosition>();
            List<CompetitiveSkeetPhase> phases = new List<CompetitiveSkeetPhase>();
            List<SkeetPositionDisplayData> names = new List<SkeetPositionDisplayData>();
            for (int i = 0; i < 8; i++)
            {
                float angle = (180f - 30f * i) * Mathf.Deg2Rad;
                Vector3 place = i == 7 ? new Vector3(-40f, 1f, 0f) : new Vector3(-40f + 18f * (float)System.Math.Cos(angle), 1f, i % 6 == 0 ? 13f : 15f - 18f * (float)System.Math.Sin(angle));
                SkeetPosition position = Make.Go<SkeetPosition>("SkeetStation" + i);
                positions.Add(Make.Set(position, "phaseIndex", i, "positionWaypoint", Waypoint("SkeetStation" + i + "Waypoint", place)));
                string key = i == 7 ? "ShootingRange/TRAP_STATION" : "ShootingRange/SKEET_STATION";
                names.Add(Make.Set(new SkeetPositionDisplayData(), "name", position.name, "positionNameLocKey", key, "positionDescriptionLocKey", key + "_DESC"));
                if (i == 7)
                    continue;
                List<CompetitiveSkeetPhaseData> volleys = new List<CompetitiveSkeetPhaseData> { new CompetitiveSkeetPhaseData(SkeetShootMode.single, new List<SkeetShootType> { SkeetShootType.high }),
                    new CompetitiveSkeetPhaseData(SkeetShootMode.single, new List<SkeetShootType> { SkeetShootType.low }) };
                if (i < 2 || i > 4)
                    volleys.Add(new CompetitiveSkeetPhaseData(SkeetShootMode.dublet, new List<SkeetShootType> { SkeetShootType.high, SkeetShootType.low }));
                phases.Add(new CompetitiveSkeetPhase(volleys, i));
            }

            SkeetGameController game = Make.Go<SkeetGameController>("SkeetGame");
            game.discTargetPrefab = disc;
            game.speed = 15f;
            game.discsDestroyedParent = GameObject.Find("DiscFragments").transform;
            Make.Set(game, "discsParent", GameObject.Find("Discs").transform, "competitiveSkeetPhases", phases, "skeetPositionData", names, "playerSkeetPositions", positions,
                "discLaunchers", launchers, "skeetTrapWindowNameLocKey", "ShootingRange/TRAP_SKEET", "skeetTrapWindowDescriptionLocKey", "ShootingRange/TRAP_SKEET_DESC",
                "skeetCompetitiveWindowNameLocKey", "ShootingRange/COMPETITIVE_SKEET", "skeetCompetitiveWindowDescriptionLocKey", "ShootingRange/COMPETITIVE_SKEET_DESC");
            Board<SkeetBoardActivator>("SkeetBoard", new Vector3(-40f, 1f, 1.5f), "ShootingRange/SKEET");
            Area<SkeetArea>("SkeetZone", new Vector3(-40f, 1f, 6f), new Vector3(44f, 6f, 26f), SkeetMainPhase.LeavingSkeetArea);
            Area<SkeetArea>("SkeetBounds", new Vector3(-40f, 1f, 6f), new Vector3(52f, 6f, 34f), SkeetMainPhase.LeaveSkeetArea);

            ShootingRangeUI ui = RangeUI;
            SkeetTypeSelectionWindow window = Make.Get<SkeetTypeSelectionWindow>(ui, "skeetTypeSelectionWindow");
            Make.Text("Title", window.transform, "GAME_UI/L_SKEET_SELECTION_WINDOW_HEADER");
            ToggleGroup modes = ModeToggles(window.transform, out List<Toggle> toggles, "SkeetTrap", "SkeetCompetitive");
            SkeetTypeSelectionButton[] buttons = new SkeetTypeSelectionButton[toggles.Count];
            for (int i = 0; i < toggles.Count; i++)
            {
                SkeetTypeSelectionButton button = buttons[i] = Make.Set(toggles[i].gameObject.AddComponent<SkeetTypeSelectionButton>(), "mode", i == 0 ? SkeetMode.TrapSkeet : SkeetMode.CompetitiveSkeet,
                    "toggleButton", toggles[i], "toggleOutline", toggles[i].GetComponent<Image>());
                toggles[i].onValueChanged.AddListener(on => button.SelectMode());
            }
            Make.Set(window, "selectionButtons", buttons, "shootingModesGroup", modes, "showGunsButtons", GunToggles(window.transform, out ToggleGroup guns), "activeGunsGroup", guns,
                "startGameButton", Make.Button("StartSkeet", window.transform, "ShootingRange/B_START_GAME", window.StartSkeet).gameObject);
            Make.Button("LeaveSkeet", window.transform, "GAME_UI/L_LEAVE_TABLE", window.LeaveSkeet);

            SkeetPositionInfo info = Make.Get<SkeetPositionInfo>(ui, "skeetPositionInfo");
            Make.Text("StationLabel", info.transform, "ShootingRange/L_SKEET_STATION");
            TextMeshProUGUI station = Make.Text("Station", info.transform);
            Make.Text("HitsLabel", info.transform, "ShootingRange/L_SKEET_HITS");
            Make.Set(info, "currentPosition", station, "totalHits", Make.Text("Hits", info.transform));

            // The result: a row per station (its number, and a mark per volley: hit or missed), the hits of the discs, retry or end.
            SkeetResultWindow result = Make.Get<SkeetResultWindow>(ui, "skeetResultWindow");
            Make.Text("Title", result.transform, "ShootingRange/L_SKEET_RESULT");
            SkeetResultDisplay[] rows = new SkeetResultDisplay[7];
            for (int i = 0; i < rows.Length; i++)
            {
                SkeetResultDisplay row = rows[i] = Make.UI<SkeetResultDisplay>("Station" + (i + 1), result.transform);
                TextMeshProUGUI label = Make.Text("Round", row.transform, "ShootingRange/L_SKEET_ROUND");
                Make.Set(row, "roundParam", label.gameObject.AddComponent<LocalizationParamsManager>(), "markerHit", GameData.BlankSprite, "markerMiss", GameData.BlankSprite);
                foreach (string mark in new[] { "markSingleHigh", "markSingleLow", "markDoubleHigh", "markDoubleLow" })
                    Make.Set(row, mark, Make.UI<Image>(mark, row.transform));
            }
            Make.Set(result, "result", Make.Text("Result", result.transform), "displays", rows);
            Make.Button("RetrySkeet", result.transform, "ShootingRange/B_RETRY", result.RetryCompetitiveSkeet);
            Make.Button("EndSkeet", result.transform, "ShootingRange/B_END_GAME", result.EndCompetitiveSkeet);
        }
    }

    /// <summary>The flight of a thrown disc, which the engine's physics would make and its stand-in doesn't: each fixed
    /// step the disc moves by its Rigidbody's velocity, bent by gravity (no drag, no spin), until it comes down on the
    /// field, where it gets the collision message that the engine would send (SkeetTarget takes the disc out).</summary>
    public class DiscFlight : MonoBehaviour
    {
        private static readonly MethodInfo Landed = typeof(SkeetTarget).GetMethod("OnCollisionEnter", BindingFlags.Instance | BindingFlags.NonPublic);
        public Collider ground;
        private Rigidbody body;

        private void Awake()
        {
            body = GetComponent<Rigidbody>();
            // The disc's HitToEvent breaks this disc, as the prefab's persistent listener does in each copy.
            GetComponent<HitToEvent>().mEvent.AddListener(GetComponent<SkeetTarget>().CrushDisk);
        }

        private void FixedUpdate()
        {
            body.velocity += Physics.gravity * Time.deltaTime;
            transform.position += body.velocity * Time.deltaTime;
            if (transform.position.y < ground.bounds.max.y)
                Landed.Invoke(GetComponent<SkeetTarget>(), new object[] { new Collision { collider = ground } });
        }
    }
}
