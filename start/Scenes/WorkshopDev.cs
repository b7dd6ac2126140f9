// The Workshop scene's developer tools: the shortcuts (DEV_Shortcuts: LeftCtrl+F11 then typing iamdev turns developer
// mode on; then 1-4 disassemble, procure, oil and assemble the gun on the assembly table, and F11 wakes the mesh editor),
// the developer panel that F11 opens in developer mode (EscapeMenu: the last errors, AddMoney, ResetStats, Save, and
// the screenshot button of the screenshot plug-in's example, the panel hidden while a capture is taken), and the mesh
// editor (MeshTools.MeshEditor) on a blank block in sight of the entrance: a click places its point, X held
// pushes the mesh in there, Q undoes, O saves and P loads the mesh file.
using LordaDex.Examples;
using LordaDex.Screenshot;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class Scenes
    {
        static partial void BuildWorkshopDev()
        {
            Canvas canvas = Make.Canvas("DevUI", GameType("UserInterface.EscapeMenu"));
            canvas.sortingOrder = 50;
            Component menu = canvas.GetComponent(GameType("UserInterface.EscapeMenu"));
            GameObject panel = Make.Hidden("DevPanel", canvas.transform, typeof(VerticalLayoutGroup), typeof(HideOnCapture));
            Text errors = Make.UI<Text>("LastErrors", panel.transform);
            Make.Set(menu, "ParentOfESCMenu", panel, "LastErrorText", errors);
            foreach ((string name, string method) in new[] { ("AddMoney", "AddMoney"), ("ResetStats", "UserRequestResetSteamStatsAndAchievs"), ("Save", "UserRequestManualSave") })
            {
                Button button = Make.Button(name, panel.transform, "DEV/B_" + name.ToUpperInvariant());
                PersistentCall call = button.gameObject.AddComponent<PersistentCall>();
                call.button = button;
                call.target = (MonoBehaviour)menu;
                call.method = method;
            }
            Make.Button("Screenshot", panel.transform, "DEV/B_SCREENSHOT").gameObject.AddComponent<TakeScreenshotButton>();
            Make.Go<ScreenshotManager>("ScreenshotManager");

            // The mesh editor, asleep until F11 in developer mode, and the block it works on.
            GameObject block = Make.Go("EditableBlock", null, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider));
            block.transform.position = new Vector3(0f, 2f, 1.5f);
            block.GetComponent<MeshFilter>().sharedMesh = block.GetComponent<MeshCollider>().sharedMesh = GameData.EditableMesh();
            block.GetComponent<MeshRenderer>().sharedMaterial = new Material(GameData.StandardShader);
            GameObject editor = Make.Go("MeshEditor", null);
            editor.SetActive(false);
            MeshTools.MeshEditor meshEditor = editor.AddComponent<MeshTools.MeshEditor>();
            meshEditor.Target = block.GetComponent<MeshFilter>();
            meshEditor.hitIndicator = Make.Go("HitIndicator", editor.transform).transform;
            meshEditor.RelativeToCamera = Make.Get<Camera>(Player.INSTANCE, "mainCamera");

            Helpers.DEV_Shortcuts shortcuts = Make.Go<Helpers.DEV_Shortcuts>("DevShortcuts");
            shortcuts.EnableGameObjectsOnDev.Add(editor);
        }
    }
}
