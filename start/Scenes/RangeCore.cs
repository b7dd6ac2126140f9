// The ShootingRange scene's core: the range that takes the guns brought in the truck, the player's place on the firing
// line, a lane with its foldable target and the button that raises it, the bullet marks, the pickup truck that drives
// back (ShootingRangePickup and its drawer), the range's customization table, and the range's UI (ShootingRangeUI:
// the quest's tasks, navigation, cursor hints, notifications, the ammunition tray, the guns at hand, the target's
// score, the confirm and location windows). The windows that only the range games open stand hidden and bare here;
// the games' builders fill them in. Also the windows shared with the workshop's UI, and the Player scene's
// first-person parts (look, focus, combat player, shooting direction, the scan under the cursor).
using System.Collections.Generic;
using System.Reflection;
using Controllers;
using EPOOutline;
using I2.Loc;
using Shooting;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UserInterface;
using Workspaces;

namespace Start
{
    public static partial class Scenes
    {
        static partial void BuildRangeCore()
        {
            Make.Go<ShootingRange>("ShootingRange");
            Place("RangeStart", new Vector3(0f, 1f, 0f)).gameObject.AddComponent<Teleport>().IsImmediate = true;
            Block("Ground", null, "Ground", new Vector3(0f, -0.5f, 20f), new Vector3(60f, 1f, 60f));
            Block("Backstop", null, "Ground", new Vector3(0f, 3f, 30f), new Vector3(60f, 8f, 1f));

            // A lane: the target 10 m down range, folded up at the start behind its baffle; the button on the firing line raises it.
            FoldableTarget target = Make.Go<FoldableTarget>("Lane1Target");
            target.transform.position = new Vector3(0f, 1f, 10f);
            target.Target = Block("Face", target.transform, "Target", target.transform.position, new Vector3(1.8f, 1.8f, 0.05f));
            target.Stand = Block("Stand", target.transform, "Wood", target.transform.position + new Vector3(0f, -0.95f, 0f), new Vector3(0.1f, 0.1f, 0.1f));
            target.Bullseye = Place("Bullseye", target.transform.position + new Vector3(0f, 0f, -0.03f), target.Target.transform);
            target.BulletTex = GameData.BlankSprite.texture;
            target.ShootingDistance = 10;
            Baffle("Lane1Baffle", 0f, 10f, 0f);
            // The bench on the firing line lowers the gun (BlockShooting) while the player looks at its button.
            Block("Bench", null, "Wood", new Vector3(0.5f, 0.6f, 1.2f), new Vector3(2f, 0.7f, 0.6f)).layer = 15;
            GameObject button = Block("Lane1Button", null, "Metal", new Vector3(0.8f, 0.97f, 1.2f), new Vector3(0.1f, 0.05f, 0.1f));
            button.layer = 10;
            button.AddComponent<Outlinable>();
            Make.Set(button.AddComponent(typeof(Player).Assembly.GetType("Shooting.RangeButton")), "Targets", new List<FoldableTarget> { target },
                "mOutline", button.GetComponent<Outlinable>());

            BulletMarks();
            RangePickup(new Vector3(-2f, 0.8f, 1f), LocationScene.shootingRange);

            GameObject table = Block("CustomizationTable", null, "Wood", new Vector3(3f, 0.5f, 0f), new Vector3(1.5f, 1f, 0.8f));
            table.layer = 10;
            table.AddComponent<Outlinable>();
            CustomizationTableShootingRange customization = table.AddComponent<CustomizationTableShootingRange>();
            customization.custiomizationShootingRange = GameData.BlankSprite;
            Make.Set(customization, "shootingRangePostNameLocalizationKey", "Workspace/CUSTOMIZATION_TABLE", "outline", table.GetComponent<Outlinable>(),
                "customizationWaypoint", Make.Go<Waypoint>("CustomizationWaypoint", table.transform), "blockShootingColliders", new Collider[0], "pinLocator", table.transform);

            BuildRangeUI();
        }

        /// <summary>The player's first-person parts: the focus point, the look (the player turns about Y, the camera's pivot
        /// about X), the combat player on the camera with its low and aimed hands, the shooting direction from the eye, and
        /// the scan of what is under the cursor (ScanRaycast, the game's own raycast for clicks on the world).</summary>
        static partial void BuildPlayerFirstPerson(Player player, Transform pivot, Camera camera)
        {
            pivot.localPosition = new Vector3(0f, 0.6f, 0f);
            PlayerFocus focus = Make.Go<PlayerFocus>("PlayerFocus");
            focus.InFrontOfPlayer = Place("InFrontOfPlayer", pivot.position + Vector3.forward, camera.transform);
            focus.TargetToFocusOn = focus.InFrontOfPlayer;
            focus.FocusMoveSpeed = 2f;
            focus.FocusDistanceSpeed = 4f;
            player.mControllerFPP.YRotationPivot = player.transform;
            Component look = player.gameObject.AddComponent(typeof(Player).Assembly.GetType("Controllers.MouseLook"));
            Make.Set(look, "mCamera", camera, "xRotationPivot", pivot, "yRotationPivot", player.transform, "mFocus", focus);
            Make.Set(player, "mMouseLook", look);

            CombatPlayer combat = camera.gameObject.AddComponent<CombatPlayer>();
            combat.GunHandLow = Place("GunHandLow", camera.transform.TransformPoint(new Vector3(0.15f, -0.15f, 0.35f)), camera.transform);
            combat.GunHandAimed = Place("GunHandAimed", camera.transform.TransformPoint(new Vector3(0f, -0.06f, 0.3f)), camera.transform);
            combat.GunInHandCursor = combat.HideCursor = combat.InteractionCursor = GameData.BlankSprite;
            ShootingDirection direction = Make.Go<ShootingDirection>("ShootingDirection", camera.transform);
            direction.LookParent = camera.transform;
            direction.rayDistance = 300f;
            direction.MaxRandomDeviation = 2f;
            Make.Set(direction, "mouseLook", look);
            Make.Set(camera.gameObject.AddComponent(typeof(Player).Assembly.GetType("ScanRaycast")), "mCamera", camera,
                "mRaycaster", camera.gameObject.AddComponent<GraphicRaycaster>(), "DEBUG", false);
        }

        /// <summary>The range UI of the scene being built (the scene that the truck left keeps its own until it is unloaded).</summary>
        private static ShootingRangeUI RangeUI;

        /// <summary>The range's UI; each window's listeners are added by ShootingRangeUI itself.</summary>
        private static void BuildRangeUI()
        {
            Canvas canvas = Make.Canvas("ShootingRangeUI", typeof(CanvasGroup), typeof(ShootingRangeUI));
            Transform ui = canvas.transform;
            ShootingRangeUI rangeUI = RangeUI = canvas.GetComponent<ShootingRangeUI>();

            AmmunitionTray ammo = Make.UI<AmmunitionTray>("AmmunitionTray", ui);
            Make.Set(ammo, "ammoAmount", Make.Text("Ammo", ammo.transform), "fireSelectorStateIcon", Make.UI<Image>("FireMode", ammo.transform),
                "safe", GameData.BlankSprite, "single", GameData.BlankSprite, "three", GameData.BlankSprite, "auto", GameData.BlankSprite);
            ShowAvailableGuns guns = Make.UI<ShowAvailableGuns>("AvailableGuns", ui);
            GameObject display = UIPrefab("AvailableGun", typeof(Image), typeof(AvailableGunDisplay));
            Make.Set(display.GetComponent<AvailableGunDisplay>(), "displayBG", display.GetComponent<Image>(), "gunIcon", Make.UI<Image>("Icon", display.transform),
                "gunKey", Make.Text("Key", display.transform), "activeGunBG", GameData.BlankSprite, "availableGunBG", GameData.BlankSprite);
            Make.Set(guns, "display", display);
            DistanceRangeDisplay distance = Make.UI<DistanceRangeDisplay>("Distance", ui);
            Make.Set(distance, "distanceDisplay", Make.Text("Metres", distance.transform));

            SportShootingTargetWindow score = Make.UI<SportShootingTargetWindow>("TargetScore", ui);
            RectTransform face = (RectTransform)Make.UI("Target", score.transform, typeof(Image)).transform;
            face.sizeDelta = new Vector2(200f, 200f);
            Make.Text("LastLabel", score.transform, "ShootingRange/L_LAST_SCORE");
            TextMeshProUGUI last = Make.Text("Last", score.transform);
            Make.Text("TotalLabel", score.transform, "ShootingRange/L_TOTAL_SCORE");
            Make.Set(score, "lastScore", last, "totalScore", Make.Text("Total", score.transform), "target", face,
                "standardHitDecal", UIPrefab("HitMark", typeof(Image)), "greenHitDecal", Make.UI("LastHit", face, typeof(Image)).transform);

            Make.Set(rangeUI, "visibility", canvas.GetComponent<CanvasGroup>(), "questInstructionsWindow", QuestInstructions(ui),
                "workspaceDescription", Description(ui), "gameNavigation", Navigation(ui), "confirmWindow", ConfirmWindow("ConfirmWindow", ui),
                "sportShootingTarget", score, "distanceRangeDisplay", distance, "ammunitionTray", ammo, "availableGunsDisplay", guns,
                "notifications", Notifications(ui), "cursorHintsDisplay", CursorHints(ui), "locationSelectionWindow", LocationSelection(ui));
            foreach (FieldInfo f in typeof(ShootingRangeUI).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                if (f.IsDefined(typeof(SerializeField)) && f.GetValue(rangeUI) == null)
                    f.SetValue(rangeUI, Make.Hidden(f.Name, ui, typeof(CanvasGroup), f.FieldType).GetComponent(f.FieldType));
        }

        /// <summary>An object with a box collider of that size at that place (a tag when given).</summary>
        private static GameObject Block(string name, Transform parent, string tag, Vector3 position, Vector3 size)
        {
            GameObject go = Make.Go(name, parent, typeof(BoxCollider));
            go.transform.position = position;
            go.GetComponent<BoxCollider>().size = size;
            if (tag != null)
                go.tag = tag;
            return go;
        }

        /// <summary>The bullet marks: a blank splash and hole for every kind of surface.</summary>
        private static void BulletMarks()
        {
            HitDecals decals = Make.Go<HitDecals>("HitDecals");
            decals.DecalsParent = decals.transform;
            decals.BaseDecalScale = decals.pelletDecalScale = new Vector3(0.02f, 0.02f, 0.02f);
            GameObject splash = Make.Prefab("Splash", typeof(ParticleSystem)), mark = Make.Prefab("Bullet hole", typeof(MeshRenderer));
            foreach (FieldInfo f in typeof(HitDecals).GetFields())
                if (f.FieldType == typeof(GameObject) || f.FieldType == typeof(GameObject[]))
                    f.SetValue(decals, f.FieldType == typeof(GameObject) ? splash : new[] { mark });
        }

        /// <summary>The pickup that drives back from a range: a post with the trunk, and the drawer beside it that a click
        /// sends to the workshop.</summary>
        private static void RangePickup(Vector3 at, LocationScene here)
        {
            GameObject truck = Make.Go("Pickup", null, typeof(Outlinable), typeof(ShootingRangePickup));
            truck.transform.position = at;
            ShootingRangePickup pickup = truck.GetComponent<ShootingRangePickup>();
            pickup.cameraPosition = pickup.cameraFocus = pickup.goalSpritePosition = truck.transform;
            pickup.shootingRangePostIcon = pickup.shootingRangePostImage = GameData.BlankSprite;
            Make.Set(pickup, "outline", truck.GetComponent<Outlinable>(), "instantTrunkOpener", TrunkOpener(truck.transform),
                "locationsLoadingData", Locations(here), "onCursorOverInfoKey", "GAME_UI/L_CURSOR_HINT_TRUCK_AVAILABLE",
                "shootingRangePostNameLocalizationKey", "ShootingRange/PICKUP", "shootingRangePostDescriptionLocalizationKey", "ShootingRange/PICKUP_DESC");
            Block("Body", truck.transform, "Metal", at, new Vector3(1.8f, 1.6f, 1.6f)).layer = 15;
            GameObject drawer = Block("PickupDrawer", truck.transform, "Metal", at + new Vector3(0.8f, 0.2f, 0f), new Vector3(0.4f, 0.2f, 0.4f));
            drawer.layer = 10;
            drawer.AddComponent<Outlinable>();
            drawer.AddComponent<PickupGunDrower>().NameKey = "ShootingRange/PICKUP";
            Make.Set(drawer.GetComponent<PickupGunDrower>(), "onCursorOverInfoPickUpKey", "ShootingRange/L_CURSOR_HINT_GO_TO_WORKSHOP");
        }

        /// <summary>The truck's trunk: its animator's Open parameter follows the trunk.</summary>
        public static PickupOpener TrunkOpener(Transform truck)
        {
            PickupOpener opener = Make.Go("Trunk", truck, typeof(Animator), typeof(PickupOpener)).GetComponent<PickupOpener>();
            opener.anim = opener.GetComponent<Animator>();
            opener.paramName = "Open";
            return Make.Set(opener, "openTrunk", true);
        }

        /// <summary>The places the truck drives to, the current one shaded; the killhouse (CQB) is shut in the prologue.</summary>
        public static List<LocationLoadingData> Locations(LocationScene current)
        {
            List<LocationLoadingData> list = new List<LocationLoadingData>();
            foreach (LocationScene scene in new[] { LocationScene.workshop, LocationScene.shootingRange, LocationScene.CQB })
                list.Add(Make.Set(new LocationLoadingData { locationScene = scene, locationImage = GameData.BlankSprite, isLockedForDemo = scene == LocationScene.CQB,
                    currentLocation = scene == current }, "locationNameLocKey", "GAME_UI/L_LOCATION_NAME_" + scene.ToString().ToUpperInvariant()));
            return list;
        }

        /// <summary>A text that an I2 Localize fills from a term with parameters (set by the game).</summary>
        private static TextMeshProUGUI LocalizedText(string name, Transform parent)
        {
            TextMeshProUGUI text = Make.Text(name, parent);
            text.gameObject.AddComponent<Localize>();
            text.gameObject.AddComponent<LocalizationParamsManager>();
            return text;
        }

        private static T LocalizedText<T>(string name, Transform parent, string label, string parameters) where T : Component
        {
            TextMeshProUGUI text = LocalizedText(name, parent);
            return Make.Set(text.gameObject.AddComponent<T>(), label, text.GetComponent<Localize>(), parameters, text.GetComponent<LocalizationParamsManager>());
        }

        /// <summary>A window that sizes itself to its content: its group, the content (returned) and the layout.</summary>
        private static T LayoutWindow<T>(string name, Transform parent, out Transform content) where T : WindowWithAutomaticLayout
        {
            T window = Make.Hidden(name, parent, typeof(CanvasGroup), typeof(VerticalLayoutGroup), typeof(T)).GetComponent<T>();
            content = Make.UI("Content", window.transform).transform;
            return Make.Set(window, "visibility", window.GetComponent<CanvasGroup>(), "window", content.gameObject, "resizableWindow", window.transform,
                "windowLayoutGroup", window.GetComponent<VerticalLayoutGroup>());
        }

        /// <summary>The quest's task list: a header, a row per task (name and description) and the rows of parts and sub-tasks.</summary>
        public static QuestInstructionsWindow QuestInstructions(Transform parent)
        {
            QuestInstructionsWindow window = LayoutWindow<QuestInstructionsWindow>("QuestInstructions", parent, out Transform content);
            GameObject header = Make.UI("Header", content), counter = Make.UI("PartsCounter", content);
            GameObject task = UIPrefab("QuestTask", typeof(QuestTaskDisplay));
            Make.Set(task.GetComponent<QuestTaskDisplay>(), "nameRect", task.transform,
                "taskName", LocalizedText<QuestTaskLocalizedTextDisplay>("Name", task.transform, "displayLabel", "displayParams"),
                "taskDescription", LocalizedText<QuestTaskLocalizedTextDisplay>("Description", task.transform, "displayLabel", "displayParams"));
            GameObject item = UIPrefab("QuestTaskItem", typeof(QuestTaskListItem), typeof(ActionOnPointerHover));
            Make.Set(item.GetComponent<QuestTaskListItem>(), "itemName", Make.Text("Name", item.transform), "itemValue", Make.Text("Value", item.transform), "nameRect", item.transform,
                "hoover", item.GetComponent<ActionOnPointerHover>());
            return Make.Set(window, "windowHeader", header, "windowName", Make.Text("Name", header.transform), "windowIcon", Make.UI<Image>("Icon", header.transform),
                "questTaskDisplay", task, "questTaskDisplaysContainer", Make.UI("Tasks", content).transform, "questTaskListItemDisplay", item,
                "questTaskListContainer", Make.UI("Items", content).transform, "partsCounter", Make.Text("Count", counter.transform), "partsCounterContainer", counter);
        }

        /// <summary>The description of the place (workspace, machine or post) under the cursor.</summary>
        public static WorkspaceDescriptionWindow Description(Transform parent)
        {
            WorkspaceDescriptionWindow window = LayoutWindow<WorkspaceDescriptionWindow>("Description", parent, out Transform content);
            return Make.Set(window, "workspaceName", Make.Text("Name", content), "workspaceIcon", Make.UI<Image>("Icon", content),
                "workspaceImage", Make.UI<Image>("Image", content), "workspaceDescription", Make.Text("Text", content));
        }

        /// <summary>The navigation bar: a key (or mouse button) and what it does, per request of the game.</summary>
        public static GameNavigationWindow Navigation(Transform parent)
        {
            GameNavigationWindow window = Make.UI<GameNavigationWindow>("Navigation", parent);
            GameObject key = UIPrefab("NavigationKey", typeof(NavigationKeyDisplay));
            GameObject keyName = UIPrefab("KeyName", typeof(NavigationKeyKeyDisplay));
            Make.Set(keyName.GetComponent<NavigationKeyKeyDisplay>(), "keyDisplay", Make.Text("Text", keyName.transform));
            NavigationKeyBackgroundDisplay Background(string name)
            {
                NavigationKeyBackgroundDisplay background = Make.UI<NavigationKeyBackgroundDisplay>(name, key.transform);
                NavigationKeyKeyDisplay single = Make.UI<NavigationKeyKeyDisplay>("Button", background.transform);
                Make.Set(single, "keyDisplay", Make.Text("Text", single.transform));
                LocalizedMessage description = Make.UI<LocalizedMessage>("Description", background.transform);
                description.messageTest = Make.Text("Text", description.transform);
                description.messageParams = description.gameObject.AddComponent<LocalizationParamsManager>();
                return Make.Set(background, "keyDisplayPrefab", keyName, "keyDisplaysParent", background.transform, "keyDescription", description, "keyDisplay", single);
            }
            Make.Set(key.GetComponent<NavigationKeyDisplay>(), "keyDisplay", Background("Key"), "mouseDisplay", Background("Mouse"));
            return Make.Set(window, "navigationKeyDisplay", key, "navigationKeysContainer", window.transform);
        }

        /// <summary>The hints beside the cursor: a key (or mouse button) and what it does.</summary>
        public static CursorHintsDisplay CursorHints(Transform parent)
        {
            CursorHintsDisplay hints = Make.UI("CursorHints", parent, typeof(CanvasGroup), typeof(CursorHintsDisplay)).GetComponent<CursorHintsDisplay>();
            GameObject hint = UIPrefab("CursorHint", typeof(CursorHintKeyDisplay));
            CursorHintKeyBackgroundDisplay key = Make.UI<CursorHintKeyBackgroundDisplay>("Key", hint.transform);
            Make.Set(key, "keyValue", Make.Text("Value", key.transform), "mouseIcon", Make.Text("Mouse", key.transform), "keyImageBG", Make.UI<Image>("Background", key.transform));
            TextMeshProUGUI description = LocalizedText("Description", hint.transform);
            Make.Set(hint.GetComponent<CursorHintKeyDisplay>(), "displayLabel", description.GetComponent<Localize>(), "displayParams", description.GetComponent<LocalizationParamsManager>(),
                "keyDescriptionBG", description.rectTransform, "keyBackgroundDisplay", key, "keyBackgroundsContainer", key.transform);
            return Make.Set(hints, "cursorHintDisplayDisplay", hint, "cursorHintsContainer", hints.transform, "visibility", hints.GetComponent<CanvasGroup>());
        }

        /// <summary>The notification bar (reload, safety...).</summary>
        public static InGameNotifications Notifications(Transform parent)
        {
            InGameNotifications notifications = Make.Hidden("Notifications", parent, typeof(InGameNotifications)).GetComponent<InGameNotifications>();
            TextMeshProUGUI message = LocalizedText("Message", notifications.transform);
            return Make.Set(notifications, "notificationLabel", message.GetComponent<Localize>(), "notificationParams", message.GetComponent<LocalizationParamsManager>(),
                "notificationTextRect", message.rectTransform, "notificationBG", notifications.transform);
        }

        /// <summary>The places to drive to, a selector each; its button (Location) drives there, unless the place is shut.</summary>
        public static LocationSelectionWindow LocationSelection(Transform parent)
        {
            LocationSelectionWindow window = Make.Hidden("LocationSelectionWindow", parent, typeof(LocationSelectionWindow)).GetComponent<LocationSelectionWindow>();
            Make.Text("Title", window.transform, "GAME_UI/L_SELECT_LOCATION");
            GameObject selector = UIPrefab("LocationSelector", typeof(LocationSelector));
            GameObject available = Make.UI("Available", selector.transform), locked = Make.UI("Locked", selector.transform);
            Button button = Make.Button("Location", available.transform, "GAME_UI/B_DRIVE");
            PersistentCall call = button.gameObject.AddComponent<PersistentCall>();
            call.button = button;
            call.target = selector.GetComponent<LocationSelector>();
            call.method = nameof(LocationSelector.Select);
            TextMeshProUGUI lockedMessage = LocalizedText("Message", locked.transform);
            lockedMessage.GetComponent<Localize>().mTerm = "GAME_UI/L_LOCATION_LOCKED";
            Make.Set(selector.GetComponent<LocationSelector>(), "sectionAvailable", available, "sectionLocked", locked, "locationName", Make.Text("Name", selector.transform),
                "locationImage", Make.UI<Image>("Image", selector.transform), "shadow", Make.UI<Image>("Shadow", selector.transform), "button", button,
                "lockedMessage", lockedMessage.GetComponent<LocalizationParamsManager>());
            return Make.Set(window, "locationSelectorPrefab", selector, "locationSelectorsParent", window.transform);
        }
    }
}
