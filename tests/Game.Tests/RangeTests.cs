// The trip to the shooting range: the truck refuses to leave with fewer guns than the prologue asks; with three it
// drives to the range, where a shot that hits the raised target scores into the gun's quest, and driving back saves
// the points.
using System.IO;
using System.IO.Compression;
using Controllers;
using Start;
using UnityEngine;
using Xunit;
using static Game.Tests.Commands;

namespace Game.Tests
{
    public class RangeTests
    {
        [Fact]
        public void ThreeGunsDriveToTheRangeWhereAHitScoresIntoTheQuest() => Isolated.Run(() =>
        {
            RangeGameTests.ToRange();
            Assert.StartsWith("scenes: Player ShootingRange", Host.Screen());
            Run("click Lane1Button", "wait 2", "click Face", "wait 1");
            Quest quest = CombatPlayer.INSTANCE.CurrentGun.mQuest;
            Assert.True(quest.PointsFromShooting > 0);
            Assert.Contains("Total\n  " + quest.PointsFromShooting + "\n", Host.Screen().Replace("\r", ""));

            Run("click PickupDrawer");
            Assert.Contains("All guns are tested. Finish the prologue?", Host.Screen());
            using GZipStream save = new GZipStream(File.OpenRead(Path.Combine(Application.persistentDataPath, "SavedGame/Tester/autosave_0.sgx")), CompressionMode.Decompress);
            Assert.Contains($"<pointsFromShooting>{quest.PointsFromShooting}</pointsFromShooting>", new StreamReader(save).ReadToEnd());
        });
    }
}
