// The range games, each started at its board and played to the window that ends it: target shooting's minute counts
// the targets hit and their points; trap (after the warning for a gun that is no shotgun) counts the discs hit of
// twenty and rates them; the indoor lanes' minute adds up the hanging targets' points; the killhouse, in the CQB scene,
// takes the run's time less the points of the targets hit; and leaving the killhouse mid-run warns, then ends the run.
using System.Reflection;
using Controllers;
using Shooting;
using Start;
using UnityEngine;
using UnityEngine.EventSystems;
using UserInterface;
using Xunit;

namespace Game.Tests
{
    public class RangeGameTests
    {
        private static void Do(params string[] lines)
        {
            foreach (string line in lines)
                Host.Execute(line);
        }

        /// <summary>A new game whose first three contracts' guns ride to the range; there the first is reloaded and the
        /// player strafes along the firing line to a post's x (a second a metre). Random is seeded: the shots' spread.</summary>
        private static void ToRange(string strafe)
        {
            Random.InitState(19);
            Host.Boot();
            Do("wait 15", "click NewGame", "type ProfileName Tester", "wait 15");
            for (int i = 0; i < 3; i++)
                Internetz.INSTANCE.PlayerTookQuest(Internetz.INSTANCE.AvailableQuests[0]);
            Do("wait 1", "hold A", "wait 6", "release A", "hold W", "wait 3", "release W", "wait 1");
            for (int i = 0; i < 3; i++)
            {
                Quest.ACTIVE_QUESTS[i].mGun.UnFreeze();
                Player.INSTANCE.PickGun(Quest.ACTIVE_QUESTS[i].mGun, Vector3.zero);
                Do("wait 1", "click PickupDrawer", "wait 1", "click LeaveWorkspace", "wait 1");
            }
            Do("click SteeringWheel", "click Location", "wait 13", "key R", "wait 3", "hold " + strafe[0], "wait " + strafe.Substring(1), "release " + strafe[0], "wait 2");
        }

        private static float Points => CombatPlayer.INSTANCE.CurrentGun.mQuest.PointsFromShooting;

        private static string Screen => Host.Screen().Replace("\r", "");

        [Fact]
        public void TargetShootingMinuteCountsTheTargetsHit() => Isolated.Run(() =>
        {
            ToRange("D40");
            Do("click TargetShootingBoard", "wait 2", "click TargetOneMinute", "click Gun(Clone)", "click StartTargetShooting", "wait 2", "key H", "wait 1", "key E", "wait 5");
            float before = Points;
            FoldableTarget up = System.Array.Find(Object.FindObjectsOfType<FoldableTarget>(), t => t.IsShown && t.ShootingDistance == 20)
                ?? System.Array.Find(Object.FindObjectsOfType<FoldableTarget>(), t => t.IsShown);
            Do("click " + up.name, "wait 30", "click Backstop", "wait 32");
            Assert.True(Points > before);
            Assert.Contains($"Shooting result\n  Targets hit: 1. Points: {Points - before}.", Screen);
            Do("click CloseInfo");
            Assert.False(TargetShootingGameController.INSTANCE.isTargetGamePlaying);
        });

        private static void Aim(Vector3 point)
        {
            BoxCollider mark = new GameObject("AimMark").AddComponent<BoxCollider>();
            mark.transform.position = point;
            typeof(Host).GetMethod("Aim", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { Camera.main, mark, false });
            Object.Destroy(mark.gameObject);
        }

        [Fact]
        public void TrapCountsTheDiscsHitOfTwentyAndRatesThem() => Isolated.Run(() =>
        {
            ToRange("A40");
            int shotgun = ShootingRange.INSTANCE.AvailableGuns.FindIndex(g => g.mTemplate.Tags.Contains(TagOfGun.Shotgun));
            Do("key Alpha" + (shotgun + 1), "wait 1", "key R", "wait 3", "click SkeetBoard", "wait 2", "click SkeetTrap");
            // The gun toggles are copies of one prefab: each is clicked as itself.
            ShowAvailableGunsInteractive guns = Object.FindObjectOfType<ShowAvailableGunsInteractive>();
            UIInput.Click(guns.displays[shotgun == 0 ? 1 : 0].gameObject);
            Do("click StartSkeet");
            Assert.Contains("Skeet is shot with a shotgun. Play with this gun anyway?", Screen);
            Do("click No");
            UIInput.Click(guns.displays[shotgun].gameObject);
            Do("click StartSkeet", "click CloseInfo", "wait 2", "click CloseInfo");
            Assert.Contains("Discs\n  0/20", Screen);
            float before = Points;
            Aim(GameObject.Find("TrapHouse").transform.position + new Vector3(0f, 3f, 3f));
            for (int i = 0; i < 20; i++)
            {
                Do("key E");
                if (i < 4)
                    Do("wait 0.3", "click Disc(Clone)");
                Do("wait " + (i < 4 ? 30 : 1));
            }
            Do("wait 3");
            int hits = (int)(Points - before) / 10;
            Assert.InRange(hits, 1, 9);
            Assert.Contains($"Discs hit: {hits} of 20. / Keep practising.", Screen);
        });

        [Fact]
        public void IndoorLanesMinuteAddsUpTheTargetsPoints() => Isolated.Run(() =>
        {
            ToRange("D70");
            // The game's first target comes down as the countdown ends (the targets' reset and the countdown take 7.5 s):
            // it is shot as it comes to rest, another one 30 s later while it slides.
            Do("click IndoorBoard", "wait 2", "click IndoorOneMinute", "click CloseInfo", "wait 2", "key E", "wait 2", "key E", "wait 8.8");
            float before = Points;
            for (int i = 0; i < 2; i++)
            {
                IndoorShootingTarget up = System.Array.Find(Object.FindObjectsOfType<IndoorShootingTarget>(), t => t.isTargetShown && !t.isTargetShotted);
                Do("click " + up.name, "wait 30");
            }
            Do("wait 5");
            int hits = (int)(Points - before) / 10, points = 0;
            foreach (IndoorShootingTarget target in Object.FindObjectsOfType<IndoorShootingTarget>())
                points += target.Points;
            Assert.InRange(hits, 1, 2);
            Assert.Contains($"Score\n  Targets hit: {hits}. Points: {points}.", Screen);
        });

        /// <summary>A new game whose first contract's gun the player takes out of its case and carries into the CQB scene,
        /// loaded as the truck has the scene switcher load it (the prologue shuts the CQB trip itself); there he starts
        /// the killhouse's fixed targets game at its board, steps to the start, starts the run and enters the first room.</summary>
        private static void ToKillhouse()
        {
            Host.Boot();
            Do("wait 15", "click NewGame", "type ProfileName Tester", "wait 15");
            Internetz.INSTANCE.PlayerTookQuest(Internetz.INSTANCE.AvailableQuests[0]);
            Do("wait 1");
            Gun gun = Quest.ACTIVE_QUESTS[0].mGun;
            gun.UnFreeze();
            gun.transform.SetParent(Player.INSTANCE.transform);
            Assert.True(PersistingSceneSwitcher.INSTANCE.LoadCQBRange());
            Do("wait 13", "key R", "wait 3", "click KillhouseBoard", "wait 2", "click KillhouseStatic", "click CloseInfo", "wait 2",
                "hold W", "wait 3", "release W", "wait 1", "key E", "wait 3.5", "hold W", "wait 5", "release W", "wait 1");
        }

        [Fact]
        public void KillhouseTakesTheRunsTimeLessTheTargetsPoints() => Isolated.Run(() =>
        {
            ToKillhouse();
            Do("click Enemy1", "wait 30", "click Hostage1", "wait 30");
            Aim(new Vector3(10f, 1.6f, 55f));
            Do("hold W", "wait 22", "release W", "wait 1");
            float time = KillhouseGameController.INSTANCE.killhouseTime;
            Assert.True(time > 60f);
            Assert.Contains($"Result: {time - 2f + 5f:F2} (time {time:F2} s less the points). Enemies hit: 1 of 3, 2 points. Hostages hit: 1 of 1, -5 points.", Screen);
        });

        [Fact]
        public void LeavingTheKillhouseMidRunWarnsThenEndsIt() => Isolated.Run(() =>
        {
            ToKillhouse();
            Do("hold D", "wait 4.5");
            Assert.Contains("You are leaving the game's area: go back, or the game ends.", Screen);
            Do("wait 3.5");
            Assert.Contains("The game ended: you left its area.", Screen);
            Assert.False(KillhouseGameController.INSTANCE.isKillhouseGamePlaying);
        });
    }
}
