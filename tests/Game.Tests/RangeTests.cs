// The trip to the shooting range: the truck refuses to leave with fewer guns than the prologue asks; with three it
// drives to the range, where a shot that hits the raised target scores into the gun's quest, and driving back saves
// the points.
using System.IO;
using System.IO.Compression;
using Controllers;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class RangeTests
    {
        [Fact]
        public void ThreeGunsDriveToTheRangeWhereAHitScoresIntoTheQuest() => Isolated.Run(() =>
        {
            Host.Boot();
            Host.Execute("wait 15");
            Host.Execute("click NewGame");
            Host.Execute("type ProfileName Tester");
            Host.Execute("wait 15");
            // Three contracts taken (the job board's Accept); their guns come out of the cases as the contract hands them over.
            for (int i = 0; i < 3; i++)
                Internetz.INSTANCE.PlayerTookQuest(Internetz.INSTANCE.AvailableQuests[0]);
            foreach (string line in new[] { "wait 1", "hold A", "wait 6", "release A", "hold W", "wait 3", "release W", "wait 1" })
                Host.Execute(line);
            for (int i = 0; i < 3; i++)
            {
                Gun gun = Quest.ACTIVE_QUESTS[i].mGun;
                gun.UnFreeze();
                Assert.True(Player.INSTANCE.PickGun(gun, Vector3.zero));
                foreach (string line in new[] { "wait 1", "click PickupDrawer", "wait 1", "click LeaveWorkspace", "wait 1" })
                    Host.Execute(line);
                if (i == 1)
                {
                    Host.Execute("click SteeringWheel");
                    Assert.Contains("Put three guns in the truck before you drive to the range.", Host.Screen());
                    Host.Execute("click Ok");
                }
            }
            Host.Execute("click SteeringWheel");
            Host.Execute("click Location");
            Host.Execute("wait 13");
            Assert.StartsWith("scenes: Player ShootingRange", Host.Screen());

            foreach (string line in new[] { "key R", "wait 3", "click Lane1Button", "wait 2", "click Face", "wait 1" })
                Host.Execute(line);
            Quest quest = CombatPlayer.INSTANCE.CurrentGun.mQuest;
            Assert.True(quest.PointsFromShooting > 0);
            Assert.Contains("Total\n  " + quest.PointsFromShooting + "\n", Host.Screen().Replace("\r", ""));

            Host.Execute("click PickupDrawer");
            Assert.Contains("All guns are tested. Finish the prologue?", Host.Screen());
            using GZipStream save = new GZipStream(File.OpenRead(Path.Combine(Application.persistentDataPath, "SavedGame/Tester/autosave_0.sgx")), CompressionMode.Decompress);
            Assert.Contains($"<pointsFromShooting>{quest.PointsFromShooting}</pointsFromShooting>", new StreamReader(save).ReadToEnd());
        });
    }
}
