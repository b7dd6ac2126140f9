// The stations where a contract's parts are treated, each driven as a player does from a new game: the contract taken
// on the PC, its case unpacked, the gun stripped at the assembly table (or carried to the painting table); then the
// station's steps, with a step tried out of the code's order (refused). The parts' state and the quest's tasks change
// as the station's code says. The Help key opens and closes a station's page, again and at the next station, the tool in
// hand's too; the woodworking machine's tools wait for its operation.
using System.Linq;
using I2.Loc;
using Start;
using UnityEngine;
using Xunit;
using static Game.Tests.Commands;

namespace Game.Tests
{
    public class StationTests
    {
        /// <summary>A new game whose contract is taken on the PC, its case unpacked and the work on its gun started.</summary>
        private static Quest Contract(string key)
        {
            NewGame();
            Run("click PC", "click JobsLink", Accept(key), "wait 1", "click Yes", "click LeavePC", "wait 1", "hold D", "wait 4.5", "release D", "hold S", "wait 1.5", "release S");
            Quest q = Quest.ACTIVE_QUESTS.Last();
            Run("click " + q.mCase.name, "wait 1", "click Yes", "wait 5", "click StartJob", "wait 3");
            return q;
        }

        /// <summary>... and its gun stripped at the assembly table (each part held on till it comes off; a pin or a screw takes
        /// a hold of its own), the parts summary that then shows closed; then procurement.</summary>
        private static Quest Stripped(string key, params string[] parts)
        {
            Quest q = Contract(key);
            Run("click AssemblyTable", "wait 3");
            foreach (string part in parts)
                Hold(part);
            Run("wait 5", "click SummaryButton", "wait 1", "click LeaveForNow", "wait 2");
            Assert.Equal(Phase.Procurement, q.CurrentPhase);
            return q;
        }

        private static Part Part(Quest q, string id) => q.mGun.Configuration.First(p => p.mTemplate.PartID == id);

        private static bool Fixed(Part p, ExtraProperty fault) => p.Faults[fault].IsFixed;

        private static string Term(string key) => LocalizationManager.GetTranslation(key);

        /// <summary>Holds the mouse button on the station's copy of the part (the parts come in one after another).</summary>
        private static void Rub(string clone, int seconds) => Run("click " + clone, "hold Mouse0", "wait " + seconds, "release Mouse0", "wait 4");

        private static Quest Pistol() => Stripped("PISTOL_REFINISH", "magazine mesh", "recoil_spring mesh", "barrel mesh", "slide mesh", "slide mesh");

        /// <summary>Chooses the rusty slide and barrel, switches the cabinet on and blasts them; the lights are refused
        /// before the power.</summary>
        private static void Sandblast()
        {
            Run("click Sandblasting", "wait 1", "click ConfirmParts", "wait 2");
            Assert.Equal("nothing to click: LightSwitch", Host.Execute("click LightSwitch"));
            Run("click PowerSwitch", "click LightSwitch", "click DustCollectorSwitch", "wait 5");
            Rub("SandblastedPart", 8);
            Run("click LeaveWorkspace", "wait 2");
        }

        [Fact]
        public void CleaningRubsDirtyPartsClean() => Isolated.Run(() =>
        {
            Quest q = Pistol();
            Run("click CleaningRag", "wait 2");
            Assert.Null(BlendTools.Tool.IN_HAND_TOOL);
            // Both dirty parts (the recoil spring, then the magazine) come chosen: the second is unchosen, the first is cleaned alone.
            Run("click Cleaning", "wait 1", "click SelectablePart(Clone) 2", "click ConfirmParts", "wait 2", "click CleaningRag", "wait 2");
            Rub("CleaningPart", 8);
            Assert.True(!Part(q, "recoil_spring").IsDirty && Fixed(Part(q, "recoil_spring"), ExtraProperty.Dirty));
            Assert.True(Part(q, "magazine").IsDirty);
            Run("click LeaveWorkspace", "wait 2");
            Assert.Contains(Term("PhaseData/PHASE_QUEST_CLEAN"), Host.Screen());
            Run("click Cleaning", "wait 1", "click ConfirmParts", "wait 2", "click CleaningRag", "wait 2");
            Rub("CleaningPart", 8);
            Assert.False(Part(q, "magazine").IsDirty);
            Run("click LeaveWorkspace", "wait 2");
            string screen = Host.Screen();
            Assert.DoesNotContain(Term("PhaseData/PHASE_QUEST_CLEAN"), screen);
            Assert.Contains(Term("PhaseData/PHASE_QUEST_SAND"), screen);
        });

        [Fact]
        public void SandblastingLeavesRustyPartsBare() => Isolated.Run(() =>
        {
            Quest q = Pistol();
            Sandblast();
            foreach (string id in new[] { "slide", "barrel" })
                Assert.True(!Part(q, id).IsRusty && Part(q, id).IsBare && Part(q, id).mInfo.mSurface == Surface.Matt, id);
            string screen = Host.Screen();
            Assert.DoesNotContain(Term("PhaseData/PHASE_QUEST_SAND"), screen);
            Assert.Contains(Term("PhaseData/PHASE_QUEST_OXIDIZE"), screen);
        });

        [Fact]
        public void BluingTakesPreparationThenTanksInOrder() => Isolated.Run(() =>
        {
            Quest q = Pistol();
            Sandblast();
            int money = Player.INSTANCE.Money;
            Run("click OxidationBath", "wait 1", "click Yes", "wait 1", "click GasTank", "wait 1", "click Yes", "wait 1");
            Assert.Equal(money - 5, Player.INSTANCE.Money);
            Run("click NewGasTank", "wait 1", "click GasTank", "wait 1", "click TankHeating", "click BluingGloves", "click BluingApron", "click BluingFaceShield", "wait 2");
            Run("click OxidationBath", "wait 1", "click ConfirmParts", "wait 2", "click OxidationTank", "wait 7");
            Assert.Contains(Term("Workspace/L_OXIDATION_PROCEDURE_CLEAN_PARTS"), Host.Screen());
            foreach (string tank in new[] { "SoapTank", "ColdWaterTank", "OxidationTank", "ColdWaterTank", "HotWaterTank" })
                Run("click " + tank, "wait 7");
            Run("wait 2", "click BasketHandle", "wait 2");
            foreach (string id in new[] { "slide", "barrel" })
                Assert.True(Part(q, id).mInfo.mMainPaint == MainPaint.Treated && Fixed(Part(q, id), ExtraProperty.Bare), id);
            Assert.Contains(Term("PhaseData/PHASE_COMPLETED_BLUING"), Host.Screen());
            Run("click LeaveWorkspace", "wait 2");
            Assert.DoesNotContain(Term("PhaseData/PHASE_QUEST_OXIDIZE"), Host.Screen());
        });

        [Fact]
        public void WoodFinishStripsScrapesAndRefinishes() => Isolated.Run(() =>
        {
            Quest q = Stripped("SHOTGUN_WOOD", "magazine_cap mesh", "barrel mesh", "forend mesh", "stock mesh", "stock MinorScrew");
            Run("click WoodFinishTable", "wait 1", "click ConfirmParts", "wait 2");
            Assert.Equal("nothing to click: Scraper", Host.Execute("click Scraper"));
            foreach (string tool in new[] { "FinishRemover", "Scraper", "WoodFinish" })
            {
                Run("click " + tool, "wait 2");
                Rub("WoodenPart", 8);
            }
            foreach (string id in new[] { "stock", "forend" })
                Assert.True(Part(q, id).mInfo.mMainPaint == MainPaint.Treated && Fixed(Part(q, id), ExtraProperty.RustyWood) && Fixed(Part(q, id), ExtraProperty.BareWood), id);
            Run("click LeaveWorkspace", "wait 2");
            string screen = Host.Screen();
            Assert.DoesNotContain(Term("PhaseData/PHASE_QUEST_CLEAN_RUSTED_WOOD"), screen);
            Assert.Contains(Term("PhaseData/PHASE_QUEST_OIL"), screen);
        });

        [Fact]
        public void PaintingPaintsStickersWeathersAndClears() => Isolated.Run(() =>
        {
            Quest q = Contract("SHOTGUN_PAINT");
            Run("click PaintingTable", "wait 3");
            // Not painted yet: the work can't be finished.
            Assert.Equal("nothing to click: FinishWork", Host.Execute("click FinishWork"));
            Run("click NewPaint", "wait 1", "click PickPlainColor", "click CreatePaint", "wait 2", "click receiver mesh", "wait 1");
            PaintData paint = Player.INSTANCE.Paints.Last();
            Assert.True(paint.IsColor && Part(q, "receiver").mInfo.Paint == paint);
            Run("click PickPaint", "wait 1", "click barrel mesh", "wait 1", "click StickersTool", "wait 1", "click barrel mesh", "wait 1");
            Assert.True(!Part(q, "barrel").mInfo.Paint.IsColor && Part(q, "barrel").mInfo.GetExtraProp(ExtraProperty.Sticker) > 0);
            Assert.Equal(Phase.CustomPaintingComplete, q.CurrentPhase);
            Run("click RemoveStickersTool", "click barrel mesh", "wait 1", "click StickersTool", "wait 1", "click magazine_cap mesh", "wait 1", "click WeatheringTool", "wait 1");
            // The weathering window names the condition of the slider's value.
            Run("type WeatheringSlider 0.6");
            Assert.Contains("\n  Bad\n", Host.Screen());
            Run("click RemovePaintTool", "click barrel mesh", "wait 1");
            Assert.True(Part(q, "barrel").mInfo.Paint == null && Part(q, "barrel").mInfo.GetExtraProp(ExtraProperty.Sticker) <= 0 && Part(q, "barrel").PaintWeathering == 0.6f);
            Run("click FinishWork", "wait 1", "click Yes", "wait 3");
            Assert.Contains(Term("PhaseData/PHASE_QUEST_TEST_GUN"), Host.Screen());
            Assert.Contains(paint, Player.INSTANCE.Paints);
        });

        [Fact]
        public void HelpKeyOpensAndClosesEachStationsPageAndTheToolsInHand() => Isolated.Run(() =>
        {
            string errors = "";
            Application.logMessageReceived += (message, stackTrace, type) => errors += type == LogType.Error ? message + "\n" : "";
            Pistol();
            Run("click Cleaning", "wait 1", "click ConfirmParts", "wait 2");
            foreach (bool open in new[] { true, false, true })
            {
                Run("key H", "wait 1");
                Assert.Equal(open, Host.Screen().Contains(Term("Help/CLEANING")));
            }
            // The rag in hand gives the station's page.
            Run("key H", "wait 1", "click CleaningRag", "wait 2", "key H", "wait 1");
            Assert.Contains(Term("Help/CLEANING"), Host.Screen());
            Assert.DoesNotContain("help window assigned", errors);
            Run("key H", "wait 1", "click LeaveWorkspace", "wait 2", "click Sandblasting", "wait 1", "click ConfirmParts", "wait 2", "key H", "wait 1");
            Assert.Contains(Term("Help/SANDBLASTING"), Host.Screen());
        });

        [Fact]
        public void WoodworkingToolsWaitForTheMachinesOperation() => Isolated.Run(() =>
        {
            NewGame();
            Walk(2.5f, -3f);
            Run("click WoodworkingTable", "wait 1.5");
            foreach (string tool in new[] { "WoodMarker", "WoodFile", "WoodSandPaper" })
                Assert.Equal("nothing to click: " + tool, Host.Execute("click " + tool));
        });
    }
}
