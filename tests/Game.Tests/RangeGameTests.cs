// The range games, each started at its board and played to the window that ends it: target shooting's minute counts
// the targets hit and their points; trap (with the second gun, the shotgun, after the warning for the first, no shotgun)
// counts the discs hit of twenty and rates them, then competitive skeet's first station scores hits; the indoor lanes'
// minute adds up the hanging targets' points; the killhouse, in the CQB scene, takes the run's time less the points of
// the targets hit; and leaving the killhouse mid-run warns, then ends the run.
using Controllers;
using Shooting;
using Start;
using UnityEngine;
using Xunit;
using static Game.Tests.Commands;

namespace Game.Tests
{
    public class RangeGameTests
    {
        /// <summary>The prologue played to the range (Random seeded), where the first gun, the slim pistol, is reloaded
        /// and the player strafes along the firing line to a post's x (a second a metre), if asked.</summary>
        internal static void ToRange(string strafe = null)
        {
            TutorialTests.ToRange();
            Run("key R", "wait 3");
            if (strafe != null)
                Run("hold " + strafe[0], "wait " + strafe.Substring(1), "release " + strafe[0], "wait 2");
        }

        private static float Points => CombatPlayer.INSTANCE.CurrentGun.mQuest.PointsFromShooting;

        private static string Screen => Host.Screen().Replace("\r", "");

        [Fact]
        public void TargetShootingMinuteCountsTheTargetsHit() => Isolated.Run(() =>
        {
            ToRange("D40");
            Run("click TargetShootingBoard", "wait 2", "click TargetOneMinute", "click Gun(Clone)", "click StartTargetShooting", "wait 2", "key H", "wait 1", "key E", "wait 5");
            float before = Points;
            FoldableTarget up = System.Array.Find(Object.FindObjectsOfType<FoldableTarget>(), t => t.IsShown && t.ShootingDistance == 20)
                ?? System.Array.Find(Object.FindObjectsOfType<FoldableTarget>(), t => t.IsShown);
            Run("click " + up.name, "wait 30", "click Backstop", "wait 32");
            Assert.True(Points > before);
            Assert.Contains($"Shooting result\n  Targets hit: 1. Points: {Points - before}.", Screen);
            Run("click CloseInfo");
            Assert.False(TargetShootingGameController.INSTANCE.isTargetGamePlaying);
        });

        [Fact]
        public void TrapCountsTheDiscsHitOfTwentyThenACompetitiveStationScoresHits() => Isolated.Run(() =>
        {
            ToRange("A40");
            // The shotgun is the second gun: drawn, then chosen at the board after the warning for the first, a pistol.
            Run("key Alpha2", "wait 1", "key R", "wait 3", "click SkeetBoard", "wait 2", "click SkeetTrap", "click Gun(Clone)", "click StartSkeet");
            Assert.Contains("Skeet is shot with a shotgun. Play with this gun anyway?", Screen);
            Run("click No", "click Gun(Clone) 2", "click StartSkeet", "click CloseInfo", "wait 2", "click CloseInfo");
            Assert.Contains("Discs\n  0/20", Screen);
            float before = Points;
            for (int i = 0; i < 20; i++)
            {
                Run("key E");
                if (i < 4)
                    Run("wait 0.3", "click Disc(Clone)");
                Run("wait " + (i < 4 ? 30 : 1));
            }
            Run("wait 3");
            int hits = (int)(Points - before) / 10;
            Assert.InRange(hits, 1, 9);
            Assert.Contains($"Discs hit: {hits} of 20. / Keep practising.", Screen);

            // Competitive skeet: at the first station's waypoint E calls the high house's disc, thrown after a countdown.
            Run("click CloseInfo", "click SkeetBoard", "wait 2", "click SkeetCompetitive", "click Gun(Clone) 2", "click StartSkeet", "click CloseInfo", "wait 2");
            Walk(-58f, 13f);
            before = Points;
            Run("click CloseInfo", "wait 1", "key E", "wait 3.3", "click Disc(Clone)", "wait 5");
            Assert.Contains("Station\n  1\n  Hits\n  1", Screen);
            Assert.True(Points > before);
        });

        [Fact]
        public void IndoorLanesMinuteAddsUpTheTargetsPoints() => Isolated.Run(() =>
        {
            ToRange("D70");
            // The game's first target comes down as the countdown ends (the targets' reset and the countdown take 7.5 s):
            // it is shot as it comes to rest, another one 30 s later while it slides.
            Run("click IndoorBoard", "wait 2", "click IndoorOneMinute", "click CloseInfo", "wait 2", "key E", "wait 2", "key E", "wait 8.8");
            float before = Points;
            for (int i = 0; i < 2; i++)
            {
                IndoorShootingTarget up = System.Array.Find(Object.FindObjectsOfType<IndoorShootingTarget>(), t => t.isTargetShown && !t.isTargetShotted);
                Run("click " + up.name, "wait 30");
            }
            Run("wait 5");
            int hits = (int)(Points - before) / 10, points = 0;
            foreach (IndoorShootingTarget target in Object.FindObjectsOfType<IndoorShootingTarget>())
                points += target.Points;
            Assert.InRange(hits, 1, 2);
            Assert.Contains($"Score\n  Targets hit: {hits}. Points: {points}.", Screen);
        });

        /// <summary>A new game at progression level 2, whose own shotgun, taken from the safe, is carried into the CQB scene
        /// (from the workshop: at the range a direct load skips the pickup's trip, which hands the range's singletons over);
        /// there he starts the killhouse's fixed targets game at its board, steps to the start, starts the run and enters
        /// the first room.</summary>
        private static void ToKillhouse()
        {
            NewGame(before: "type DevSetProgress 2");
            Run("click Ok", "wait 1", "hold D", "wait 7", "release D", "click SafeDoor", "wait 1", "click SelectSafeGun", "click TakeGunFromSafe", "wait 2");
            // A direct load: no command reaches the killhouse, which the prologue (this build) keeps locked as for the demo.
            Assert.True(PersistingSceneSwitcher.INSTANCE.LoadCQBRange());
            Run("wait 13", "key R", "wait 3", "click KillhouseBoard", "wait 2", "click KillhouseStatic", "click CloseInfo", "wait 2",
                "hold W", "wait 3", "release W", "wait 1", "key E", "wait 3.5", "hold W", "wait 5", "release W", "wait 1");
        }

        [Fact]
        public void KillhouseTakesTheRunsTimeLessTheTargetsPoints() => Isolated.Run(() =>
        {
            ToKillhouse();
            Run("click Enemy1", "wait 30", "click Hostage1", "wait 30");
            // On to the exit in short legs: the view, turned onto the hostage, keeps the walk near the middle of the rooms.
            foreach (float z in new[] { 28f, 33f, 38f, 43f, 45f })
                Walk(10f, z);
            float time = KillhouseGameController.INSTANCE.killhouseTime;
            Assert.True(time > 60f);
            Assert.Contains($"Result: {time - 2f + 5f:F2} (time {time:F2} s less the points). Enemies hit: 1 of 3, 2 points. Hostages hit: 1 of 1, -5 points.", Screen);
        });

        [Fact]
        public void LeavingTheKillhouseMidRunWarnsThenEndsIt() => Isolated.Run(() =>
        {
            ToKillhouse();
            Run("hold D", "wait 4.5");
            Assert.Contains("You are leaving the game's area: go back, or the game ends.", Screen);
            Run("wait 3.5");
            Assert.Contains("The game ended: you left its area.", Screen);
            Assert.False(KillhouseGameController.INSTANCE.isKillhouseGamePlaying);
        });
    }
}
