// The machines, each driven to the end of one job: the lathe recrowns a pistol's dinged barrel step by step; a painting
// contract sent (its autosave keeping its work) brings the first level's progression letter, whose button has the CNC
// mill's new control panel delivered with a contract: the panel must replace the broken one before anything else answers,
// then the mill makes the contract's new trigger group for its cost and teaches milling, and the part, blued, oiled and
// put in, is tested, packed and sent for its pay; both machines modify a shotgun for the sporting configuration that its
// client wants (the lathe threads its barrel, the CNC mill lightens its trigger group), and the gun, sent, brings no
// second progression letter; the
// woodworking machine makes a new forend (marker, template off, band saw, file, sandpaper), its state surviving a save;
// the bench drill, with no job for a gun, shows its help and its switch works, and its held lever moves the quill.
using System.IO;
using System.IO.Compression;
using System.Linq;
using Quests;
using Start;
using UnityEngine;
using Workspaces;
using Xunit;
using static Game.Tests.Commands;

namespace Game.Tests
{
    public class MachineTests
    {
        /// <summary>A new game whose contract is taken on the job board, then started (Start).</summary>
        private static Quest Contract(string contract, params string[] strip)
        {
            NewGame();
            Run("click PC", "click JobsLink", Accept(contract), "click Yes", "click LeavePC", "wait 1");
            return Start(Quest.ACTIVE_QUESTS.Single(), strip);
        }

        /// <summary>The contract's case unpacked, the job started, the configuration that the client wants mounted, the gun
        /// stripped at the assembly table of the parts named (each held), the parts summary that then shows closed, the table
        /// left for now.</summary>
        private static Quest Start(Quest q, params string[] strip)
        {
            Walk(2f, 0f);
            Run("click " + q.mCase.transform.parent.name, "wait 1", "click Yes", "wait 5", "click StartJob", "wait 3", "click AssemblyTable", "wait 3");
            // The configuration buttons are listed in the gun's order of configurations.
            if (q.DesiredSubConfigIndex > 0)
                Run("click SelectConfiguration " + (q.DesiredSubConfigIndex + 1), "click MountConfiguration", "wait 1");
            foreach (string part in strip)
                Hold(part + " mesh");
            Assert.Equal(q.DesiredSubConfigIndex > 0 ? Phase.RemoveModify : Phase.Procurement, q.CurrentPhase);
            Run("wait 5", "click SummaryButton", "wait 1", "click LeaveForNow", "wait 2");
            return q;
        }

        /// <summary>A new game whose painting contract (the other contracts named taken too) is painted, tested, packed and
        /// sent: the first level's progression letter comes; its button, pressed on the PC, has the CNC mill's new control
        /// panel delivered with the level's progression contract, taken at once, which is returned.</summary>
        private static Quest CNCLetter(params string[] others)
        {
            NewGame();
            Run("click PC", "click JobsLink", Accept("SHOTGUN_PAINT"), "click Yes");
            Quest paint = Quest.ACTIVE_QUESTS.Single();
            foreach (string other in others)
                Run("click BrowseJobs", Accept(other), "click Yes");
            Run("click LeavePC", "wait 1");
            Walk(2f, 0f);
            Run("click " + paint.mCase.transform.parent.name, "wait 1", "click Yes", "wait 5", "click StartJob", "wait 3", "click PaintingTable", "wait 3",
                "click NewPaint", "wait 1", "click PickPlainColor", "click CreatePaint", "wait 2", "click receiver mesh", "wait 1", "click StickersTool", "wait 1",
                "click barrel mesh", "wait 1", "click FinishWork", "wait 1", "click Yes", "wait 3");
            TestPackAndSend();
            Assert.Contains(paint, Quest.FINISHED_QUESTS);
            // The autosave after the payment keeps the work that the contract took, as the job history shows it.
            Assert.DoesNotContain("Autosave failed", Host.Screen());
            Run("click JobsLink", "click HistoryLink");
            Assert.Contains("Shotgun paint job", Host.Screen());
            Assert.Contains("Painting\n  Testing", Host.Screen());
            string save = Directory.GetFiles(Path.Combine(Application.persistentDataPath, "SavedGame/Tester"), "autosave_*.sgx").OrderBy(File.GetLastWriteTimeUtc).Last();
            using (GZipStream zip = new GZipStream(File.OpenRead(save), CompressionMode.Decompress))
                Assert.Contains("<Phase>CustomPainting</Phase>", new StreamReader(zip).ReadToEnd());
            Run("click BrowserBack", "click BrowserBack");
            Assert.Equal(1, Player.INSTANCE.ProgressionSubLevel);
            Assert.False(Player.INSTANCE.IsCNCUnlocked);
            Run("click MailLink");
            Assert.Contains("I ordered a new control panel for your CNC mill. Replace the broken one and mill a trigger group for this client.\n  Take the job and the panel", Host.Screen());
            Run("click LetterButton(Clone)", "wait 2", "click LeavePC", "wait 1");
            Quest cnc = Quest.ACTIVE_QUESTS.Single(q => q.mQuestID == QuestID.CNC);
            Assert.Equal("Quests/PROGRESSION_CNC", cnc.localizationKeyTitle);
            return cnc;
        }

        /// <summary>The gun, finished at its table, tested at the testing table, packed at the shipping table and sent from the
        /// PC.</summary>
        private static void TestPackAndSend()
        {
            Walk(3.9f, -1.2f);
            Run("click TestingTable", "wait 3", "click magazine_cap mesh", "wait 2", "click forend mesh", "wait 1", "click trigger_group mesh", "wait 1",
                "click receiver mesh", "wait 1", "click trigger_group mesh", "wait 31", "click receiver mesh", "wait 3", "click FinishWork", "wait 3",
                "click ShippingTable", "wait 7", "key Mouse1", "wait 1", "click PC", "click JobsLink", "click CurrentJobsLink", "click Send", "wait 1");
        }

        /// <summary>Clicks each (a world object or a button), holds on those ending in '|', waits for "wait n".</summary>
        private static void Steps(params string[] steps)
        {
            foreach (string step in steps)
                if (step.StartsWith("wait"))
                    Run(step);
                else if (step.EndsWith("|"))
                    Run("click " + step.TrimEnd('|'), "hold Mouse0", "wait 4", "release Mouse0", "wait 1");
                else
                    Run("click " + step, "wait 1.5");
        }

        [Fact]
        public void LatheFixesTheDingedCrownStepByStep() => Isolated.Run(() =>
        {
            Quest q = Contract("PISTOL_CROWN", "recoil_spring", "barrel");
            Part barrel = q.mGun.GetPartByName("barrel");
            Assert.NotNull(barrel.mDamage);
            Walk(-2.5f, -3f);
            Steps("Lathe", "SelectOperation");
            Assert.Contains("Move the carriage away", Host.Screen());
            Steps("ApronWheel", "LathePiece", "ChuckKey", "SpindleLever", "CrossFeed|", "wait 2", "SpindleLever", "LatheFile", "LathePiece|");
            Assert.Contains("Release the chuck", Host.Screen());
            Steps("ChuckKey", "LathePiece");
            Assert.Null(barrel.mDamage);
            Assert.Empty(q.mGun.DamagedParts);
            Assert.False(barrel.CanFixDamage);
            Assert.Equal(StatusOfPart.OnTable, barrel.mStatus);
        });

        [Fact]
        public void TheCNCLettersPanelReplacesTheBrokenOneFirstThenTheMillMakesAPart() => Isolated.Run(() =>
        {
            Quest q = CNCLetter();
            // Until the new panel is in place, nothing else answers: the contract's case doesn't open.
            Walk(2f, 0f);
            Run("click " + q.mCase.transform.parent.name, "wait 1");
            Assert.Equal("nothing to click: Yes", Host.Execute("click Yes"));
            Walk(0f, -3f);
            Steps("NewCNCPanel", "BrokenCNCPanel");
            Assert.True(Player.INSTANCE.IsCNCUnlocked);
            Start(q, "trigger_group");
            Walk(0f, -3f);
            int money = Player.INSTANCE.Money;
            Steps("CNC", "SelectOperation", "CNCDoorButton", "CNCVise", "MillStock", "CNCVise", "CNCDoorButton", "CNCPanel", "wait 5",
                "CNCDoorButton", "CNCVise", "HalfBlockLift", "wait 3", "CNCVise", "CNCDoorButton", "CNCPanel", "wait 5", "CNCDoorButton");
            // The progression contract's first milling teaches the skill.
            Run("click CNCTray");
            Assert.Contains("New skill\n  Milling", Host.Screen());
            Assert.Equal(money - 60, Player.INSTANCE.Money);
            InfoOnPart made = Inventory.GET_AVAILABLE_PARTS(false, null).PartsInInventory.Single();
            Part trigger = q.mGun.GetPartByName("trigger_group");
            Assert.Same(made, trigger.mInfo);
            Assert.False(trigger.IsBroken);
            Assert.Equal(Surface.Rough, made.mSurface);
            // The new part, bare, is blued (the tanks prepared first), then oiled and put in at the assembly table; the gun is
            // tested, packed and sent for its pay.
            Run("key Escape", "wait 1");
            Walk(2f, 0f);
            Run("click AssemblyTable", "wait 3", "click LeaveForNow", "wait 2", "click OxidationBath", "wait 1", "click Yes", "wait 1",
                "click GasTank", "wait 1", "click Yes", "wait 1", "click NewGasTank", "wait 1", "click GasTank", "wait 1", "click TankHeating",
                "click BluingGloves", "click BluingApron", "click BluingFaceShield", "wait 2", "click OxidationBath", "wait 1", "click ConfirmParts", "wait 2");
            foreach (string tank in new[] { "SoapTank", "ColdWaterTank", "OxidationTank", "ColdWaterTank", "HotWaterTank" })
                Run("click " + tank, "wait 7");
            Run("wait 2", "click BasketHandle", "wait 2", "click LeaveWorkspace", "wait 2", "click AssemblyTable", "wait 3", "click OilRag", "wait 3",
                "click trigger_group mesh", "wait 5");
            Hold("trigger_group mesh");
            Run("wait 4", "click FinishWork", "wait 3");
            money = Player.INSTANCE.Money;
            TestPackAndSend();
            Assert.Contains(q, Quest.FINISHED_QUESTS);
            Assert.Equal(money + q.Reward, Player.INSTANCE.Money);
        });

        [Fact]
        public void LatheAndCNCModifyTheShotgunForItsSportingConfiguration() => Isolated.Run(() =>
        {
            CNCLetter("SHOTGUN_SPORTING");
            Walk(0f, -3f);
            Steps("NewCNCPanel", "BrokenCNCPanel");
            Quest q = Start(Quest.ACTIVE_QUESTS.Single(c => c.localizationKeyTitle == "Quests/SHOTGUN_SPORTING"), "magazine_cap", "barrel", "trigger_group");
            Part barrel = q.mGun.GetPartByName("barrel"), trigger = q.mGun.GetPartByName("trigger_group");
            int money = Player.INSTANCE.Money;
            Walk(-2.5f, -3f);
            Steps("Lathe", "SelectOperation", "ApronWheel", "LathePiece", "ChuckKey", "SpindleLever", "CrossFeed|", "wait 2", "SpindleLever", "ChuckKey", "LathePiece");
            Assert.Same(GameData.ShotgunChokeBarrel, barrel.mTemplate);
            Assert.False(barrel.NeedsModification);
            Assert.Equal(Phase.RemoveModify, q.CurrentPhase);

            Walk(0f, -3f);
            Steps("CNC", "SelectOperation", "CNCDoorButton", "CNCVise", "TriggerInVise", "CNCVise", "CNCDoorButton",
                "CNCPanel", "wait 5", "CNCDoorButton", "CNCVise", "TriggerInVise");
            Assert.Same(GameData.ShotgunLightTrigger, trigger.mTemplate);
            Assert.True(trigger.mMesh.mRenderer.enabled);
            // The gun is in its new configuration (no money taken for the modifications), the job on to its maintenance.
            Assert.Equal(1, q.mGun.CurrentConfig);
            Assert.Equal(Phase.Maintenance, q.CurrentPhase);
            Assert.Equal(money, Player.INSTANCE.Money);
            // Oiled where modified, put together, tested, packed and sent: the first level's progression letter, already in the
            // mailbox, doesn't come again, nor its contract.
            Run("key Escape", "wait 1");
            Walk(2f, 0f);
            Run("click AssemblyTable", "wait 3", "click OilRag", "wait 3", "click barrel mesh", "wait 5", "click trigger_group mesh", "wait 5");
            foreach (string part in new[] { "trigger_group", "barrel", "magazine_cap" })
                Hold(part + " mesh");
            Run("wait 4", "click FinishWork", "wait 3");
            TestPackAndSend();
            Assert.Contains(q, Quest.FINISHED_QUESTS);
            Run("click MailLink");
            Assert.Single(Host.Screen().Split('\n'), line => line == "  A new control panel");
            Assert.Single(Quest.ACTIVE_QUESTS, c => c.mQuestID == QuestID.CNC);
        });

        [Fact]
        public void WoodworkingMakesAForendAndItsStateSurvivesASave() => Isolated.Run(() =>
        {
            string errors = "";
            Application.logMessageReceived += (message, stackTrace, type) => errors += type == LogType.Error ? message + "\n" : "";
            Contract("SHOTGUN_FOREND", "magazine_cap", "barrel", "forend");
            Walk(2.5f, -3f);
            Steps("WoodworkingTable", "SelectOperation", "WoodMarker", "wait 2", "WoodBlock|", "wait 2");
            Assert.Equal(WoodworkingState.templateRemoved, Player.INSTANCE.woodworkingState);
            Steps("SawLever", "WoodBlock");
            Run("hold Space", "wait 3", "release Space", "wait 2", "click LeaveWorkspace", "wait 2", "key F5", "wait 1", "key F9", "wait 15");
            Assert.Equal(WoodworkingState.partsShapeing, Player.INSTANCE.woodworkingState);
            // The job is current again, its phase not tracked while the workshop reloaded without its gun.
            Assert.Equal("Quests/SHOTGUN_FOREND", Quest.CURRENT_QUEST.localizationKeyTitle);
            Assert.Equal(Phase.Procurement, Quest.CURRENT_PHASE);
            Assert.DoesNotContain("without a gun", errors);
            Walk(2.5f, -3f);
            Steps("WoodworkingTable", "WoodFile", "wait 3", "ForendBlank|", "wait 2", "WoodSandPaper", "wait 3", "ForendBlank|", "wait 2", "ForendBlank", "wait 2");
            Assert.Equal(WoodworkingState.NONE, Player.INSTANCE.woodworkingState);
            InfoOnPart forend = Quest.CURRENT_GUN.GetPartByName("forend").mInfo;
            Assert.Equal(SpecificSubstance.woodRemade, forend.mSpecificSubstance);
            Assert.False(forend.IsBroken);
        });

        [Fact]
        public void BenchDrillWithNoJobShowsItsHelp() => Isolated.Run(() =>
        {
            NewGame();
            Walk(5f, -3f);
            Steps("BenchDrill");
            Assert.Contains("nothing to do", Host.Screen());
            Steps("BenchDrill", "DrillPower", "wait 1");
            Assert.Equal(1f, GameObject.Find("DrillSwitch").GetComponent<FreeRotate>().Factor);
        });

        [Fact]
        public void TheBenchDrillsLeverMovesTheQuillWhileHeld() => Isolated.Run(() =>
        {
            NewGame();
            Walk(5f, -3f);
            Steps("BenchDrill");
            Run("click DrillLever", "hold Mouse0", "wait 1", "release Mouse0", "wait 1");
            Assert.True(GameObject.Find("DrillQuill").GetComponent<FreeSlide>().Factor > 0f);
        });
    }
}
