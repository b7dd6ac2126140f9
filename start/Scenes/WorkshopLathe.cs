// The lathe (LatheOps): its bed, the headstock with the spindle, the chuck and the part's clone, the carriage with the
// cross slide, the compound and the tool post holding the cutters, the tailstock, the handles that move them (click or
// hold), the file, sandpaper and lapping tool on its tray; and its one fix: the pistol's dinged barrel crown, set in the
// chuck, the cross slide fed, the crown cut, then filed by hand, step by step; and its one modification: the shotgun's
// barrel threaded for chokes in the same steps, without the file.
using System.Collections.Generic;
using EPOOutline;
using UnityEngine;
using Workspaces;
using static Workspaces.MachineOperations;

namespace Start
{
    public static partial class Scenes
    {
        private static void BuildLathe(Vector3 o)
        {
            // Builds the lathe around o. Machine hands back the general operations type, which is
            // cast here to LatheOps.
            LatheOps lathe = (LatheOps)Machine(typeof(LatheOps), "Lathe", o + new Vector3(0f, 0.85f, 0.1f), "LATHE", new Vector3(1.4f, 0.2f, 0.4f));
            Transform t = lathe.transform;

            ContinuousRotation spindle = Spinner<ContinuousRotation>("Spindle", t, o + new Vector3(-0.45f, 1.1f, 0.1f));
            spindle.MaxRotSpeed = new Vector3(360f, 0f, 0f);
            // The part's clone is a child of the spindle, so it turns with the spindle. The same
            // clone later becomes the machine's mIPC and partClone and fixes the tools' touch
            // point.
            LathePartClone piece = PieceClone<LathePartClone>("LathePiece", spindle.transform, spindle.transform.position);
            Chuck chuck = Spinner<Chuck>("ChuckJaws", t, o + new Vector3(-0.38f, 1.1f, 0.1f));
            Transform jaw = Make.Go("Jaw", chuck.transform).transform;
            // The chuck has a single jaw. Its open place is 0.03 above the jaw's starting spot,
            // and its closed place is that spot itself.
            chuck.Jaws = new List<Chuck.ChuckJaw> { new Chuck.ChuckJaw { Jaw = jaw, Open = Place("JawOpen", jaw.position + new Vector3(0f, 0.03f, 0f), chuck.transform), Closed = Place("JawClosed", jaw.position, chuck.transform) } };

            FreeSlide carriage = Slideway<FreeSlide>("Carriage", t, o + new Vector3(0.1f, 1f, 0.1f), o + new Vector3(-0.2f, 1f, 0.1f));
            FreeSlide cross = Slideway<FreeSlide>("CrossSlide", t, o + new Vector3(0f, 1.05f, 0f), o + new Vector3(0f, 1.05f, 0.15f));
            LimitedSlide compound = Slideway<LimitedSlide>("Compound", t, o + new Vector3(0.05f, 1.1f, 0f), o + new Vector3(-0.05f, 1.1f, 0f));
            // Unlike the other slides, the compound is a LimitedSlide bound to the cross slide.
            compound.LimitedBy = cross;
            FreeSlide quill = Slideway<FreeSlide>("Quill", t, o + new Vector3(0.5f, 1.1f, 0.1f), o + new Vector3(0.35f, 1.1f, 0.1f));
            FreeRotate turret = Spinner<FreeRotate>("Turret", t, o + new Vector3(0.05f, 1.15f, 0.1f));
            FreeRotate lockLever = Spinner<FreeRotate>("LockLever", t, o + new Vector3(0.1f, 1.2f, 0f));
            FreeRotate lever = Spinner<FreeRotate>("Lever", t, o + new Vector3(-0.6f, 1.05f, -0.1f));
            ContinuousMovement motor = Spinner<ContinuousMovement>("Motor", t, o + new Vector3(-0.6f, 0.8f, 0.2f));
            motor.Move = new Vector3(0f, 0.002f, 0f);

            // Each handle is tied to what it moves. The apron moves the carriage, which a Valve
            // found by name also takes as its Boss; the cross and compound feeds move their
            // slides; the tailstock wheel moves the quill.
            lathe.Apron = Handle("ApronWheel", t, o + new Vector3(0.3f, 0.95f, -0.15f), false, true, carriage);
            Make.Set(lathe.Apron.gameObject.AddComponent(GameType("Workspaces.Valve")), "Boss", carriage);
            lathe.SideFeed = Handle("CrossFeed", t, o + new Vector3(0.05f, 1f, -0.15f), true, true, cross);
            lathe.UpperFeed = Handle("CompoundFeed", t, o + new Vector3(0.15f, 1f, -0.15f), true, true, compound);
            lathe.Rear = Handle("TailstockWheel", t, o + new Vector3(0.65f, 1f, -0.15f), true, true, quill);
            // The spindle lever drives three things at once: the lever itself, the spindle and the
            // motor.
            lathe.RotControl = Handle("SpindleLever", t, o + new Vector3(-0.6f, 1f, -0.15f), false, true, lever, spindle, motor);
            lathe.Chuck = Handle("ChuckKey", t, o + new Vector3(-0.55f, 1.25f, 0f), false, true, chuck);
            lathe.ToolPost = Handle("ToolPost", t, o + new Vector3(0.05f, 1.2f, 0.05f), false, true, turret);
            lathe.ToolPostLock = Handle("ToolPostLock", t, o + new Vector3(0.12f, 1.25f, 0f), false, true, lockLever);
            SwitchBetweenObjects cutters = Make.Go<SwitchBetweenObjects>("Cutters", t);
            lathe.ShearCutter = Make.Go("ShearCutter", turret.transform, typeof(Outlinable), typeof(Switchable)).GetComponent<Switchable>();
            lathe.DivideCutter = Make.Go("DivideCutter", turret.transform, typeof(Outlinable), typeof(Switchable)).GetComponent<Switchable>();
            // Both cutters share a single SwitchBetweenObjects as their boss.
            lathe.ShearCutter.mBoss = lathe.DivideCutter.mBoss = cutters;

            lathe.ShavingParticles = Make.Go<ParticleSystem>("Shavings", t);
            lathe.DustParticles = Make.Go<ParticleSystem>("Dust", t);
            // Makes a cutting tool of the given type, with a Tip child that marks where its
            // particles appear.
            LatheKnife Cutter(string name, Transform on, LatheKnifeType type)
            {
                LatheKnife knife = Make.Go<LatheKnife>(name, on);
                return Make.Set(knife, "knifeType", type, "particlesPosition", Make.Go("Tip", knife.transform).transform);
            }
            GameObject drillChuck = Make.Go("DrillChuck", quill.transform);
            // The crowning and threading tools sit on the turret, and the center drill sits on the
            // tailstock quill; the drill chuck is the extra object for drill knives. The knives
            // initializer adds to a list the class already holds, because collection initializers
            // call Add.
            Make.Set(lathe, "latheKnifes", new List<LatheKnife> { Cutter("CrowningTool", turret.transform, LatheKnifeType.barrelCrowning), Cutter("ThreadingTool", turret.transform, LatheKnifeType.barrelThreading) },
                "latheDrills", new List<LatheKnife> { Cutter("CenterDrill", quill.transform, LatheKnifeType.drill) },
                "extraObjectForSomeKnives", new LatheOps.ExtraObjectForKnives { gameObject = drillChuck, knives = { LatheKnifeType.drill } },
                "partClone", piece, "transparentMaterial", Paint("Transparent"), "reactionArea", ReactionArea(lathe));
            lathe.mIPC = piece;
            lathe.toolsTouchPoint = Place("ToolsTouchPoint", piece.transform.position, t);

            // The hand tools on the tray: each works the part from its place by the chuck.
            T TrayTool<T>(string name, float x) where T : Workspaces.HandTool
            {
                // Each tray tool is a small fixture at height 0.97. Its working and touch places
                // are offset from the clone toward minus z: 0.05 and 0.03 above, 0.06 and 0.04
                // out. LatheFile's key becomes Workspace/LATHEFILE.
                T tool = Fixture(name, t, o + new Vector3(x, 0.97f, -0.2f), 0.05f, ToolLayer, typeof(Outlinable), typeof(T)).GetComponent<T>();
                tool.NameKey = "Workspace/" + name.ToUpperInvariant();
                tool.WorkingSegment = Visible(Make.Go("Segment", tool.transform), "Tool").transform;
                tool.LocatorWorking = Place(name + "Working", piece.transform.position + new Vector3(0f, 0.05f, -0.06f), t);
                tool.LocatorTouch = Place(name + "Touch", piece.transform.position + new Vector3(0f, 0.03f, -0.04f), t);
                return tool;
            }
            // The tray's tools sit 0.1 apart along x, from 0.45 to 0.65.
            lathe.File = TrayTool<FileForLathe>("LatheFile", 0.45f);
            lathe.SandP = TrayTool<SandPaper>("LatheSandPaper", 0.55f);
            lathe.LappingT = TrayTool<LappingTool>("LappingTool", 0.65f);

            // The fix: the crown is faced with the crowning tool, then filed.
            LatheOperationStepDetails Step(string key, LatheProcedureType type, LatheElement element = LatheElement.none, float target = 0f, LatheTool tool = LatheTool.none)
                => new LatheOperationStepDetails { stepLocKey = "Workspace/L_QUEST_LATHE_" + key, stepType = type, element = element, target = target, min = 0f, max = 1f, tool = tool };
            // Step gives every phase the range 0 to 1 and a key under Workspace/L_QUEST_LATHE_.
            // For example, Step("TURN_ON", setMachineControl, rotControl, 1f) yields the key
            // Workspace/L_QUEST_LATHE_TURN_ON with target 1; an omitted element or tool defaults
            // to none, and an omitted target to 0. The fix itself works on the pistol's barrel
            // template.
            OpDetails barrel = Make.Set(new OpDetails { PartTemplate = GameData.PartTemplate(GameData.Pistol, "barrel") }, "LocKeyName", "Workspace/L_LATHE_FIX_CROWN");
            // The loop runs in this order: set the part, close the chuck, turn on, feed the cross
            // slide, cut, turn off, pick the file, use it. The fix is tied to the dinged-crown
            // damage and needs the crowning knife.
            FixPartSet crown = new FixPartSet
            {
                FixesSpecialDamage = ExtraProperty.BarrelMuzzleCrownDinged, requiredKnife = LatheKnifeType.barrelCrowning, requiredDrill = LatheKnifeType.grip,
                Details = new List<OpDetails> { barrel },
                fixProcedureLoop = new List<LatheOperationStepDetails>
                {
                    Step("SET_PART", LatheProcedureType.setPart), Step("CLOSE_CHUCK", LatheProcedureType.setMachineControl, LatheElement.chuck),
                    Step("TURN_ON", LatheProcedureType.setMachineControl, LatheElement.rotControl, 1f), Step("FEED_CROSS_SLIDE", LatheProcedureType.setMachineControl, LatheElement.sideFeed, 1f),
                    Step("CUTTING", LatheProcedureType.cutting), Step("TURN_OFF", LatheProcedureType.setMachineControl, LatheElement.rotControl),
                    Step("PICK_FILE", LatheProcedureType.selectTool, tool: LatheTool.file), Step("USE_FILE", LatheProcedureType.none),
                },
            };
            // The fix is registered with its name, title and description keys.
            lathe.fixingOperations.Add(Make.Set(crown, "fixName", "Crown", "LocKeyName", "Workspace/L_LATHE_FIX_CROWN", "LocKeyDescription", "Workspace/L_LATHE_FIX_CROWN_DESC"));

            // The modification: the shotgun's barrel threaded for chokes with the threading tool, in the fix's steps up to the cut's end.
            ModifyPart choke = Make.Set(new ModifyPart { OriginalTemplate = GameData.PartTemplate(GameData.Shotgun, "barrel"), SwapForTemplate = GameData.ShotgunChokeBarrel },
                "LocKeyName", "Workspace/L_LATHE_MODIFY_CHOKE", "LocKeyDescription", "Workspace/L_LATHE_MODIFY_CHOKE_DESC");
            // The choke modification swaps the shotgun's barrel template for the choke barrel. Its
            // steps are the fix's first six, index 0 to 5, from SET_PART to TURN_OFF, so the two
            // file steps are left out, and the threading knife takes the crowning knife's place.
            lathe.modificationOperations.Add(new LathePartModification { modifyPart = choke, opDetails = new OpDetails { PartTemplate = choke.OriginalTemplate },
                knife = LatheKnifeType.barrelThreading, procedureSteps = crown.fixProcedureLoop.GetRange(0, 6) });
        }
    }
}
