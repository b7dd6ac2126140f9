// The CNC mill (CNCOps): its enclosure with the doors and their button, the control panel (or, until it is replaced, the
// broken one, with the new panel that the mail's delivery brings), the vise, the mill head whose animation mills the
// block (the animator's Mill states end in the workspace's OnAnimationComplete), the block of steel or aluminium, its
// half that is turned over on its lift, the block that the cutter shapes as it mills (ShapeableMillBlock), the milled
// part's clone and the tray that collects it; it makes a steel or an aluminium part for its cost, and modifies the
// shotgun's trigger group (the part's copy put in the vise and taken out).
using System.Collections.Generic;
using EPOOutline;
using Helpers;
using UnityEngine;
using Workspaces;
using static Workspaces.MachineOperations;

namespace Start
{
    public static partial class Scenes
    {
        private static void BuildCNC(Vector3 o)
        {
            MachineOperations cnc = Machine(GameType("Workspaces.CNCOps"), "CNC", o + new Vector3(0f, 1f, 0.2f), "CNC", new Vector3(1.2f, 0.5f, 0.5f));
            Transform t = cnc.transform;
            cnc.supportedSubstances = new List<Substance> { Substance.steel, Substance.aluminium };

            // The doors and their button, under the control panel.
            CNCControlPanel panel = Element<CNCControlPanel>(Fixture("CNCPanel", t, o + new Vector3(0.5f, 1.3f, -0.1f), 0.08f, HandleLayer, typeof(Outlinable)));
            FreeSlide doors = Slideway<FreeSlide>("Doors", t, o + new Vector3(0f, 1.05f, -0.06f), o + new Vector3(0.55f, 1.05f, -0.06f));
            panel.doorsButton = Handle("CNCDoorButton", panel.transform, o + new Vector3(0.5f, 1.15f, -0.1f), false, true, doors);
            Make.Set(panel, "doorsInteractable", panel.doorsButton.GetComponent<MachineInteractableElement>());
            GameObject broken = Fixture("BrokenCNCPanel", t, panel.transform.position, 0.08f, HandleLayer, typeof(Outlinable), typeof(ReplaceableControlPanel));
            ReplaceableControlPanel replaceable = broken.GetComponent<ReplaceableControlPanel>();
            GameObject newPanel = Fixture("NewCNCPanel", null, o + new Vector3(0.9f, 1f, -0.3f), 0.08f, ToolLayer, typeof(Rigidbody), typeof(Outlinable), typeof(MonoHighlightable), typeof(Item));
            replaceable.newControlPanel = newPanel.GetComponent<Item>();
            replaceable.newControlPanelHighlight = Make.Set(newPanel.GetComponent<MonoHighlightable>(), "mOutline", newPanel.GetComponent<Outlinable>());
            Make.Set(replaceable, "ControlPanelIcon", GameData.BlankSprite);

            // The vise's jaws close on the block; the block, its half on the lift and the milled part inside the doors.
            FreeSlide back = Slideway<FreeSlide>("ViseBackJaw", t, o + new Vector3(-0.1f, 1.05f, 0.2f), o + new Vector3(-0.15f, 1.05f, 0.2f));
            FreeSlide front = Slideway<FreeSlide>("ViseFrontJaw", t, o + new Vector3(0.1f, 1.05f, 0.2f), o + new Vector3(0.15f, 1.05f, 0.2f));
            MachineControl vise = Handle("CNCVise", t, o + new Vector3(-0.3f, 1.05f, -0.1f), false, true, back, front);
            GameObject creator = Make.Go("PartsCreator", t);
            Material transparent = Paint("Transparent"), aluminium = Paint("Aluminium"), steel = Paint("Steel");
            MetalBlock MillStock(GameObject go, MachineControl control)
            {
                MetalBlock block = Element<MetalBlock>(Visible(go, "Block"));
                return Make.Set(block, "blockRenderer", go.GetComponent<Renderer>(), "control", control, "transparentMat", transparent, "aluminumMat", aluminium, "steelMat", steel);
            }
            // The half block is lifted (its lift's handle), turned over (its own handle, worked by the machine) and put down.
            FreeSlide liftSlide = Slideway<FreeSlide>("Lift", creator.transform, o + new Vector3(0.25f, 1.1f, 0.2f), o + new Vector3(0.25f, 1.2f, 0.2f));
            MachineControl lift = Handle("HalfBlockLift", creator.transform, o + new Vector3(0.25f, 1.1f, 0.1f), false, false, liftSlide);
            FreeRotate turn = Spinner<FreeRotate>("Turn", liftSlide.transform, liftSlide.transform.position);
            turn.MaxRot = new Vector3(180f, 0f, 0f);
            MachineControl half = Handle("HalfBlock", liftSlide.transform, liftSlide.transform.position, false, false, turn);
            OriginToBounds origin = Make.Go<OriginToBounds>("MilledPartOrigin", turn.transform);
            origin.Child = Make.Go("Offset", origin.transform).transform;
            MillBlock mill = new MillBlock
            {
                metalBlock = MillStock(Fixture("MillStock", creator.transform, o + new Vector3(0f, 1.05f, 0.2f), 0.08f, HandleLayer, typeof(Outlinable)), null),
                halfMetalBlock = MillStock(half.gameObject, half),
                halfMetalBlockSlide = MillStock(lift.gameObject, lift),
                mIPC = PieceClone<InteractivePartClone>("MilledPart", origin.Child, turn.transform.position),
                ViseBackMin = back.MinLocator, ViseBackMax = back.MaxLocator, ViseFrontMin = front.MinLocator, ViseFrontMax = front.MaxLocator,
            };
            Make.Set(mill, "originToBounds", origin);

            // The mill head: the trigger starts its milling animation, which calls back when it ends.
            GameObject head = Make.Go("MillHead", t, typeof(Animator), typeof(AnimateWorkspace));
            head.transform.position = o + new Vector3(0f, 1.3f, 0.2f);
            Animator animator = head.GetComponent<Animator>();
            animator.SetDefaultState("Idle");
            foreach (string state in new[] { "MillCreate", "MillModify" })
            {
                animator.AddTransition(state, state);
                animator.SetStateLength(state, 4f, "Idle");
                animator.AddEvent(state, 1f, "OnAnimationComplete");
            }

            // The block that the cutter shapes while a new part is milled: the head's milling animation turns the shaping on
            // as it starts and off as it ends (its events, through the head's MethodToAnimationEvent). The shaping takes the
            // block's vertices as world points: the block stands at the world's origin, its mesh where the stock is, and the
            // cutter (just below the top, reaching its corners) lowers the top's corners, the only ones that it may shape.
            GameObject shaped = Visible(Make.Go("ShapedBlock", creator.transform, typeof(MeshFilter), typeof(MeshRenderer)), "Block");
            shaped.transform.position = Vector3.zero;
            Vector3 stock = o + new Vector3(0f, 1.05f, 0.2f);
            Vector3[] corners = new Vector3[8];
            Color32[] cut = new Color32[8];
            for (int i = 0; i < 8; i++)
            {
                corners[i] = stock + new Vector3((i & 1) == 0 ? -0.04f : 0.04f, (i & 2) == 0 ? -0.04f : 0.04f, (i & 4) == 0 ? -0.04f : 0.04f);
                cut[i] = new Color32(0, (byte)((i & 2) == 0 ? 0 : 255), 0, 255);
            }
            Mesh block = new Mesh { name = "MillBlock", vertices = corners, colors32 = cut,
                triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 } };
            block.RecalculateNormals();
            Component shapeable = Make.Set(shaped.AddComponent(GameType("CyriLin.ShapeableMillBlock")), "Reference", block, "DrillRadius", 0.06f,
                "DrillPoint", Place("Cutter", stock + new Vector3(0f, 0.02f, 0f), head.transform));
            System.Action<bool> shape = (System.Action<bool>)System.Delegate.CreateDelegate(typeof(System.Action<bool>), shapeable, "SetShapingActive");
            MethodToAnimationEvent shaping = head.AddComponent<MethodToAnimationEvent>();
            shaping.Method1Event = new UnityEngine.Events.UnityEvent();
            shaping.Method1Event.AddListener(() => shape(true));
            shaping.Method2Event = new UnityEngine.Events.UnityEvent();
            shaping.Method2Event.AddListener(() => shape(false));
            animator.AddEvent("MillCreate", 0f, "Method1");
            animator.AddEvent("MillCreate", 1f, "Method2");

            // The modification: the shotgun's trigger group, put in the vise (its clone's click event), milled lighter and taken out.
            CNCPartModification lighten = Make.Go<CNCPartModification>("TriggerModification", t);
            GameObject piece = Make.Go("TriggerInVise", lighten.transform, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider), typeof(Outlinable), typeof(EventOnClick), typeof(CNCOriginPart));
            piece.transform.position = o + new Vector3(0f, 1.05f, 0.2f);
            piece.layer = PartCloneLayer;
            lighten.mIPC = lighten.originPart = Make.Set(piece.GetComponent<CNCOriginPart>(), "InteractMCollider", piece.GetComponent<MeshCollider>(), "InteractMOutline", piece.GetComponent<Outlinable>(),
                "InteractMRenderer", piece.GetComponent<MeshRenderer>(), "InteractMFilter", piece.GetComponent<MeshFilter>(), "onClickEvent", piece.GetComponent<EventOnClick>());
            Make.Set(lighten, "minLocator", back.MinLocator, "maxLocator", back.MaxLocator, "frontViseMin", front.MinLocator, "frontViseMax", front.MaxLocator,
                "modifyPart", Make.Set(new ModifyPart { OriginalTemplate = GameData.PartTemplate(GameData.Shotgun, "trigger_group"), SwapForTemplate = GameData.ShotgunLightTrigger, WorkPiece = piece },
                    "LocKeyName", "Workspace/L_CNC_MODIFY_TRIGGER", "LocKeyDescription", "Workspace/L_CNC_MODIFY_TRIGGER_DESC"));

            CNCPartsCollector tray = Element<CNCPartsCollector>(Fixture("CNCTray", t, o + new Vector3(-0.45f, 0.95f, -0.15f), 0.08f, HandleLayer, typeof(Outlinable)));
            MakePart Milling(Substance s, int cost) => Make.Set(new MakePart { mSubstance = s, ProductionCost = cost }, "LocKeyName", "Workspace/L_MACHINE_OPERATION_CREATE_PART");
            Make.Set(cnc, "makePartData", new List<MakePart> { Milling(Substance.steel, 60), Milling(Substance.aluminium, 40) }, "partModifications", new List<CNCPartModification> { lighten },
                "mAnimatorCtrl", head.GetComponent<AnimateWorkspace>(), "MillingParticles", Sparks("MillingParticles", head.transform), "DustParticles", Sparks("MillingDust", head.transform),
                "DoorsCtrl", panel.doorsButton, "ViseCtrl", vise, "mIPCCollider", mill.mIPC.InteractMCollider, "viseMovingBack", back, "viseMovingFront", front,
                "PartsViseLocators", Make.Set(Make.Go<MachineLocators>("PartsViseLocators", t), "minLocator", back.MinLocator, "maxLocator", front.MinLocator),
                "partsCreator", creator, "reactionArea", ReactionArea(cnc), "MatTransparent", transparent, "MatAluBlock", aluminium, "MatSteelBlock", steel,
                "millBlocks", new List<MillBlock> { mill }, "PartsCollector", tray, "controlPanel", panel, "controlPanelCollider", panel.GetComponent<Collider>(),
                "brokenControlPanel", broken, "brokenControlPanelCollider", broken.GetComponent<Collider>(), "replaceableControlPanel", replaceable);
            cnc.mIPC = mill.mIPC;
        }
    }
}
