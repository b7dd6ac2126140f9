// The stations where a contract's parts are treated during procurement: the cleaning table (the rag), the
// sandblasting cabinet (its switches and the blaster), the bluing tanks (the preparation: gas tank, heating, gloves,
// apron, face shield and doors; then the tanks in order and the basket) and the wood finish table (remover, scraper,
// finish); and the game's window where the player chooses the parts to treat. The player works from the entrance: each
// station lies within reach, seen from there through its view (where the camera goes in it; the cleaning table's camera
// stays at the eye), its tools and the part's copy in front of that view.
using System;
using System.Linq;
using BlendTools;
using Cinemachine;
using Controllers;
using EPOOutline;
using Helpers;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UserInterface;
using Workspaces;

namespace Start
{
    public static partial class Scenes
    {
        private const int GunPartLayer = 8, ItemLayer = 9, WorkspaceLayer = 10;

        static partial void BuildWorkshopCleaning()
        {
            StationsData();
            Transform area = Area("CleaningArea");
            Vector3 c = new Vector3(-0.9f, 0.6f, 1.2f);
            Cleaning cleaning = Station<Cleaning>("Cleaning", area, c, "Workspace/CLEANING");
            cleaning.CVCCam = Make.Go<CinemachineVirtualCamera>("CleaningCamera", cleaning.transform);
            cleaning.InteractionLocator = cleaning.InitialFocus = Place("CleaningPartPlace", Along(c, 0.55f, 0f, 0.2f), area);
            OriginToBounds recenter = Make.Go<OriginToBounds>("Recenter", cleaning.InteractionLocator);
            recenter.Child = Make.Go("Offset", recenter.transform).transform;
            cleaning.mIPC = PartClone("CleaningPart", recenter.Child, cleaning.InteractionLocator.position);
            Make.Set(cleaning, "originRecenter", recenter);
            cleaning.mRag = Tool<CleaningRagBlend>("CleaningRag", area, Along(c, 0.75f, 0.3f, -0.05f), cleaning);
            cleaning.mRag.mRenderer = cleaning.mRag.GetComponent<Renderer>();
            // A rub cleans fully within this of the rag's touch: a placeholder part is smaller than that.
            cleaning.mRag.MaxDistFullEffect = 0.1f;
            area.gameObject.SetActive(true);
        }

        static partial void BuildWorkshopSandblasting()
        {
            Transform area = Area("SandblastingArea");
            Vector3 c = new Vector3(-0.3f, 0.5f, 1f);
            Sandblasting cabinet = Station<Sandblasting>("Sandblasting", area, c, "Workspace/SANDBLASTING");
            cabinet.mAnimator = cabinet.gameObject.AddComponent<Animator>();
            cabinet.PartAppearPos = Place("PartAppears", Along(c, 0.95f, 0f, 0f), area);
            cabinet.PartCenterPos = Place("PartInTheStream", c, area);
            cabinet.PartLocator = Place("PartHolder", cabinet.PartAppearPos.position, area);
            cabinet.mIPC = PartClone("SandblastedPart", cabinet.PartLocator, cabinet.PartLocator.position);
            // Blasting may start before the first part comes in: Unity's MeshFilter then gives an empty mesh.
            cabinet.mIPC.InteractMFilter.sharedMesh = new Mesh();
            cabinet.BlasterTr = Place("Nozzle", Along(c, 0.6f, 0f, 0.15f), area);
            cabinet.DustCollector = Place("DustCollector", Along(c, 1f, 0f, 0.2f), area);
            cabinet.blasterParticleCtrl = Particles("Blast", cabinet.BlasterTr);
            cabinet.dustCollectorParticleCtrl = Particles("Dust", cabinet.DustCollector);
            cabinet.sandOnPartCtrl = Particles("SandOnPart", area);
            cabinet.sandblastLightLeft = Make.Go<Light>("LightLeft", area);
            cabinet.sandblastLightRight = Make.Go<Light>("LightRight", area);
            cabinet.sandblastLightLeft.enabled = cabinet.sandblastLightRight.enabled = false;
            Make.Set(cabinet, "blaster", Tool(typeof(Player).Assembly.GetType("BlendTools.BeadblasterBlend"), "Blaster", area, Along(c, 1.1f, 0.3f, 0f), cabinet),
                "btnPower", Switch("PowerSwitch", area, Along(c, 0.55f, -0.1f, -0.1f), cabinet.TurnOnSandblaster),
                "btnLight", Switch("LightSwitch", area, Along(c, 0.55f, 0f, -0.1f), cabinet.TurnOnLights),
                "btnDustCollector", Switch("DustCollectorSwitch", area, Along(c, 0.55f, 0.1f, -0.1f), cabinet.TurnOnDustCollerctor));
            area.gameObject.SetActive(true);
        }

        static partial void BuildWorkshopBluing()
        {
            Transform area = Area("BluingArea");
            ContainersManager();
            Vector3 c = new Vector3(0.9f, 0.6f, 1.2f);
            OxidationBath bath = Station<OxidationBath>("OxidationBath", area, c, "Workspace/BLUING");
            bath.mAnimCtr = bath.gameObject.AddComponent<AnimateWorkspace>();
            // The basket holds the parts' copies; its handle is what the player clicks to take them out.
            Transform basket = bath.Basket = Place("BluingBasket", Along(c, 0.5f, 0f, 0.1f), area);
            GameObject handle = Thing("BasketHandle", basket, basket.position, ItemLayer, new Vector3(0.08f, 0.04f, 0.06f), typeof(EventOnClick));
            bath.BasketCollider = handle.GetComponent<BoxCollider>();
            bath.BasketOutline = handle.GetComponent<Outlinable>();
            bath.BasketEoC = handle.GetComponent<EventOnClick>();
            bath.BasketEoC.LimitToWorkspace = bath;
            bath.BasketBottom = Place("BasketBottom", basket.position + Vector3.down * 0.3f, basket);
            bath.BasketThrowInCollider = Make.Go<BoxCollider>("ThrowIn", basket);
            bath.BasketThrowInCollider.isTrigger = true;
            bath.PartSpawnLocator = Place("PartsDrop", basket.position + Vector3.up * 0.05f, basket);
            bath.ClonedPartsPool = Place("TakenParts", c, area);
            DunkTank Tank(string name, float aside)
            {
                DunkTank tank = Thing(name, area, Along(c, 0.75f, aside, 0f), ItemLayer, Vector3.one * 0.06f, typeof(DunkTank)).GetComponent<DunkTank>();
                tank.LocatorForBasket = Place(name + "Top", tank.transform.position + Vector3.up * 0.1f, tank.transform);
                tank.Basket = bath.Basket;
                tank.mCollider = tank.GetComponent<BoxCollider>();
                tank.UIInfo = "Workspace/" + name.ToUpperInvariant();
                return tank;
            }
            bath.CausticSoapTank = Tank("SoapTank", -0.15f);
            bath.ColdWaterTank = Tank("ColdWaterTank", -0.05f);
            bath.OxidationTank = Tank("OxidationTank", 0.05f);
            bath.OxidationTank.IsOxidationTank = true;
            bath.HotWaterTank = Tank("HotWaterTank", 0.15f);

            // The preparation, done outside the workspace in front of the entrance: the gas tank (bought when empty, then
            // carried in), the heating, the gloves, apron and face shield, the doors that close while preparing.
            OxidationPrep prep = bath.preparation = Make.Go<OxidationPrep>("BluingPreparation", area);
            Consumer gas = Make.Go<Consumer>("Gas", area);
            gas.ID = Consumable.ConsumeID.BluingGas;
            gas.SetToReadyEvent = new UnityEvent();
            gas.SetToDepletedEvent = new UnityEvent();
            T Gear<T>(string name, float x, params Type[] more) where T : Interactive
            {
                T gear = Thing(name, area, new Vector3(x, 0.85f, 1.4f), WorkspaceLayer, Vector3.one * 0.1f, more.Prepend(typeof(T)).ToArray()).GetComponent<T>();
                gear.NameKey = "Workspace/" + name.ToUpperInvariant();
                return gear;
            }
            BluingDoors doors = Gear<BluingDoors>("BluingDoors", -0.9f);
            Make.Set(doors, "doorOpener", Make.Set(doors.gameObject.AddComponent<SetAnimatorParam>(), "ParamName", "Open"));
            ReplaceableTank tank = prep.GasTank = Gear<ReplaceableTank>("GasTank", -0.6f);
            tank.mConsumer = gas;
            tank.CarryTankLocator = Place("DeliveredTank", new Vector3(0.9f, 0.85f, 1.4f), area);
            GameObject carry = Thing("NewGasTank", tank.CarryTankLocator, tank.CarryTankLocator.position, ItemLayer, Vector3.one * 0.1f, typeof(Rigidbody), typeof(Item), typeof(MonoHighlightable));
            tank.CarryTank = prep.CarryTank = carry.GetComponent<Item>();
            tank.CarryTankHighlight = prep.CarryHighlight = carry.GetComponent<MonoHighlightable>();
            tank.CarryTankHighlight.mOutline = carry.GetComponent<Outlinable>();
            Make.Set(tank, "bluingDoors", doors, "tankIcon", GameData.BlankSprite);
            TankHeating heating = Gear<TankHeating>("TankHeating", -0.3f, typeof(CycleValue));
            CycleValue control = heating.GetComponent<CycleValue>();
            control.OnValueTrue = new UnityEvent();
            control.OnValueFalse = new UnityEvent();
            Make.Set(heating, "gasConsumer", gas, "controlHeating", control, "tankCollider", heating.GetComponent<BoxCollider>(), "tankIcon", GameData.BlankSprite);
            prep.Gloves = Gear<Wearable>("BluingGloves", 0f);
            prep.Apron = Gear<Wearable>("BluingApron", 0.3f);
            prep.Faceshield = Gear<FaceShield>("BluingFaceShield", 0.6f);
            prep.Area = Make.Go<BoxCollider>("BluingCorner", area);
            prep.Area.isTrigger = true;
            Make.Set(prep, "tankHeating", heating, "bluingDoors", doors);
            area.gameObject.SetActive(true);
        }

        static partial void BuildWorkshopWoodFinish()
        {
            Transform area = Area("WoodFinishArea");
            Vector3 c = new Vector3(0.3f, 0.5f, 1f);
            WoodFinishTable table = Station<WoodFinishTable>("WoodFinishTable", area, c, "Workspace/WOOD_FINISH_TABLE");
            table.InitialFocus = table.InteractionLocator = Place("WoodenPartPlace", c, area);
            BlendTool Brush(Type type, string name, float aside)
            {
                BlendTool tool = (BlendTool)Tool(type, name, area, Along(c, 0.55f, aside, -0.1f), table);
                return Make.Set(tool, "mRenderer", tool.GetComponent<Renderer>(), "maxDistFullEffect", 0.1f);
            }
            Make.Set(table, "partClone", PartClone("WoodenPart", table.InteractionLocator, c),
                "finishRemover", Brush(typeof(FinishRemover), "FinishRemover", -0.1f), "scraper", Brush(typeof(Scraper), "Scraper", 0f),
                "woodFinish", Brush(typeof(WoodFinish), "WoodFinish", 0.1f));
            area.gameObject.SetActive(true);
        }

        /// <summary>The stations' data (once) and the window of GameUI where the player chooses the parts to treat (unless
        /// another job filled it).</summary>
        private static void StationsData()
        {
            GameData.BuildStations();
            Internetz.INSTANCE.PrefabsForGeneratingStartQuests = GameData.StartingContracts.ToArray();
            if (Bare("partsSelectionWindow", out PartsSelectionWindow selection, out Transform content))
            {
                GameObject tile = UIPrefab("SelectablePart", typeof(Image), typeof(SelectionWindowPartDisplay));
                Make.Set(tile.GetComponent<SelectionWindowPartDisplay>(), "gunName", Make.Text("Gun", tile.transform), "partName", Make.Text("Part", tile.transform),
                    "partBg", tile.GetComponent<Image>(), "partImage", Make.UI<Image>("Image", tile.transform));
                TextMeshProUGUI counter = LocalizedText("Counter", content);
                counter.GetComponent<Localize>().mTerm = "GAME_UI/L_PARTS_SELECTED";
                Make.Set(selection, "windowName", Make.Text("Name", content), "windowDescription", Make.Text("Description", content),
                    "selectionCounter", counter.GetComponent<LocalizationParamsManager>(), "partDisplayPrefab", tile,
                    "partsContainer", Make.UI("Parts", content, typeof(VerticalLayoutGroup)).transform,
                    "btnConfirm", Make.Button("ConfirmParts", content, "GAME_UI/B_CONFIRM", selection.ConfirmSelectedParts));
            }
        }

        /// <summary>A station's root, inactive while it is built: its objects wake together once their fields are set.</summary>
        private static Transform Area(string name)
        {
            Transform area = Make.Go(name, null).transform;
            area.gameObject.SetActive(false);
            return area;
        }

        /// <summary>The eye of the player standing at the entrance, where he comes back when he leaves a station.</summary>
        private static Vector3 Eye => GameObject.Find("WorkshopEntrance").transform.position + new Vector3(0f, 0.6f, 0f);

        /// <summary>A point seen from a station's view: its view looks from the eye's side at its centre from 0.75 away
        /// (along 0), and this point lies so far along that line, so far aside (to the right) and up.</summary>
        private static Vector3 Along(Vector3 centre, float along, float aside, float up)
        {
            Vector3 line = (centre - Eye).normalized;
            return centre + (along - 0.75f) * line + aside * Vector3.Cross(Vector3.up, line).normalized + up * Vector3.up;
        }

        /// <summary>A workspace: its box at the centre, its name, icon, help page and camera target group, its view on the line
        /// from the eye (where the camera goes unless the workspace has a camera of its own); the player comes back to the
        /// entrance when he leaves it.</summary>
        private static T Station<T>(string name, Transform area, Vector3 centre, string nameKey, float size = 0.2f) where T : Workspace
        {
            GameObject go = Thing(name, area, centre, WorkspaceLayer, new Vector3(size, 0.1f, size), typeof(T));
            T station = go.GetComponent<T>();
            station.NameKey = station.workspaceNameLocalizationKey = nameKey;
            station.workspaceIcon = GameData.BlankSprite;
            station.mHelpSet = HelpPages(go, nameKey.Replace("Workspace/", "Help/"));
            station.CTargetGroup = Make.Go<CinemachineTargetGroup>(name + "Targets", go.transform);
            station.mCameraPosRot = Place(name + "View", Along(centre, 0f, 0f, 0f), go.transform);
            station.FPSControllerLocator = GameObject.Find("WorkshopEntrance").transform;
            return station;
        }

        /// <summary>A clickable object of a station: a box of that size on the layer, with the components.</summary>
        private static GameObject Thing(string name, Transform parent, Vector3 position, int layer, Vector3 size, params Type[] components)
        {
            GameObject go = Make.Go(name, parent, new[] { typeof(BoxCollider), typeof(Outlinable) }.Concat(components).ToArray());
            go.GetComponent<BoxCollider>().size = size;
            go.transform.position = position;
            go.layer = layer;
            return go;
        }

        /// <summary>The copy of the treated part that a station shows and the player works on (its mesh comes with the part).</summary>
        private static InteractivePartClone PartClone(string name, Transform parent, Vector3 position)
        {
            GameObject go = Make.Go(name, parent, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider), typeof(Outlinable), typeof(InteractivePartClone));
            go.transform.position = position;
            go.layer = GunPartLayer;
            return Make.Set(go.GetComponent<InteractivePartClone>(), "InteractMCollider", go.GetComponent<MeshCollider>(), "InteractMOutline", go.GetComponent<Outlinable>(),
                "InteractMRenderer", go.GetComponent<MeshRenderer>(), "InteractMFilter", go.GetComponent<MeshFilter>());
        }

        /// <summary>A machine's push button that calls the action when clicked.</summary>
        private static MachineButton Switch(string name, Transform parent, Vector3 position, UnityAction onClick)
        {
            GameObject go = Thing(name, parent, position, ItemLayer, Vector3.one * 0.05f, typeof(MeshRenderer), typeof(MachineButton));
            MachineButton button = go.GetComponent<MachineButton>();
            Make.Get<UnityEvent>(button, "onButtonClick").AddListener(onClick);
            return Make.Set(button, "buttonCollider", go.GetComponent<BoxCollider>(), "buttonRenderer", go.GetComponent<MeshRenderer>(), "buttonOutline", go.GetComponent<Outlinable>(),
                "baseMaterial", new Material(GameData.StandardShader), "modifiedMaterial", new Material(GameData.StandardShader));
        }

        private static ParticleCtrl Particles(string name, Transform parent)
        {
            ParticleCtrl particles = Make.Go(name, parent, typeof(ParticleSystem), typeof(ParticleCtrl)).GetComponent<ParticleCtrl>();
            particles.mParticles = particles.GetComponent<ParticleSystem>();
            return particles;
        }

        /// <summary>The pools of containers and part copies that items in hand and the bluing basket take (unless another job
        /// made them).</summary>
        private static void ContainersManager()
        {
            Type type = typeof(Player).Assembly.GetType("Controllers.ContainersManager");
            if ((UnityEngine.Object)type.GetField("INSTANCE").GetValue(null))
                return;
            GameObject manager = Make.Go("ContainersManager", null);
            manager.SetActive(false);
            Make.Set(manager.AddComponent(type), "ContainerPrefab", Make.Prefab("Container", typeof(Rigidbody), typeof(BoxCollider), typeof(Container)),
                "ContainerMeshPrefab", Make.Prefab("MeshContainer", typeof(Rigidbody), typeof(MeshCollider), typeof(MeshContainer)),
                "PartClonerPrefab", Make.Prefab("PartCloner", typeof(MeshFilter), typeof(MeshRenderer), typeof(Cloner)));
            manager.SetActive(true);
        }

        /// <summary>A blend tool that the player picks up at its station, with the station's help (BeadblasterBlend is internal:
        /// by type).</summary>
        private static Component Tool(Type type, string name, Transform parent, Vector3 position, Workspace workspace)
        {
            Component tool = Thing(name, parent, position, ItemLayer, Vector3.one * 0.06f, typeof(MeshRenderer), type).GetComponent(type);
            ((BlendTools.Tool)tool).mWorkspace = workspace;
            ((BlendTools.Tool)tool).mHelpSet = workspace.mHelpSet;
            return tool;
        }

        private static T Tool<T>(string name, Transform parent, Vector3 position, Workspace workspace) where T : BlendTools.Tool
            => (T)Tool(typeof(T), name, parent, position, workspace);
    }
}
