// The CQB scene's core: the range that takes the guns brought in the truck (ShootingRange), the player's place on
// arrival, the ground, the bullet marks, the pickup truck that drives back (ShootingRangePickup and its drawer), and the
// range's UI (ShootingRangeUI, as on the shooting range) with the windows that the killhouse opens.
using System.Reflection;
using Controllers;
using EPOOutline;
using Shooting;
using UnityEngine;
using UserInterface;
using Workspaces;

namespace Start
{
    public static partial class Scenes
    {
        static partial void BuildCQBCore()
        {
            Make.Go<ShootingRange>("ShootingRange");
            Place("CQBStart", new Vector3(10f, 1f, 15f)).gameObject.AddComponent<Teleport>().IsImmediate = true;
            Block("Ground", null, "Ground", new Vector3(10f, -0.5f, 30f), new Vector3(40f, 1f, 50f));

            HitDecals decals = Make.Go<HitDecals>("HitDecals");
            decals.DecalsParent = decals.transform;
            decals.BaseDecalScale = decals.pelletDecalScale = new Vector3(0.02f, 0.02f, 0.02f);
            GameObject splash = Make.Prefab("Splash", typeof(ParticleSystem)), mark = Make.Prefab("Bullet hole", typeof(MeshRenderer));
            foreach (FieldInfo f in typeof(HitDecals).GetFields())
                if (f.FieldType == typeof(GameObject) || f.FieldType == typeof(GameObject[]))
                    f.SetValue(decals, f.FieldType == typeof(GameObject) ? splash : new[] { mark });

            // The pickup that drives back, beside the start: a post with the trunk, and the drawer that a click sends to the workshop.
            GameObject truck = Make.Go("Pickup", null, typeof(Outlinable), typeof(ShootingRangePickup));
            truck.transform.position = new Vector3(7f, 0.8f, 16f);
            ShootingRangePickup pickup = truck.GetComponent<ShootingRangePickup>();
            pickup.cameraPosition = pickup.cameraFocus = pickup.goalSpritePosition = truck.transform;
            pickup.shootingRangePostIcon = pickup.shootingRangePostImage = GameData.BlankSprite;
            Make.Set(pickup, "outline", truck.GetComponent<Outlinable>(), "instantTrunkOpener", TrunkOpener(truck.transform),
                "locationsLoadingData", Locations(LocationScene.CQB), "onCursorOverInfoKey", "GAME_UI/L_CURSOR_HINT_TRUCK_AVAILABLE",
                "shootingRangePostNameLocalizationKey", "ShootingRange/PICKUP", "shootingRangePostDescriptionLocalizationKey", "ShootingRange/PICKUP_DESC");
            Block("Body", truck.transform, "Metal", truck.transform.position, new Vector3(1.8f, 1.6f, 1.6f)).layer = 15;
            GameObject drawer = Block("PickupDrawer", truck.transform, "Metal", new Vector3(7.8f, 1f, 16f), new Vector3(0.4f, 0.2f, 0.4f));
            drawer.layer = 10;
            drawer.AddComponent<Outlinable>();
            drawer.AddComponent<PickupGunDrower>().NameKey = "ShootingRange/PICKUP";
            Make.Set(drawer.GetComponent<PickupGunDrower>(), "onCursorOverInfoPickUpKey", "ShootingRange/L_CURSOR_HINT_GO_TO_WORKSHOP");

            BuildRangeUI();
            MiniGameWindows(Object.FindObjectOfType<ShootingRangeUI>());
        }
    }
}
