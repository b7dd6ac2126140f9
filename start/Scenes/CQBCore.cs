// The CQB scene's core: the range that takes the guns brought in the truck (ShootingRange), the player's place on
// arrival, the ground, the bullet marks, the pickup truck that drives back (ShootingRangePickup and its drawer), and the
// range's UI (ShootingRangeUI, as on the shooting range) with the windows that the killhouse opens.
using Controllers;
using Shooting;
using UnityEngine;
using UserInterface;

namespace Start
{
    public static partial class Scenes
    {
        static partial void BuildCQBCore()
        {
            Make.Go<ShootingRange>("ShootingRange");
            Place("CQBStart", new Vector3(10f, 1f, 15f)).gameObject.AddComponent<Teleport>().IsImmediate = true;
            Block("Ground", null, "Ground", new Vector3(10f, -0.5f, 30f), new Vector3(40f, 1f, 50f));

            BulletMarks();
            RangePickup(new Vector3(7f, 0.8f, 16f), LocationScene.CQB);

            BuildRangeUI();
            MiniGameWindows(RangeUI);
        }
    }
}
