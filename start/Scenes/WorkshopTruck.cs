// The Workshop scene's pickup truck: the storage in its bed (PickupStorage, four slots, the trunk) that takes the guns
// for the range, the drawer that puts the carried gun in or lists the guns to take out, the steering wheel that drives
// to the range (GoToShootingRange), and the windows that the workshop's UI (GameUI) shows for it: the guns in the
// truck (TrunkGunSelectorWindow, a GunSelectorForTruck per slot, the guns in the safe to add) and the places to go.
using System.Collections.Generic;
using EPOOutline;
using Shooting;
using UnityEngine;
using UnityEngine.UI;
using UserInterface;
using Workspaces;

namespace Start
{
    public static partial class Scenes
    {
        static partial void BuildWorkshopTruck()
        {
            GameObject truck = Make.Go("Pickup", null, typeof(BoxCollider), typeof(Outlinable), typeof(PickupStorage));
            truck.transform.position = new Vector3(-6f, 0.8f, 6.5f);
            truck.GetComponent<BoxCollider>().size = new Vector3(2f, 1.2f, 2f);
            truck.layer = 10;
            PickupStorage storage = truck.GetComponent<PickupStorage>();
            storage.NameKey = storage.workspaceNameLocalizationKey = "Workspace/PICKUP_TRUCK";
            storage.workspaceIcon = GameData.BlankSprite;
            storage.mCameraPosRot = Place("PickupView", new Vector3(-6f, 2f, 4f), truck.transform);
            storage.FPSControllerLocator = Place("BehindThePickup", new Vector3(-6f, 1f, 3.5f), truck.transform);
            storage.InteractionLocator = storage.GunPlacementLocator = Place("PickupHands", new Vector3(-6f, 1.4f, 5.2f), truck.transform);
            storage.Slots = new Transform[4];
            for (int i = 0; i < storage.Slots.Length; i++)
                storage.Slots[i] = Place("Slot" + i, new Vector3(-6.6f + 0.4f * i, 1.4f, 6.5f), truck.transform);
            storage.trunkOpener = TrunkOpener(truck.transform);
            Make.Set(storage, "locationsLoadingData", Locations(LocationScene.workshop));

            GameObject drawer = Block("PickupDrawer", truck.transform, "Metal", new Vector3(-6f, 1f, 5.3f), new Vector3(0.6f, 0.2f, 0.2f));
            drawer.layer = 11;
            drawer.AddComponent<Outlinable>();
            drawer.AddComponent<PickupGunDrower>().NameKey = "Workspace/PICKUP_TRUCK";
            GameObject wheel = Block("SteeringWheel", truck.transform, "Metal", new Vector3(-5.2f, 1.3f, 6.2f), new Vector3(0.1f, 0.4f, 0.4f));
            wheel.layer = 11;
            wheel.AddComponent<Outlinable>();
            PickupSteeringWheel steering = wheel.AddComponent<PickupSteeringWheel>();
            steering.NameKey = "Workspace/PICKUP_TRUCK";
            steering.workspaceIcon = GameData.BlankSprite;
            steering.goalSpritePosition = wheel.transform;
            steering.OnClickEvent.AddListener(storage.GoToShootingRange);
            storage.GoToRangeClickable = wheel;

            // The workshop's UI (GameUI, built by the workshop's core) shows these windows.
            GameUI gameUI = Object.FindObjectOfType<GameUI>();
            Make.Set(gameUI, "trunkGunSelectorWindow", TrunkGunSelector(gameUI.transform), "locationSelectionWindow", LocationSelection(gameUI.transform));
            // The truck is left through the workspace's buttons (it refuses Cancel): completed here unless done before.
            WorkspaceFinishingButtons buttons = Make.Get<WorkspaceFinishingButtons>(gameUI, "workspaceButtons");
            if (Make.Get<Button>(buttons, "btnLeave") != null)
                return;
            GameObject withGun = Make.UI("WithGun", buttons.transform), withParts = Make.UI("WithParts", buttons.transform);
            Make.Set(buttons, "workspaceWithGun", withGun, "workspaceWithParts", withParts, "visibility", buttons.GetComponent<CanvasGroup>(),
                "btnFinish", Make.Button("FinishWork", withGun.transform, "GAME_UI/B_FINISH_WORK"), "btnLeaveForNow", Make.Button("LeaveForNow", withGun.transform, "GAME_UI/B_LEAVE_FOR_NOW"),
                "btnLeave", Make.Button("LeaveWorkspace", withParts.transform, "GAME_UI/L_LEAVE_TABLE"));
        }

        /// <summary>The guns in the truck: a selector per slot (the gun's name and picture, details, remove; add from the safe
        /// on an empty slot) and the list of the safe's guns to add.</summary>
        public static TrunkGunSelectorWindow TrunkGunSelector(Transform parent)
        {
            TrunkGunSelectorWindow window = Make.Hidden("TrunkGunSelectorWindow", parent, typeof(TrunkGunSelectorWindow)).GetComponent<TrunkGunSelectorWindow>();
            Make.Text("Title", window.transform, "GAME_UI/L_GUNS_IN_TRUCK");
            List<GunSelectorForTruck> selectors = new List<GunSelectorForTruck>();
            for (int i = 1; i <= 4; i++)
            {
                GunSelectorForTruck selector = Make.UI<GunSelectorForTruck>("TruckSlot" + i, window.transform);
                GameObject info = Make.UI("GunInfo", selector.transform);
                Make.Set(selector, "gunName", Make.Text("GunName", info.transform), "gunImage", Make.UI<Image>("GunImage", info.transform), "gunInfoWindow", info,
                    "btnRemove", Make.Button("RemoveGun" + i, info.transform, "GAME_UI/B_REMOVE_GUN_FROM_TRUCK", selector.RemoveGun).gameObject,
                    "btnAdd", Make.Button("AddGun" + i, selector.transform, "GAME_UI/B_ADD_GUN_TO_TRUCK", selector.AddGun).gameObject);
                Make.Button("GunDetails" + i, info.transform, null, selector.ShowGunDetails);
                selectors.Add(selector);
            }
            Make.Button("CloseTruck", window.transform, "GAME_UI/B_CLOSE", window.CloseWindow);
            TrunkSelectorGunsFromStorage storage = Make.Hidden("GunsInSafe", window.transform, typeof(TrunkSelectorGunsFromStorage)).GetComponent<TrunkSelectorGunsFromStorage>();
            GameObject gun = UIPrefab("SafeGun", typeof(TrunkStorageGunSelector));
            Make.Set(gun.GetComponent<TrunkStorageGunSelector>(), "gunImage", Make.UI<Image>("GunImage", gun.transform), "gunName", Make.Text("GunName", gun.transform));
            PersistentCall call = Make.Button("SafeGunSelect", gun.transform, null).gameObject.AddComponent<PersistentCall>();
            call.button = call.GetComponent<Button>();
            call.target = gun.GetComponent<TrunkStorageGunSelector>();
            call.method = nameof(TrunkStorageGunSelector.SelectGun);
            Make.Set(storage, "gunSelectorPrefab", gun, "gunSelectorsParent", storage.transform);
            return Make.Set(window, "storageGunsSelector", storage, "selectors", selectors);
        }
    }
}
