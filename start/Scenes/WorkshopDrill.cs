// The bench drill (DrillOps on its MachineWorkspace): the quill with the bit (ReplaceBit), the elevation lever (held),
// its lock and the power switch, the precision control (AdvancedControl), the workpiece on its slide between the holes'
// points (MoveBetweenPoints) and the holes that the bit cuts (Cut); its operation, the AK receiver's modification, is
// registered with the drill as its code does.
using System.Collections.Generic;
using EPOOutline;
using UnityEngine;
using Workspaces;
using static Workspaces.MachineOperations;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the bench drill around the point o; every position below is o plus an offset, in
        /// world space.
        /// </summary>
        private static void BuildDrill(Vector3 o)
        {
            // GameType finds MachineWorkspace by its full name. The workspace is then fetched
            // through its Workspace base type, and its collider is resized to the drill's body.
            GameObject go = Fixture("BenchDrill", null, o + new Vector3(0f, 1f, 0.1f), 1f, MachineLayer, typeof(Outlinable), GameType("Workspaces.MachineWorkspace"));
            go.GetComponent<BoxCollider>().size = new Vector3(0.5f, 0.9f, 0.5f);
            Workspace bench = go.GetComponent<Workspace>();
            Transform t = bench.transform;
            bench.NameKey = bench.workspaceNameLocalizationKey = "Workspace/DRILL";
            bench.workspaceIcon = GameData.BlankSprite;
            bench.InteractionLocator = Place("DrillPlace", o + new Vector3(0f, 1.1f, 0f), t);
            bench.mHelpSet = HelpPages(go, "Help/DRILL");
            // The DrillOps machine sits at the bench's own point and becomes the bench's
            // operations. Make.Set below also hands the bench to the drill, so each refers to the
            // other.
            MachineOperations drill = Machine(GameType("Workspaces.DrillOps"), "Drill", o + new Vector3(0f, 1f, 0.1f), "DRILL");
            bench.mOperations = drill;

            // The quill slides between the heights 1.3 and 1.15 above o, a travel of 0.15. The
            // elevation lever drives it, and the precision control focuses on it.
            FreeSlide quill = Slideway<FreeSlide>("DrillQuill", t, o + new Vector3(0f, 1.3f, 0.1f), o + new Vector3(0f, 1.15f, 0.1f));
            MachineControl elevation = Handle("DrillLever", t, o + new Vector3(0.2f, 1.2f, -0.15f), true, false, quill);
            MachineControl power = Handle("DrillPower", t, o + new Vector3(-0.2f, 1.1f, -0.15f), false, false, Spinner<FreeRotate>("DrillSwitch", t, o + new Vector3(-0.2f, 1.1f, -0.1f)));
            AdvancedControl advanced = Make.Go<AdvancedControl>("PrecisionControl", t);
            advanced.mControl = elevation;
            advanced.FocusTarget = quill.transform;

            GameObject receiver = Visible(Make.Go("Receiver", t, typeof(Outlinable)), "Steel");
            receiver.transform.position = o + new Vector3(-0.1f, 1.05f, 0.1f);
            MoveBetweenPoints slide = Make.Go<MoveBetweenPoints>("ReceiverSlide", t);
            slide.ObjToMove = receiver;
            slide.ObjOutline = receiver.GetComponent<Outlinable>();
            // Four points lie 0.05 apart along x, starting at the receiver's spot, so
            // ReceiverPoint3 lies 0.15 beyond ReceiverPoint0.
            for (int i = 0; i < 4; i++)
                slide.Points.Add(Place("ReceiverPoint" + i, receiver.transform.position + new Vector3(0.05f * i, 0f, 0f), t));

            // The bit hangs under the quill so that it moves with it. It is given the power and
            // elevation controls, plus the broken bit and the spares, both of which start
            // inactive.
            ReplaceBit bit = Make.Go<ReplaceBit>("Bit", quill.transform);
            GameObject brokenBit = Make.Go("BrokenBit", t, typeof(Outlinable));
            GameObject spares = Make.Go("SpareBits", t);
            brokenBit.SetActive(false);
            spares.SetActive(false);
            bit.DrillRenderer = Visible(Make.Go("BitMesh", bit.transform), "Bit").GetComponent<Renderer>();
            bit.DrillTransform = bit.DrillRenderer.transform;
            bit.PowerBtn = power;
            bit.ElevationCtrl = elevation;
            bit.BrokenBitObj = brokenBit;
            bit.BrokenBitInteraction = spares;
            bit.BrokenBitOutline = brokenBit.GetComponent<Outlinable>();

            List<GameObject> covers = new List<GameObject>();
            List<Cut> cuts = new List<Cut>();
            // Holes are made only at points 1 and 2, and each hole gets its point's index as
            // mMoverID. For example, Hole1 sits at ReceiverPoint1, the receiver's spot plus 0.05
            // along x. Each hole's cover goes into the list that the Holes object deactivates.
            for (int i = 1; i <= 2; i++)
            {
                Cut cut = Make.Go<Cut>("Hole" + i, receiver.transform);
                cut.transform.position = slide.Points[i].position;
                cut.mParticleCtrl = Sparks("Chips", cut.transform);
                cut.mControllable = quill;
                cut.mMover = slide;
                cut.mMoverID = i;
                cut.HoleCoverRenderer = Visible(Make.Go("Cover", cut.transform), "Steel").GetComponent<Renderer>();
                cut.XRenderer = Make.Go<SpriteRenderer>("Mark", cut.transform);
                cut.XMark = cut.XDrilledthrough = GameData.BlankSprite;
                cut.mReplaceBit = bit;
                covers.Add(cut.HoleCoverRenderer.gameObject);
                cuts.Add(cut);
            }
            DeactivateObjects holes = Make.Go<DeactivateObjects>("Holes", receiver.transform);
            holes.Objects = covers;

            // Hands the drill its controls, the bench, the quill, a lock lever and the receiver's
            // operation. Make.Set returns its target, which is why the ModifyPart can be built
            // inline.
            Make.Set(drill, "ElevationControl", elevation, "PowerBtn", power, "DrillAdvanced", advanced, "DrillWorkspace", bench, "Drill", quill,
                "ElevationLock", Handle("DrillLock", t, o + new Vector3(0.2f, 1.1f, -0.15f), false, false, Spinner<FreeRotate>("LockLever", t, o + new Vector3(0.2f, 1.1f, -0.1f))),
                "ModifyAKReceiver", Make.Set(new ModifyPart { WorkPiece = receiver }, "LocKeyName", "Workspace/L_DRILL_RECEIVER"),
                "AKReceiverMove", slide, "AKReceiverHoles", holes, "AKReceiverCuts", cuts.ToArray());
            // The piece clone stands at the receiver's spot, under the receiver.
            drill.mIPC = PieceClone<InteractivePartClone>("DrillPiece", receiver.transform, receiver.transform.position);
        }
    }
}
