// The Workshop scene's assembly table: the workspace where a contract's gun is stripped, its parts replaced, oiled and
// put back together (AssemblyTable with its cameras, the preview of a part's place (ShowPartAssembly), the bucket of
// parts and the oiling rag), GunManager that sends a gun from station to station, and the windows that the workshop's
// UI (GameUI) shows for it: the contract's phases and gun at the shipping table, the part's state and faults, the
// replacement parts, the gun's configurations, the phase notification, the Finish/Leave buttons and the table's options.
using System.Collections.Generic;
using Cinemachine;
using Controllers;
using EPOOutline;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using UserInterface;
using Workspaces;

namespace Start
{
    public static partial class Scenes
    {
        static partial void BuildWorkshopAssembly()
        {
            // The contract that this job rests on, among those that a new game offers.
            GameData.BuildAssembly();
            Internetz.INSTANCE.PrefabsForGeneratingStartQuests = GameData.StartingContracts.ToArray();
            // The statistics that the windows show, each as a number with its name.
            List<GunStatisticsDisplay> displays = new List<GunStatisticsDisplay>();
            foreach (GunStatisticsType type in System.Enum.GetValues(typeof(GunStatisticsType)))
                displays.Add(Make.Set(new GunStatisticsDisplay { statisticType = type, statisticRepresentation = GunStatisticRepresentation.Numeric }, "locKeyName", "GunsData/STAT_" + type.ToString().ToUpperInvariant()));
            Make.Set(Make.Go<GunManager>("GunManager"), "statisticsDisplays", displays.ToArray());
            // The colours of the outlines and tints that mark parts as active, blocked, to fix or damaged.
            if (!Object.FindObjectOfType<Helpers.OutlineColors>())
                Make.Set(Make.Go<Helpers.OutlineColors>("OutlineColors"), "colorNeutral", Color.white, "colorActive", Color.green, "colorPartBlocked", Color.red,
                    "colorPartActive", Color.green, "colorPartFix", Color.yellow, "colorPartDamaged", Color.red);

            // The table stands in front of the entrance; the player comes back there when he leaves it, and so he does from
            // the shipping table too (unless it says where), whence he carries a contract's gun here.
            Transform entrance = GameObject.Find("WorkshopEntrance").transform;
            ShippingTable shipping = Object.FindObjectOfType<ShippingTable>();
            if (!shipping.FPSControllerLocator)
                shipping.FPSControllerLocator = entrance;
            GameObject go = Make.Go("AssemblyTable", null, typeof(BoxCollider), typeof(Outlinable), typeof(AssemblyTable));
            go.transform.position = new Vector3(0f, 0.8f, 2.2f);
            go.GetComponent<BoxCollider>().size = new Vector3(1f, 0.1f, 0.5f);
            go.layer = 10;
            AssemblyTable table = go.GetComponent<AssemblyTable>();
            Transform t = go.transform;
            table.NameKey = table.workspaceNameLocalizationKey = "Workspace/ASSEMBLY_TABLE";
            table.workspaceIcon = GameData.BlankSprite;
            table.mHelpSet = HelpPages(go, "Help/ASSEMBLY_TABLE");
            table.FPSControllerLocator = entrance;
            table.mCameraPosRot = Place("AssemblyTableView", new Vector3(0f, 1.45f, 0.5f), t);
            table.InteractionLocator = Place("InHands", new Vector3(0f, 1.05f, 1.9f), t);
            table.GunPlacementLocator = Place("GunOnTable", new Vector3(0f, 0.9f, 2.2f), t);
            table.PanTarget = Place("PanTarget", t.position, t);
            table.locatorForTempHold = Place("TempHold", new Vector3(0.3f, 1f, 2f), t);
            Make.Set(table, "HoldFocus", Place("HoldFocus", t.position, t));
            table.CTargetGroup = Make.Go<CinemachineTargetGroup>("TargetGroup", t);
            table.MatRemoved = new Material(GameData.StandardShader) { name = "Removed" };

            PanableCamera cam = Make.Go<PanableCamera>("PanableCamera", t);
            cam.mWorkspace = table;
            cam.mTargetGroup = table.CTargetGroup;
            cam.CVCOrbit = Make.Go("CVCOrbit", cam.transform, typeof(CinemachineVirtualCamera), typeof(CinemachineOrbitalTransposer)).GetComponent<CinemachineVirtualCamera>();
            cam.CVCPan = Make.Go("CVCPan", cam.transform, typeof(CinemachineVirtualCamera), typeof(CinemachineFramingTransposer)).GetComponent<CinemachineVirtualCamera>();
            table.mPanableCamera = cam;

            GameObject preview = Make.Go("ShowPartAssembly", t, typeof(MeshFilter), typeof(MeshRenderer), typeof(ShowPartAssembly));
            table.mShowPartAssembly = preview.GetComponent<ShowPartAssembly>();

            GameObject rag = Make.Go("OilRag", t, typeof(BoxCollider), typeof(Outlinable), typeof(CyriLin.OilRag));
            rag.transform.position = new Vector3(-0.4f, 0.9f, 2f);
            rag.GetComponent<BoxCollider>().size = new Vector3(0.15f, 0.03f, 0.15f);
            rag.layer = 11;
            CyriLin.OilRag oilRag = rag.GetComponent<CyriLin.OilRag>();
            oilRag.mAssemblyTable = table;
            oilRag.mHelpSet = table.mHelpSet;
            oilRag.mOutline = rag.GetComponent<Outlinable>();
            oilRag.mCursorTex = oilRag.mCursorIcon = GameData.BlankSprite;
            Make.Set(table, "mRag", oilRag);

            GameObject bucket = Make.Go("BucketOfParts", t, typeof(BoxCollider), typeof(MeshRenderer), typeof(Outlinable), typeof(BucketOfParts));
            bucket.transform.position = new Vector3(0.45f, 0.9f, 2.3f);
            bucket.GetComponent<BoxCollider>().size = new Vector3(0.15f, 0.15f, 0.15f);
            bucket.layer = 9;
            BucketOfParts bucketOfParts = bucket.GetComponent<BucketOfParts>();
            bucketOfParts.mAssemblyTable = table;
            bucketOfParts.mOutline = bucket.GetComponent<Outlinable>();
            bucketOfParts.Renderers = new List<Renderer> { bucket.GetComponent<MeshRenderer>() };
            bucket.GetComponent<MeshRenderer>().sharedMaterial = new Material(GameData.StandardShader);
            AssemblyWindows();
        }

        /// <summary>The windows of GameUI that the table's work shows, each unless another job filled it before.</summary>
        private static void AssemblyWindows()
        {
            // The task list's rows of parts focus and flash their part when clicked or pointed at.
            GameObject row = Make.Get<GameObject>(Make.Get<QuestInstructionsWindow>(Object.FindObjectOfType<GameUI>(), "questInstructionsWindow"), "questTaskListItemDisplay");
            if (Make.Get<ActionOnPointerHover>(row.GetComponent<QuestTaskListItem>(), "hoover") == null)
                Make.Set(row.GetComponent<QuestTaskListItem>(), "hoover", row.AddComponent<ActionOnPointerHover>());
            if (Bare("gunStatisticsWindow", out GunStatisticsWindow statistics, out Transform content))
                Statistics(statistics, content);

            // At the shipping table: the contract's phases and the button that starts the work (or takes an owned gun).
            if (Bare("gunQuestsDetailsWindow", out GunQuestDetailsWindow details, out content))
            {
                GameObject phase = UIPrefab("Phase", typeof(TextDisplay));
                phase.GetComponent<TextDisplay>().questTask = Make.Text("Name", phase.transform);
                GameObject phases = Make.UI("Phases", content, typeof(VerticalLayoutGroup)), questGun = Make.UI("QuestGun", content), ownedGun = Make.UI("OwnedGun", content);
                Make.Set(details, "questTitle", Make.Text("Title", content), "questDescription", Make.Text("Description", content), "gunQuestDisplay", phase,
                    "gunQuestDisplaysParent", phases.transform, "questsView", phases.transform, "questsContainerLayout", phases.GetComponent<VerticalLayoutGroup>(),
                    "buttonsQuestGun", questGun, "buttonsOwnedGun", ownedGun, "btnStartQuest", Make.Button("StartJob", questGun.transform, "GAME_UI/B_START_JOB"),
                    "btnTakeGun", Make.Button("TakeGun", ownedGun.transform, "GAME_UI/B_TAKE_GUN"), "btnStoreGun", Make.Button("StoreGun", ownedGun.transform, "GAME_UI/B_STORE_GUN"),
                    "setSelectable", details.gameObject.AddComponent<SetSelectableSelected>());
            }
            if (Bare("questNotification", out QuestNotification notification, out content))
                Make.Set(notification, "mText", Make.Text("Text", content), "interactivityBlocker", content.gameObject.AddComponent(typeof(Player).Assembly.GetType("UserInterface.ManualUI")));
            if (Bare("workspaceButtons", out WorkspaceFinishingButtons buttons, out content))
            {
                GameObject withGun = Make.UI("WithGun", content), withParts = Make.UI("WithParts", content);
                Make.Set(buttons, "workspaceWithGun", withGun, "workspaceWithParts", withParts, "visibility", buttons.GetComponent<CanvasGroup>(),
                    "btnFinish", Make.Button("FinishWork", withGun.transform, "GAME_UI/B_FINISH_WORK"), "btnLeaveForNow", Make.Button("LeaveForNow", withGun.transform, "GAME_UI/B_LEAVE_FOR_NOW"),
                    "btnLeave", Make.Button("LeaveWorkspace", withParts.transform, "GAME_UI/L_LEAVE_TABLE"));
            }
            if (Bare("workspaceSettings", out WorkspaceSettingsWindow settings, out content))
            {
                GameObject entry = UIPrefab("Setting", typeof(WorspaceSettingsDisplay));
                GameObject type = Make.UI("Type", entry.transform), toggle = Make.UI("Toggle", type.transform), slider = Make.UI("Slider", type.transform);
                Make.UI<Toggle>("SettingToggle", toggle.transform);
                Make.UI<Slider>("SettingSlider", slider.transform);
                Make.Set(entry.GetComponent<WorspaceSettingsDisplay>(), "settingName", Make.Text("Name", entry.transform), "sliderValue", Make.Text("Value", slider.transform),
                    "settingsType", type, "toggle", toggle, "slider", slider);
                GameObject panel = Make.UI("Settings", content, typeof(VerticalLayoutGroup));
                Make.Button("WorkspaceOptions", content, null, settings.ShowSettings);
                Make.Set(settings, "settingsWindow", panel, "settingEntryPrefab", entry, "settingsContainer", panel.transform);
            }

            // A part's name, state and what to do about its faults, while the cursor is on it.
            if (Bare("partDetailsStateWindow", out PartDetailsStateWindow part, out content))
            {
                GameObject hint = UIPrefab("PartHint", typeof(PartStateHintDisplay));
                Make.Set(hint.GetComponent<PartStateHintDisplay>(), "hintText", Make.Text("Hint", hint.transform));
                Make.Set(part, "partName", Make.Text("Name", content), "partDescription", Make.Text("Description", content), "partStatus", Make.Text("Status", content),
                    "partBG", content.gameObject.AddComponent<Image>(), "partImage", Make.UI<Image>("Image", content), "hintPrefab", hint, "hintsContainer", Make.UI("Hints", content).transform);
            }

            // The parts in the inventory that can take a broken or missing part's place; Confirm puts the chosen one in.
            if (Bare("partReplaceWindow", out PartReplaceWindow replace, out content))
            {
                GameObject tile = UIPrefab("ReplacementPart", typeof(Image), typeof(SelectionWindowPartDisplay));
                Make.Set(tile.GetComponent<SelectionWindowPartDisplay>(), "gunName", Make.Text("Gun", tile.transform), "partName", Make.Text("Part", tile.transform),
                    "partBg", tile.GetComponent<Image>(), "partImage", Make.UI<Image>("Image", tile.transform));
                GameObject present = Make.UI("PartsInInventory", content, typeof(VerticalLayoutGroup)), none = Make.UI("NoPart", content);
                Make.Text("NoPartText", none.transform, "GAME_UI/L_NO_PART_IN_INVENTORY");
                Make.Button("ConfirmReplacement", content, "GAME_UI/B_CONFIRM", replace.ConfirmSelectedParts);
                Make.Set(replace, "partPresentSection", present, "noPartSection", none, "partDisplayPrefab", tile, "partsContainer", present.transform);
            }

            // The gun's configurations: the one mounted, the one the client wants; Mount starts the change.
            if (Bare("gunConfigurationWindow", out GunConfigurationWindow configurations, out content))
            {
                GameObject choice = UIPrefab("Configuration", typeof(GunConfigurationSelectionButton));
                Make.Set(choice.GetComponent<GunConfigurationSelectionButton>(), "configName", Make.Text("Name", choice.transform), "configState", Make.Text("State", choice.transform),
                    "buttonOutline", Make.UI<Image>("Outline", choice.transform), "button", Make.Button("SelectConfiguration", choice.transform, null),
                    "clientIcon", Make.UI<Image>("Client", choice.transform), "gunImage", Make.UI<Image>("GunImage", choice.transform), "configBlocked", Make.UI<Image>("Blocked", choice.transform));
                GunStatisticsWindow stats = Make.Hidden("ConfigurationStatistics", content, typeof(CanvasGroup), typeof(VerticalLayoutGroup), typeof(GunStatisticsWindow)).GetComponent<GunStatisticsWindow>();
                Transform statsContent = Make.UI("Content", stats.transform).transform;
                Make.Set(stats, "visibility", stats.GetComponent<CanvasGroup>(), "window", statsContent.gameObject, "resizableWindow", stats.transform, "windowLayoutGroup", stats.GetComponent<VerticalLayoutGroup>());
                Button mount = Make.Button("MountConfiguration", content, "GAME_UI/B_CONFIG_WINDOW_MOUNT", configurations.ConfirmSelectedConfig);
                Make.Button("LeaveConfiguration", content, "GAME_UI/L_LEAVE_TABLE", configurations.LeaveConfiguration);
                Make.Set(configurations, "gunConfigName", Make.Text("Name", content), "gunConfigDescription", Make.Text("Description", content), "btnMount", mount,
                    "btnMountText", mount.GetComponentInChildren<Localize>(true), "configButton", choice, "configButtonsContainer", Make.UI("Configurations", content).transform,
                    "statisticsWindow", Statistics(stats, statsContent));
            }
        }

        /// <summary>A window that the workshop's core left bare in GameUI: true with its content to fill, false when another
        /// job filled it (a window with an automatic layout gets its group, content and layout here).</summary>
        private static bool Bare<T>(string field, out T window, out Transform content) where T : Component
        {
            window = Make.Get<T>(Object.FindObjectOfType<GameUI>(), field);
            content = null;
            if (window.transform.childCount > 0)
                return false;
            content = Make.UI("Content", window.transform).transform;
            if (window is WindowWithAutomaticLayout)
                Make.Set(window, "visibility", window.GetComponent<CanvasGroup>(), "window", content.gameObject, "resizableWindow", window.transform,
                    "windowLayoutGroup", window.gameObject.AddComponent<VerticalLayoutGroup>());
            return true;
        }

        /// <summary>A gun statistics window's name, description and a row per statistic.</summary>
        private static GunStatisticsWindow Statistics(GunStatisticsWindow window, Transform content)
        {
            GameObject row = UIPrefab("GunStat", typeof(SingleGunStat));
            Make.Set(row.GetComponent<SingleGunStat>(), "statName", Make.Text("Name", row.transform), "statValue", Make.Text("Value", row.transform),
                "statVisualization", Make.UI<Slider>("Bar", row.transform), "valueChangesIndicator", Make.UI<Image>("Change", row.transform),
                "valueChangesIndicatorSymbol", Make.UI<Image>("ChangeSymbol", row.transform), "valueIncreasedColor", Color.green, "valueDecreasedColor", Color.red);
            return Make.Set(window, "gunName", Make.Text("Name", content), "gunDescription", Make.Text("Description", content), "singleStatDisplay", row,
                "graphicStatsContainer", Make.UI("Graphic", content).transform, "numericStatsContainer", Make.UI("Numeric", content).transform);
        }
    }
}
