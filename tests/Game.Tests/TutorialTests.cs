// The prologue's tutorial, the UI tutorials and the help: a new game tours the workshop, then hands over the first
// contract on the PC's tutorial page; at progression level 2 a new game prepares the range trip (the own gun in the
// safe); the assembly table's tutorial shows once per player, not again after a restart, and its page comes after the
// table's own in the Help; the Help key opens the workshop's pages (a tutorial page is skipped away from its table; the
// video page plays its clip).
using System.IO;
using Start;
using UnityEngine;
using UnityEngine.Video;
using Workspaces;
using Xunit;
using static Game.Tests.Commands;

namespace Game.Tests
{
    public class TutorialTests
    {
        [Fact]
        public void ANewGameToursTheWorkshopThenHandsOverTheFirstContract() => Isolated.Run(() =>
        {
            NewGame();
            Assert.Contains("Welcome to your workshop! Take a look around first.", Host.Screen());
            Run("click Ok", "wait 1");
            Assert.Contains("Take a tour of the workshop\n  Click each marked place to see what it is for.", Host.Screen());
            // Only the tour's places answer until the tour is over: the shipping table shows no description.
            Run("click ShippingTable", "wait 1");
            Assert.DoesNotContain("Bring a gun here first", Host.Screen());
            Run("click TourPC", "click TourAssemblyTable", "click TourCleaning", "click TourPaintingTable", "wait 1");
            Assert.Contains("A client has sent you a job. Go to the PC and take it.", Host.Screen());
            Run("click Ok", "click PC", "wait 1");
            Assert.Contains("Your first contract: a service pistol that needs cleaning and a new part.", Host.Screen());
            Run("click TakeTutorialJob", "wait 2");
            Quest quest = Assert.Single(Quest.ACTIVE_QUESTS);
            Assert.Equal("Quests/TUTORIAL_FIRST", quest.localizationKeyTitle);
            Assert.Contains("Open the gun case", Host.Screen());
            Assert.Equal(new IClickable[] { quest.mCase }, ManageEvents.LOCK_INTERACTIONS);
        });

        [Fact]
        public void AtLevelTwoANewGamePutsTheOwnGunInTheSafe() => Isolated.Run(() =>
        {
            NewGame(before: "type DevSetProgress 2");
            Assert.Contains("Your own gun is in the safe. Take it and the finished guns to the truck.", Host.Screen());
            Gun gun = Assert.Single(Storage.INSTANCE.Guns);
            Assert.Equal("shotgun", gun.mTemplate.GunID);
            Assert.Contains(gun.mQuest, Quest.OWNED_QUESTS);
        });

        /// <summary>A new game for the profile (chosen by the line), a contract taken on the job board and its pistol brought
        /// to the assembly table, where stripping begins.</summary>
        private static void ToTheAssemblyTable(string profile)
        {
            NewGame(profile);
            Run("click PC", "click JobsLink", Accept("PISTOL_CLEANUP"), "click Yes", "click LeavePC", "wait 1");
            Walk(2f, 0f);
            Run("click CaseSlot0", "click Yes", "wait 5", "click StartJob", "wait 3", "click AssemblyTable", "wait 3");
            Assert.Equal(Phase.Disassembly, Quest.CURRENT_PHASE);
        }

        private const string AssemblyTutorial = "This is the assembly table, where guns are taken apart and put back together.";

        [Fact]
        public void TheAssemblyTutorialShowsOnceAndNotAfterARestart()
        {
            string dir = Isolated.NewDataDir();
            try
            {
                Isolated.Run(() =>
                {
                    ToTheAssemblyTable("type ProfileName Tester");
                    Assert.Contains(AssemblyTutorial + "\n  Next\n  Close", Host.Screen());
                    Run("click NextStep");
                    Assert.Contains("The job's goals for this gun.", Host.Screen());
                    Run("click CloseTutorial");
                    Assert.DoesNotContain("The job's goals for this gun.", Host.Screen());
                    // At the table, the Help key shows its page, then the page that shows the tutorial again.
                    Run("key H", "wait 1");
                    Assert.Contains("Hold on a part to take it off or put it back, in the order the gun allows.", Host.Screen());
                    Run("click HelpRight", "wait 1");
                    Assert.Contains("Show the assembly table tutorial", Host.Screen());
                }, dir);
                Isolated.Run(() =>
                {
                    ToTheAssemblyTable("click SelectProfile1");
                    Assert.DoesNotContain(AssemblyTutorial, Host.Screen());
                }, dir);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void TheHelpKeyOpensTheWorkshopsPages() => Isolated.Run(() =>
        {
            NewGame();
            Run("key H", "wait 1");
            string screen = Host.Screen();
            Assert.Contains("Your workshop: take contracts on the PC", screen);
            Assert.DoesNotContain("Welcome to your workshop!", screen);
            // The assembly tutorial's page is skipped away from the assembly table.
            Run("click HelpRight", "wait 1");
            Assert.Contains("How to strip a gun", Host.Screen());
            VideoPlayer video = Object.FindObjectOfType<VideoPlayer>();
            Assert.Same(Resources.Load<VideoClip>("Help/Videos/Workshop"), video.clip);
            Assert.True(video.isPlaying);
            Run("key H", "wait 1");
            Assert.DoesNotContain("How to strip a gun", Host.Screen());
            Assert.Contains("Welcome to your workshop!", Host.Screen());
        });
    }
}
