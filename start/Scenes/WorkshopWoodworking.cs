// The woodworking machine (WoodworkingOps): the table that the player works at (a workspace), the band saw with its
// lever, the wooden blank (WoodBlock) with the parts' template on it, the mark that the marker draws, the saw's cut and
// the rough part that it frees (a ShapeableMesh: its blend shape is the wood that the file takes off), the marker, the
// file and the sandpaper; it makes the shotgun's forend.
using System.Collections.Generic;
using Cinemachine;
using CyriLin;
using EPOOutline;
using UnityEngine;
using Workspaces;
using static Workspaces.MachineOperations;

namespace Start
{
    public static partial class Scenes
    {
        private static void BuildWoodworking(Vector3 o)
        {
            GameObject go = Fixture("WoodworkingTable", null, o + new Vector3(0f, 0.85f, 0.1f), 1f, MachineLayer, typeof(Outlinable), typeof(Workspace));
            go.GetComponent<BoxCollider>().size = new Vector3(1.2f, 0.1f, 0.5f);
            Workspace table = go.GetComponent<Workspace>();
            Transform t = table.transform;
            table.NameKey = table.workspaceNameLocalizationKey = "Workspace/WOODWORKING";
            table.workspaceIcon = GameData.BlankSprite;
            table.CVCCam = Make.Go<CinemachineVirtualCamera>("WoodworkingCamera", t);
            table.CTargetGroup = Make.Go<CinemachineTargetGroup>("WoodworkingTargets", t);
            table.InteractionLocator = Place("WorkPlace", o + new Vector3(0f, 1.2f, -0.55f), t);
            table.mHelpSet = HelpPages(go, "Help/WOODWORKING");
            WoodworkingOps ops = (WoodworkingOps)Machine(typeof(WoodworkingOps), "Woodworking", o + new Vector3(0f, 0.9f, 0.1f), "WOODWORKING");
            table.mOperations = ops;
            ops.mWorkspace = table;

            // The blank: the wood, the parts' template on it and the mark drawn on its face, the cut along its side.
            GameObject blank = Fixture("WoodBlock", t, o + new Vector3(-0.1f, 0.95f, -0.2f), 0.12f, HandleLayer, typeof(Outlinable), typeof(WoodBlock));
            WoodBlock block = blank.GetComponent<WoodBlock>();
            block.mOutline = blank.GetComponent<Outlinable>();
            block.WoodObj = Visible(Make.Go("Wood", blank.transform), "Wood");
            block.CutoutObj = Make.Go("PartsTemplate", block.WoodObj.transform, typeof(Outlinable));
            block.CutoutOutline = block.CutoutObj.GetComponent<Outlinable>();
            block.MarkerMarkMF = Make.Go<MeshFilter>("Mark", block.WoodObj.transform);
            block.MarkerMarkMF.transform.position = blank.transform.position + new Vector3(0f, 0f, -0.06f);
            block.MarkerMarkMF.sharedMesh = Cube(0.03f, new Vector3(1f, 1f, 0f));
            block.ToCutLocator = Place("ToCut", blank.transform.position, t);
            block.LocatorSawEdge = Place("SawEdge", o + new Vector3(0.5f, 0.95f, -0.1f), t);
            SawCut cut = Visible(Make.Go("Cut", block.WoodObj.transform, typeof(MeshRenderer), typeof(SawCut)), "Cut").GetComponent<SawCut>();
            cut.transform.position = blank.transform.position + new Vector3(0.06f, 0f, 0f);
            Make.Set(cut, "Path", new List<Transform> { Place("CutStart", cut.transform.position + new Vector3(0f, 0f, -0.06f), cut.transform), Place("CutEnd", cut.transform.position + new Vector3(0f, 0f, 0.06f), cut.transform) });
            block.Cuts = new List<SawCut> { cut };

            // The rough forend that the cut frees: filed to the part's shape, then sanded.
            GameObject forend = Visible(Make.Go("ForendBlank", t, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider), typeof(Outlinable), typeof(Controllers.ShaderCtrl), typeof(ShapeableMesh)), "Wood");
            forend.layer = PartCloneLayer;
            Mesh rough = Cube(0.02f, Vector3.one);
            rough.AddBlendShapeFrame("Rough", 100f, System.Array.ConvertAll(rough.vertices, v => v * 0.2f), new Vector3[8], new Vector3[8]);
            Make.Set(forend.GetComponent<ShapeableMesh>(), "Reference", rough);
            block.PartElements = new List<WoodBlock.PartComponents>
            {
                new WoodBlock.PartComponents
                {
                    mIOP = new InfoOnPart(GameData.PartTemplate(GameData.Shotgun, "forend")), mMF = forend.GetComponent<MeshFilter>(), mShapeable = forend.GetComponent<ShapeableMesh>(),
                    LocatorInBlock = Place("ForendInBlock", blank.transform.position, block.WoodObj.transform), locatorOnTable = Place("ForendOnTable", o + new Vector3(-0.35f, 0.95f, -0.2f), t),
                },
            };

            // The saw: its lever turns it on; the marker, the file and the sandpaper lie in front of the blank, blocked (their
            // box off) till the machine's operation comes to each, with the table's help.
            ops.SawBladeCtrl = Handle("SawLever", t, o + new Vector3(0.6f, 1f, -0.3f), false, false, Spinner<FreeRotate>("SawLeverArm", t, o + new Vector3(0.6f, 1f, -0.25f)),
                Spinner<ContinuousRotation>("SawBlade", t, o + new Vector3(0.5f, 1.1f, 0f)));
            T WoodTool<T>(string name, float x) where T : CyriLin.HandTool
            {
                T tool = Visible(Fixture(name, t, o + new Vector3(x, 0.92f, -0.4f), 0.05f, ToolLayer, typeof(MeshRenderer), typeof(Outlinable), typeof(T)), "Tool").GetComponent<T>();
                tool.GetComponent<BoxCollider>().enabled = false;
                tool.mHelpSet = table.mHelpSet;
                return tool;
            }
            ops.mMarker = WoodTool<Marker>("WoodMarker", -0.4f);
            ops.mMarker.mMarkerModifier.TargetChannel = ColChannel.red_coating;
            ops.mFile = WoodTool<FileForWoodShaping>("WoodFile", -0.25f);
            ops.mFile.SawdustParticles = new[] { Sparks("FileDust", ops.mFile.transform) };
            ops.mSandPaper = WoodTool<SandPaperVC>("WoodSandPaper", 0.25f);
            ops.mSandPaper.SawdustParticles = Sparks("SandDust", ops.mSandPaper.transform);
            ops.ViseLocator = Place("WoodVise", o + new Vector3(0.3f, 0.95f, 0f), t);
            ops.DrillOutline = Make.Go<Outlinable>("WoodDrill", t);
            ops.CuttingParticles = new[] { Sparks("SawDust", block.LocatorSawEdge) };
            ops.woodenPartsOperations.Add(Make.Set(new MakeWoodenPart { gunTemplate = GameData.Shotgun, Block = block, mSubstance = Substance.wood, ProductionCost = 30 }, "LocKeyName", "Workspace/WOODWORKING"));
            Make.Set(ops, "CVTopCam", Make.Go<CinemachineVirtualCamera>("TopCamera", t), "CVBandsawLeverCam", Make.Go<CinemachineVirtualCamera>("LeverCamera", t),
                "CVBandsawCam", Make.Go<CinemachineVirtualCamera>("BandsawCamera", t), "CVCollectingCam", Make.Go<CinemachineVirtualCamera>("CollectingCamera", t),
                "bandsaw", Place("Bandsaw", o + new Vector3(0.5f, 1.1f, 0f), t));
        }

        /// <summary>A placeholder mesh: a box of that half size scaled on each axis (a flat one where the scale is 0), with normals.</summary>
        private static Mesh Cube(float h, Vector3 scale)
        {
            Mesh m = new Mesh();
            Vector3[] v = new Vector3[8];
            for (int i = 0; i < 8; i++)
                v[i] = Vector3.Scale(new Vector3((i & 1) == 0 ? -h : h, (i & 2) == 0 ? -h : h, (i & 4) == 0 ? -h : h), scale);
            m.vertices = v;
            m.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
            m.colors32 = new Color32[8];
            m.RecalculateNormals();
            m.RecalculateBounds();
            return m;
        }
    }
}
