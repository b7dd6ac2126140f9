// The Workshop scene's machines, behind the entrance in a row that faces it: the lathe, the CNC mill, the woodworking
// machine and the bench drill (each built in a file of its own); the player walks back from the entrance and stands in
// front of a machine, in its reaction area. Here: the machines' data and contracts, the parts that they share (fixtures,
// handles, slides, part clones, help pages) and the game's windows that they open (the machine window with its operation
// selectors, the help window).
using System;
using System.Linq;
using EPOOutline;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UserInterface;
using Workspaces;

namespace Start
{
    public static partial class Scenes
    {
        private const int PartCloneLayer = 8, ToolLayer = 9, MachineLayer = 10, HandleLayer = 11;

        static partial void BuildWorkshopMachines()
        {
            GameData.BuildMachines();
            Internetz.INSTANCE.PrefabsForGeneratingStartQuests = GameData.StartingContracts.ToArray();
            MachineWindows();
            BuildLathe(new Vector3(-2.5f, 0f, -1.4f));
            BuildCNC(new Vector3(0f, 0f, -1.4f));
            BuildWoodworking(new Vector3(2.5f, 0f, -1.4f));
            BuildDrill(new Vector3(5f, 0f, -1.4f));
        }

        /// <summary>An internal class of the game, by name.</summary>
        private static Type GameType(string name) => typeof(Player).Assembly.GetType(name);

        /// <summary>A solid object of a machine: a box of that size at the world position, on the layer, with the components.</summary>
        private static GameObject Fixture(string name, Transform parent, Vector3 position, float size, int layer, params Type[] components)
        {
            GameObject go = Make.Go(name, parent, components.Prepend(typeof(BoxCollider)).ToArray());
            go.GetComponent<BoxCollider>().size = Vector3.one * size;
            go.transform.position = position;
            go.layer = layer;
            return go;
        }

        /// <summary>A machine's operations (of that type) with their name, description, icon and help page; with a size, the
        /// machine's box that the player clicks (none: a workspace of its own is clicked).</summary>
        private static MachineOperations Machine(Type type, string name, Vector3 position, string key, Vector3? size = null)
        {
            GameObject go = size != null ? Fixture(name, null, position, 1f, MachineLayer, typeof(Outlinable), type) : Make.Go(name, null, typeof(Outlinable), type);
            go.transform.position = position;
            MachineOperations machine = (MachineOperations)go.GetComponent(type);
            machine.NameKey = "Workspace/" + key;
            machine.machineDescriptionLocalizationKey = "Workspace/" + key + "_DESC";
            machine.machineIcon = machine.machineImage = GameData.BlankSprite;
            machine.mHelpSet = HelpPages(go, "Help/" + key);
            if (go.GetComponent<BoxCollider>() is BoxCollider box)
            {
                box.size = size.Value;
                machine.machineInteractiveCollider = box;
            }
            return machine;
        }

        /// <summary>The machine's reaction area: a trigger over the player's place in front of it (its child, active while an
        /// operation runs).</summary>
        private static GameObject ReactionArea(MachineOperations machine)
        {
            GameObject area = Fixture("ReactionArea", machine.transform, new Vector3(machine.transform.position.x, 1f, -2.6f), 1f, 0, typeof(MachineReactionArea));
            area.GetComponent<BoxCollider>().size = new Vector3(1.8f, 2f, 1.4f);
            area.GetComponent<BoxCollider>().isTrigger = true;
            return area;
        }

        private static HelpSet HelpPages(GameObject go, string term)
        {
            HelpSet help = go.AddComponent<HelpSet>();
            help.mContents.Add(new HelpSet.HelpPage { LocKeyText = term, mSprite = GameData.BlankSprite });
            return help;
        }

        /// <summary>A control of a machine: a handle that the player clicks (the controllables move to the target) or holds
        /// (they slide), with the element that the machine's steps enable (none: always clickable).</summary>
        private static MachineControl Handle(string name, Transform parent, Vector3 position, bool hold, bool element, params Controllable[] controllables)
        {
            GameObject go = Fixture(name, parent, position, 0.06f, HandleLayer, typeof(Outlinable), typeof(MachineControl));
            MachineControl control = go.GetComponent<MachineControl>();
            control.SlideToOnClick = !hold;
            control.SlideOnPress = hold;
            control.Controllables.AddRange(controllables);
            if (element)
                Element<MachineInteractableElement>(go);
            return control;
        }

        /// <summary>The MachineInteractableElement (of that kind) of an object: its outline and collider, off until a step enables them.</summary>
        private static T Element<T>(GameObject go) where T : MachineInteractableElement
        {
            T element = go.GetComponent<T>() ?? go.AddComponent<T>();
            go.GetComponent<Collider>().enabled = false;
            return Make.Set(element, "elementOutline", go.GetComponent<Outlinable>() ?? go.AddComponent<Outlinable>(), "elementCollider", go.GetComponent<Collider>());
        }

        /// <summary>A part that slides between two places (its controllable), starting at the first.</summary>
        private static T Slideway<T>(string name, Transform parent, Vector3 from, Vector3 to) where T : FreeSlide
        {
            T slide = Make.Go<T>(name, parent);
            slide.transform.position = from;
            slide.MinLocator = Place(name + "Min", from, parent);
            slide.MaxLocator = Place(name + "Max", to, parent);
            slide.Speed = 1f;
            return slide;
        }

        /// <summary>A part that turns or moves on its own (a controllable of that type).</summary>
        private static T Spinner<T>(string name, Transform parent, Vector3 position) where T : Controllable
        {
            T c = Make.Go<T>(name, parent);
            c.transform.position = position;
            c.Speed = 1f;
            return c;
        }

        /// <summary>The copy of a part that a machine shows and the player clicks (its mesh comes with the part).</summary>
        private static T PieceClone<T>(string name, Transform parent, Vector3 position) where T : InteractivePartClone
        {
            GameObject go = Make.Go(name, parent, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider), typeof(Outlinable), typeof(T));
            go.transform.position = position;
            go.layer = PartCloneLayer;
            return Make.Set(go.GetComponent<T>(), "InteractMCollider", go.GetComponent<MeshCollider>(), "InteractMOutline", go.GetComponent<Outlinable>(),
                "InteractMRenderer", go.GetComponent<MeshRenderer>(), "InteractMFilter", go.GetComponent<MeshFilter>());
        }

        /// <summary>Particles that a machine emits while it works (chips, dust).</summary>
        private static ParticleCtrl Sparks(string name, Transform parent)
        {
            ParticleCtrl ctrl = Make.Go(name, parent, typeof(ParticleSystem), typeof(ParticleCtrl)).GetComponent<ParticleCtrl>();
            ctrl.mParticles = ctrl.GetComponent<ParticleSystem>();
            return ctrl;
        }

        /// <summary>A renderer's placeholder material.</summary>
        private static Material Paint(string name) => new Material(GameData.StandardShader) { name = name };

        /// <summary>A visible object: a renderer with its placeholder material (a tool's, a block's).</summary>
        private static GameObject Visible(GameObject go, string material)
        {
            (go.GetComponent<Renderer>() ?? go.AddComponent<MeshRenderer>()).sharedMaterial = Paint(material);
            return go;
        }

        /// <summary>The machine window (the operations that a machine offers, as selectors) and the help window, in GameUI's
        /// bare windows (each unless another job filled it).</summary>
        private static void MachineWindows()
        {
            GameUI gameUI = UnityEngine.Object.FindObjectOfType<GameUI>();
            MachineWindow machines = Make.Get<MachineWindow>(gameUI, "machineWindow");
            if (machines.transform.childCount == 0)
            {
                Transform view = Make.UI("Operations", machines.transform).transform;
                GameObject selector = UIPrefab("MachineOperation", typeof(Image), typeof(MachineOperationSelector));
                Transform s = selector.transform;
                Make.Set(selector.GetComponent<MachineOperationSelector>(), "operationName", Make.Text("Name", s), "partName", Make.Text("Part", s),
                    "operationType", Make.Text("Type", s), "operationDescription", Make.Text("Description", s), "operationIcon", Make.UI<Image>("Icon", s),
                    "partImage", Make.UI<Image>("PartImage", s), "selectorButton", Make.Button("SelectOperation", s, "GAME_UI/B_SELECT"),
                    "createIcon", GameData.BlankSprite, "repairIcon", GameData.BlankSprite, "modifyIcon", GameData.BlankSprite);
                Make.Set(machines, "machineName", Make.Text("MachineName", machines.transform), "machineIcon", Make.UI<Image>("MachineIcon", machines.transform),
                    "operationSelectorPrefab", selector, "operationSelectorsParent", Make.UI("Selectors", view, typeof(HorizontalLayoutGroup)).transform,
                    "operationSelectorsScrollView", view, "visibility", machines.GetComponent<CanvasGroup>(),
                    "partsWarning", Make.Text("PartsWarning", machines.transform, "Workspace/L_MACHINE_PARTS_WARNING").gameObject);
                Make.Button("LeaveMachine", machines.transform, "GAME_UI/L_LEAVE_TABLE", machines.LeaveMachine);
            }
            HelpWindow help = Make.Get<HelpWindow>(gameUI, "helpWindow");
            if (help.transform.childCount == 0)
            {
                Transform w = help.transform;
                Button tutorial = Make.Button("StartTutorial", w, null);
                Make.Text("Label", tutorial.transform);
                Make.Set(help, "mImage", Make.UI<Image>("Image", w), "mText", Make.Text("HelpText", w), "BtLeft", Make.Button("HelpLeft", w, null, help.DisplayLeft),
                    "BtRight", Make.Button("HelpRight", w, null, help.DisplayRight), "BtStartTutorial", tutorial,
                    "mToggles", Enumerable.Range(0, 4).Select(i => Make.UI<Toggle>("Page" + i, w)).ToList(), "mVideoPlayer", Make.UI<VideoPlayer>("Video", w));
            }
        }
    }
}
