// The range games, each started at its board and played to the window that ends it: target shooting's minute counts
// the targets hit and their points, and its sharpshooter game, with the rifle brought as the prologue's second contract,
// plays its three rounds of one round each at the 200 m targets, then a shot at a target folded away scores nothing in a
// minute or with one magazine; trap (with the second gun, the shotgun, after the warning for the first, no shotgun)
// counts the discs hit of twenty and rates them, then competitive skeet's first station scores hits; the indoor lanes'
// minute adds up the hanging targets' points, a shot at a sheet raised out of view hitting nothing; the killhouse, in the
// CQB scene, takes the run's time less the points of the targets hit; and leaving the killhouse mid-run warns, then ends
// the run.
using System.Linq;
using System.Text.RegularExpressions;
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
        /// <summary>The prologue played to the range (Random seeded; its second job the tutorial's, or the one given), where the
        /// gun in hand is reloaded and the player strafes along the firing line to a post's x (a second a metre), if asked.</summary>
        internal static void ToRange(string strafe = null, System.Action secondJob = null)
        {
            TutorialTests.ToRange(secondJob);
            Run("key R", "wait 3");
            if (strafe != null)
                Run("hold " + strafe[0], "wait " + strafe.Substring(1), "release " + strafe[0], "wait 2");
        }

        /// <summary>The rifle contract (RIFLE_SIGHTING) taken as the prologue's "one more contract": its dirty magazine stripped,
        /// cleaned, oiled and put back, the rifle tested. The tutorial's pistol, in the truck, also has a "magazine mesh": the
        /// rifle's is the first in the hierarchy.</summary>
        private static void RifleJob()
        {
            TutorialTests.ContractToTheAssemblyTable("RIFLE_SIGHTING", "Case AK47(Clone)");
            Hold("magazine mesh 1");
            Run("wait 3", "click SummaryButton", "wait 1", "click LeaveForNow", "wait 2", "click Cleaning", "wait 1", "click ConfirmParts", "wait 2", "click CleaningRag", "wait 2",
                "click CleaningPart", "hold Mouse0", "wait 8", "release Mouse0", "wait 4", "click LeaveWorkspace", "wait 2", "click AssemblyTable", "wait 3", "click OilRag",
                "wait 3", "click magazine mesh 1", "wait 5");
            Hold("magazine mesh 1");
            Run("wait 4", "click FinishWork", "wait 3", "hold D", "wait 2", "release D", "click TestingTable", "wait 3", "click magazine mesh 1", "wait 2",
                "click bolt_carrier mesh", "wait 1", "click trigger_group mesh", "wait 1", "click receiver mesh", "wait 1", "click trigger_group mesh", "wait 31",
                "click receiver mesh", "wait 1", "click receiver mesh", "wait 3", "click FinishWork", "wait 3");
        }

        private static float Points => CombatPlayer.INSTANCE.CurrentGun.mQuest.PointsFromShooting;

        private static string Screen => Host.Screen().Replace("\r", "");

        [Fact]
        public void TargetShootingMinuteCountsTheTargetsHitAndTheRifleShootsSharpshooter() => Isolated.Run(() =>
        {
            ToRange("D40", RifleJob);
            Run("click TargetShootingBoard", "wait 2", "click TargetOneMinute", "click Gun(Clone)", "click StartTargetShooting", "wait 2", "key H", "wait 1", "key E", "wait 5");
            float before = Points;
            FoldableTarget up = System.Array.Find(Object.FindObjectsOfType<FoldableTarget>(), t => t.IsShown && t.ShootingDistance == 20)
                ?? System.Array.Find(Object.FindObjectsOfType<FoldableTarget>(), t => t.IsShown);
            Run("click " + up.name, "wait 30", "click Backstop", "wait 32");
            Assert.True(Points > before);
            Assert.Contains($"Shooting result\n  Targets hit: 1. Points: {Points - before}.", Screen);
            Run("click CloseInfo");
            Assert.False(TargetShootingGameController.INSTANCE.isTargetGamePlaying);

            // Sharpshooter offers the rifle alone. Its magazine takes one round a reload: the game starts once one is loaded,
            // each round shows one 200 m target and ends with the shot; R loads the next round's.
            Run("click TargetShootingBoard", "wait 2", "click TargetSharpshooter");
            Assert.Contains("buttons: TargetOneMag, TargetOneMinute, TargetSharpshooter, TargetFreeShooting, Gun(Clone), LeaveTargetShooting", Screen);
            Run("click Gun(Clone)", "click StartTargetShooting", "wait 2", "key H", "wait 1", "key R", "wait 3", "key E", "wait 5");
            Assert.Equal("AK47", CombatPlayer.INSTANCE.CurrentGun.mTemplate.GunID);
            before = Points;
            for (int round = 0; round < 3; round++)
            {
                up = System.Array.Find(Object.FindObjectsOfType<FoldableTarget>(), t => t.IsShown && t.ShootingDistance == 200);
                // Aimed down the sights (the right button; a reload ends the aim): from the hip the spread is wider than a
                // target at 200 m.
                Run("key Mouse1", "wait 2", "click " + up.name, "wait 3");
                if (round < 2)
                    Run("key R", "wait 6");
            }
            Assert.True(Points > before);
            // The result window lists the three rounds, whose points add up to what the rifle's quest gained.
            Assert.Contains("Shooting result\n  Round 1: ", Screen);
            MatchCollection rounds = Regex.Matches(Screen, @"Round (\d): (\d+) points in [\d.]+ s, score -?[\d.]+ /");
            Assert.Equal(new[] { "1", "2", "3" }, rounds.Select(m => m.Groups[1].Value));
            Assert.Equal(Points - before, rounds.Sum(m => int.Parse(m.Groups[2].Value)));
            Run("click CloseInfo");
            Assert.False(TargetShootingGameController.INSTANCE.isTargetGamePlaying);

            // A shot at a target folded away (under its row's baffle) scores nothing, in a minute or with one magazine; a
            // raised one scores.
            Run("click TargetShootingBoard", "wait 2", "click TargetOneMinute", "click Gun(Clone)", "click StartTargetShooting", "wait 2", "key R", "wait 3",
                "key E", "wait 4");
            before = Points;
            FoldableTarget folded = System.Array.Find(Object.FindObjectsOfType<FoldableTarget>(), t => !t.IsShown && t.ShootingDistance == 20);
            Run("click " + folded.name, "wait 2");
            Assert.Equal(before, Points);
            Run("wait 60");
            Assert.Contains("Shooting result\n  Targets hit: 0. Points: 0.", Screen);
            Run("click CloseInfo", "click TargetShootingBoard", "wait 2", "click TargetOneMag", "click Gun(Clone)", "click StartTargetShooting", "wait 2", "key H", "wait 1",
                "key R", "wait 3", "key E", "wait 6");
            folded = System.Array.Find(Object.FindObjectsOfType<FoldableTarget>(), t => !t.IsShown && t.ShootingDistance == 20);
            Run("click " + folded.name, "wait 2");
            Assert.Equal(before, Points);
            Assert.Contains("Targets hit\n  0 / 5", Screen);
            up = System.Array.Find(Object.FindObjectsOfType<FoldableTarget>(), t => t.IsShown);
            Run("click " + up.name, "wait 2");
            Assert.True(Points > before);
            Assert.Contains("Targets hit\n  1 / 5", Screen);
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
            // The last disc is hit too: after the twentieth throw the summary waits for the discs still in the air.
            for (int i = 0; i < 20; i++)
            {
                Run("key E");
                if (i < 4 || i == 19)
                    Run("wait 0.3", "click Disc(Clone)");
                Run("wait " + (i < 4 ? 30 : 1));
            }
            Run("wait 3");
            int hits = (int)(Points - before) / 10;
            Assert.InRange(hits, 1, 9);
            Assert.Contains($"Discs hit: {hits} of 20. / Keep practising.", Screen);

            // Competitive skeet, with the shotgun reloaded: at the first station's waypoint E calls the high house's disc, thrown
            // after a countdown.
            Run("click CloseInfo", "key R", "wait 3", "click SkeetBoard", "wait 2", "click SkeetCompetitive", "click Gun(Clone) 2", "click StartSkeet", "click CloseInfo", "wait 2");
            Walk(-58f, 13f);
            before = Points;
            Run("click CloseInfo", "wait 1", "key E", "wait 3.3", "click Disc(Clone)", "wait 5");
            Assert.Contains("Station\n  1\n  Hits\n  1", Screen);
            Assert.True(Points > before);
        });

        [Fact]
        public void IndoorLanesMinuteAddsUpTheTargetsPoints() => Isolated.Run(() =>
        {
            string errors = "";
            Application.logMessageReceived += (message, stackTrace, type) => errors += type == LogType.Error ? message + "\n" : "";
            ToRange("D70");
            // The game's first target comes down as the countdown ends (the targets' reset and the countdown take 7.5 s):
            // it is shot as it comes to rest, another one 30 s later while it slides.
            Run("click IndoorBoard", "wait 2", "click IndoorOneMinute", "click CloseInfo", "wait 2", "key E", "wait 2", "key E", "wait 8.8");
            float before = Points;
            for (int i = 0; i < 2; i++)
            {
                IndoorShootingTarget up = System.Array.Find(Object.FindObjectsOfType<IndoorShootingTarget>(), t => t.isTargetShown && !t.isTargetShotted);
                Run("click " + up.name, "wait 30");
                // A shot at a sheet still raised out of view hits nothing.
                if (i == 0)
                    Run("click " + System.Array.Find(Object.FindObjectsOfType<IndoorShootingTarget>(), t => !t.isTargetShown && !t.isTargetShotted).name);
            }
            Run("wait 5");
            int hits = (int)(Points - before) / 10, points = 0;
            foreach (IndoorShootingTarget target in Object.FindObjectsOfType<IndoorShootingTarget>())
                points += target.Points;
            Assert.InRange(hits, 1, 2);
            Assert.Contains($"Score\n  Targets hit: {hits}. Points: {points}.", Screen);
            Assert.DoesNotContain("Hited target not exist in list", errors);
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

        [Fact]
        public void IndoorLanesMinuteStartsWhenStartIsPressedBeforeAnyTargetIsUp() => Isolated.Run(() =>
        {
            ToRange("D70");
            Run("click IndoorBoard", "wait 2", "click IndoorOneMinute", "click CloseInfo", "wait 2", "key E", "key E", "wait 70");
            Assert.Contains("Score\n  Targets hit: 0.", Screen);
        });
    }
}
