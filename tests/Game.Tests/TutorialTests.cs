// The prologue's tutorial, the UI tutorials and the help: a new game tours the workshop, then the tutorial leads through
// the first contract's pistol and a second contract's shotgun to the truck, which takes the own gun from the safe as
// the third to the range, where a hit with each gun scores into its quest, and the truck saves the points, then
// finishes the prologue into the main menu; at progression level 2 a new game prepares the range trip (the own gun in the
// safe, named among the current jobs once taken out); the assembly table's tutorial shows once per player, not again after a restart, and its page comes after the
// table's own in the Help; the Help key opens the workshop's pages (a tutorial page is skipped away from its table; the
// video page plays its clip).
using System.IO;
using System.IO.Compression;
using Controllers;
using Shooting;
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
        /// <summary>The prologue as a player plays it, to the shooting range: the workshop's tour (only its places answer); the
        /// tutorial's pistol stripped, its dirty part cleaned, the broken one bought and replaced, oiled, put back together
        /// slim, painted, tested and put in the truck; the second contract's shotgun likewise (its configuration's settings
        /// toggled), or the job given in its place; the truck refuses to leave with two guns; the own shotgun from the safe,
        /// and the drive. Key texts are checked on the way. Random is seeded: the shots' spread at the range.</summary>
        internal static void ToRange(System.Action secondJob = null)
        {
            Random.InitState(19);
            NewGame();
            Assert.Contains("Welcome to your workshop! Take a look around first.", Host.Screen());
            Run("click Ok", "wait 1", "click ShippingTable", "wait 1");
            Assert.DoesNotContain("Bring a gun here first", Host.Screen());
            Run("click TourPC", "click TourAssemblyTable", "click TourCleaning", "click TourPaintingTable", "wait 1");
            Assert.Contains("A client has sent you a job. Go to the PC and take it.", Host.Screen());
            Run("click Ok", "click PC", "wait 1", "click TakeTutorialJob", "wait 2");
            Assert.Equal("Quests/TUTORIAL_FIRST", Assert.Single(Quest.ACTIVE_QUESTS).localizationKeyTitle);
            Assert.Contains("Open the gun case", Host.Screen());

            Run("hold D", "wait 3.93", "release D", "wait 1", "hold S", "wait 2.33", "release S", "wait 1", "click Case pistol(Clone)", "wait 1",
                "click Yes", "wait 5", "click StartJob", "wait 3", "click AssemblyTable", "wait 3", "click SelectConfiguration 2",
                "click MountConfiguration", "wait 2");
            // The pick-up is a drag: the click on the PC, higher on screen, moves the cursor up while the button is held.
            Run("click frame mesh", "hold Mouse0", "wait 1", "click PC", "wait 12");
            Assert.Contains("Put the gun down when you have seen enough", Host.Screen());
            Run("key Mouse1", "wait 3");
            Assert.Contains("Take the gun apart", Host.Screen());
            Holds(2, "recoil_spring mesh", "magazine mesh", "grips mesh", "grips MinorScrew", "grips MinorPunch", "slide mesh", "barrel mesh");
            Run("wait 7");
            Assert.Contains("The gun's parts", Host.Screen());
            Run("click SummaryButton", "wait 2");
            Holds(2, "magazine mesh");
            Run("click LeaveForNow", "wait 3", "click FirstCleaning", "wait 2", "click ConfirmParts", "wait 2", "click CleaningRag", "wait 2",
                "click CleaningPart", "hold Mouse0", "wait 8", "release Mouse0", "wait 4", "click LeaveWorkspace", "wait 2",
                "click PC", "wait 2", "click BuyTutorialPart", "wait 2", "hold S", "wait 2", "release S", "hold D", "wait 2", "release D",
                "click AssemblyTable", "wait 3");
            Holds(2, "magazine mesh");
            Run("click ReplacementPart(Clone) 2", "click ConfirmReplacement", "wait 3", "click OilRag", "wait 3", "click slide mesh", "wait 5",
                "click magazine mesh", "wait 5");
            Holds(2, "slide mesh", "barrel mesh", "recoil_spring mesh", "magazine mesh");
            Run("wait 3");
            Assert.Contains("Leave the table and take the gun", Host.Screen());
            Run("click FinishWork", "wait 3", "click PaintingTable", "wait 3", "click FinishWork", "wait 3", "click Yes", "wait 3",
                "click PaintingTable", "wait 3", "click FinishWork", "wait 1", "click Yes", "wait 5", "hold D", "wait 2", "release D");
            Test("magazine mesh", "slide mesh", "frame mesh", "barrel mesh");
            ToTruck(8);
            Assert.Contains("Well done! Take one more contract on the PC.", Host.Screen());

            Run("click Ok", "wait 1");
            WalkTo("PC", 3);
            (secondJob ?? ShotgunJob)();
            ToTruck(8);
            Assert.Contains("Your own gun is in the safe. Take it and the finished guns to the truck.", Host.Screen());
            Run("click Ok", "wait 1", "click SteeringWheel");
            Assert.Contains("Put three guns in the truck before you drive to the range.", Host.Screen());

            Run("click Ok", "wait 1");
            WalkTo("SafeDoor", 12);
            Run("wait 2", "click SelectSafeGun", "click TakeGunFromSafe", "wait 2");
            WalkTo("Pickup", 12);
            Run("wait 3", "click Ok", "wait 1", "click PickupDrawer", "wait 3", "click SteeringWheel", "wait 2", "click Location", "wait 20");
            Assert.StartsWith("scenes: Player ShootingRange", Host.Screen());
        }

        /// <summary>From the PC's home page, the contract taken on the job board and its gun, out of the case at the shipping
        /// table, brought to the assembly table.</summary>
        internal static void ContractToTheAssemblyTable(string contract, string gunCase) =>
            Run("wait 1", "click JobsLink", "wait 1", Accept(contract), "wait 1", "click Yes", "wait 1", "click LeavePC", "wait 2",
                "hold W", "wait 4", "release W", "click " + gunCase, "wait 1", "click Yes", "wait 5", "click StartJob", "wait 3",
                "click AssemblyTable", "wait 3");

        /// <summary>The tutorial's second contract, a shotgun: stripped completely, cleaned, oiled, put back together and tested.</summary>
        private static void ShotgunJob()
        {
            ContractToTheAssemblyTable("TUTORIAL_SECOND", "Case shotgun(Clone)");
            Run("click SettingToggle 3", "wait 1", "click SettingToggle 4", "wait 1");
            Holds(3, "magazine_cap mesh", "barrel mesh 1", "forend mesh", "trigger_group mesh", "stock mesh", "stock MinorScrew");
            Run("wait 5", "click SummaryButton", "wait 1", "click LeaveForNow", "wait 2", "click Cleaning", "wait 1", "click ConfirmParts", "wait 2", "click CleaningRag", "wait 2",
                "click CleaningPart", "hold Mouse0", "wait 12", "release Mouse0", "wait 4", "click LeaveWorkspace", "wait 2",
                "click AssemblyTable", "wait 3", "click OilRag", "wait 3");
            foreach (string part in new[] { "receiver mesh", "magazine_cap mesh", "barrel mesh 1", "forend mesh", "trigger_group mesh", "stock mesh" })
                Run("click " + part, "wait 4");
            Holds(3, "trigger_group mesh", "forend mesh", "stock mesh", "stock MinorScrew", "barrel mesh 1", "magazine_cap mesh");
            Run("wait 3", "click FinishWork", "wait 3", "hold D", "wait 2", "release D");
            Test("magazine_cap mesh", "forend mesh", "trigger_group mesh", "receiver mesh");
        }

        /// <summary>Holds on each part in turn, waiting so long after each.</summary>
        private static void Holds(float wait, params string[] parts)
        {
            foreach (string part in parts)
                Hold(part, wait);
        }

        /// <summary>Walks forward to the object, facing it, for so many seconds.</summary>
        private static void WalkTo(string name, float seconds) => Run("click " + name, "hold W", "wait " + seconds, "release W", "click " + name);

        /// <summary>The testing table's tests on the gun: loaded, cocked, the trigger on Safe, the selector to fire, the trigger
        /// through the firing, the selector back to Safe; then the table left.</summary>
        private static void Test(string magazine, string action, string trigger, string selector) =>
            Run("click TestingTable", "wait 3", "click " + magazine, "wait 2", "click " + action, "wait 1", "click " + trigger, "wait 1",
                "click " + selector, "wait 1", "click " + trigger, "wait 31", "click " + selector, "wait 3", "click FinishWork", "wait 3");

        /// <summary>Walks to the truck with the gun and puts it in the truck's drawer.</summary>
        private static void ToTruck(float seconds)
        {
            WalkTo("Pickup", seconds);
            Run("wait 3", "click PickupDrawer", "wait 3");
        }

        [Fact]
        public void ThePrologueGoesFromTheTourToTheRangeAndEndsInTheMainMenu() => Isolated.Run(() =>
        {
            ToRange();
            // A shot with each gun on the first lane's raised target: the hit scores into the gun's quest.
            Run("key R", "wait 3", "click Lane1Button", "wait 2", "click Face", "wait 1");
            Quest quest = CombatPlayer.INSTANCE.CurrentGun.mQuest;
            Assert.True(quest.PointsFromShooting > 0);
            Assert.Contains("Total\n  " + quest.PointsFromShooting + "\n", Host.Screen().Replace("\r", ""));
            Run("key Alpha2", "wait 2", "key R", "wait 3", "click Face", "wait 1", "key Alpha3", "wait 2", "key R", "wait 3", "click Face", "wait 1");
            Assert.All(ShootingRange.INSTANCE.AvailableGuns, g => Assert.True(g.mQuest.PointsFromShooting > 0));

            // The truck saves the points before it asks.
            Run("click PickupDrawer", "wait 1");
            Assert.Contains("All guns are tested. Finish the prologue?", Host.Screen());
            using (GZipStream save = new GZipStream(File.OpenRead(Path.Combine(Application.persistentDataPath, "SavedGame/Tester/autosave_0.sgx")), CompressionMode.Decompress))
                Assert.Contains($"<pointsFromShooting>{quest.PointsFromShooting}</pointsFromShooting>", new StreamReader(save).ReadToEnd());
            Run("click Yes", "wait 5");
            Assert.Contains("You have finished the prologue. Thank you for playing!", Host.Screen());
            Run("click PrologueToMenu", "wait 20");
            Assert.StartsWith("scenes: Player MainMenu", Host.Screen());
            // The range's points of interest went with its scene.
            Assert.Empty(ManageEvents.POINTS_OF_INTERESTS);
        });

        [Fact]
        public void AtLevelTwoANewGamePutsTheOwnGunInTheSafe() => Isolated.Run(() =>
        {
            NewGame(before: "type DevSetProgress 2");
            Assert.Contains("Your own gun is in the safe. Take it and the finished guns to the truck.", Host.Screen());
            Gun gun = Assert.Single(Storage.INSTANCE.Guns);
            Assert.Equal("shotgun", gun.mTemplate.GunID);
            Assert.Contains(gun.mQuest, Quest.OWNED_QUESTS);
            // Taken from the safe and put on the assembly table, it is listed among the current jobs under its own name.
            Run("click Ok", "wait 1");
            Walk(6.5f, 0f);
            Run("click SafeDoor", "wait 2", "click SelectSafeGun", "click TakeGunFromSafe", "wait 2");
            Walk(2f, 0f);
            Run("click AssemblyTable", "wait 3", "click LeaveForNow", "wait 2", "click PC", "wait 1", "click JobsLink", "click CurrentJobsLink");
            Assert.Contains("Your own shotgun\n  Contract: / The shotgun from your safe, to be tested at the range.", Host.Screen());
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
