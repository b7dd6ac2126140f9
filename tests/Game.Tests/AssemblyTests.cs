// The assembly table: a contract's pistol brought from its case is set to the slim configuration, stripped in the
// order the gun allows (a part blocked by another is refused), its damaged barrel replaced by a bought one, oiled and
// put back together (one step undone on the way); Finish sends the gun on to the testing table, where it passes its tests.
using System.Linq;
using Start;
using UnityEngine;
using Workspaces;
using Xunit;
using static Game.Tests.Commands;

namespace Game.Tests
{
    public class AssemblyTests
    {
        private static Part Part(Gun gun, string id) => gun.GetPartByTemplate(Template.GET_BY_ID("pistol", id));

        [Fact]
        public void AGunIsStrippedRepairedOiledAndReassembled() => Isolated.Run(() =>
        {
            NewGame();
            // Taken on the PC's job board, with a new barrel bought in the parts shop.
            Run("click PC", "click JobsLink", Accept("PISTOL_OVERHAUL"), "click Yes", "click BrowserBack", "click BrowserBack", "click PartsShopLink",
                "type PartsSearch pistol barrel", "click AddToCart", "click Order", "click LeavePC", "wait 1");
            Quest quest = Quest.ACTIVE_QUESTS.Single();
            Assert.Equal("Quests/PISTOL_OVERHAUL", quest.localizationKeyTitle);
            Gun gun = quest.mGun;
            Walk(2f, 0f);
            // The slim configuration is the second of the gun's configurations.
            Run("click CaseSlot0", "click Yes", "wait 5", "click BoxWithParts", "click StartJob", "wait 3", "click AssemblyTable", "wait 3", "click SelectConfiguration 2", "click MountConfiguration", "wait 1");

            // The slide can't come off before the magazine: the press is refused and the magazine is shown as the part to take first.
            Hold("slide mesh", 0f);
            Assert.Equal(StatusOfPart.Assembled, Part(gun, "slide").mStatus);
            Assert.Equal(EPOOutline.Outlinable.OutlineType.outlinePartActive, Part(gun, "magazine").mMesh.mOutlinable.CurrentOutlineType);
            Run("wait 1");
            Hold("magazine mesh");
            Assert.Contains("Take the gun apart\n  Hold on a part to take it off, in the order the gun allows.\n  Slide\n  Barrel\n  Recoil Spring\n  Grips", Host.Screen());
            Hold("slide mesh");
            Hold("recoil_spring mesh");
            Hold("barrel mesh");
            Hold("grips mesh", 1f);
            Hold("grips MinorScrew", 0f);
            Hold("grips MinorPunch", 2.5f);
            Assert.Equal(Phase.DumpToConfig, quest.CurrentPhase);
            // The stripping's notice, then its parts summary, show by themselves; the summary is closed.
            Run("wait 3", "click SummaryButton", "wait 1");
            Hold("grips mesh");

            // The damaged barrel is replaced by the bought one, which is oiled with the rag (after the table is left and re-entered).
            Hold("barrel mesh", 0.5f);
            Assert.Contains("Barrel\n  A part of the gun.\n  Broken\n  Replace it with a new part.", Host.Screen());
            Run("click ConfirmReplacement", "wait 2", "click LeaveForNow", "wait 1");
            Assert.Null(Player.CURRENT_WORKSPACE);
            Run("click AssemblyTable", "wait 2");
            Assert.NotNull(Player.CURRENT_WORKSPACE);
            Run("click OilRag", "wait 3", "click barrel mesh", "wait 5");
            Assert.Equal(Phase.Assembly, quest.CurrentPhase);
            Assert.True(Part(gun, "barrel").IsGood && Part(gun, "barrel").IsOiled);

            Hold("slide mesh");
            Hold("barrel mesh");
            Run("key Z", "wait 1");
            Assert.Equal(StatusOfPart.OnTable, Part(gun, "barrel").mStatus);
            foreach (string part in new[] { "barrel", "recoil_spring", "magazine" })
                Hold(part + " mesh");
            Run("wait 4");
            Assert.Contains("Press Finish and take the gun.", Host.Screen());
            Run("click FinishWork", "wait 3");

            Assert.True(gun.IsFunctional);
            Assert.Equal(1, gun.CurrentConfig);
            Assert.Equal(1, Inventory.COUNT_STORED(Template.GET_BY_ID("pistol", "grips")));
            Assert.Same(gun, Player.INSTANCE.CarriedGun);
            Assert.Equal(Phase.TestOperation, quest.PhaseToDisplay);
            Assert.Contains("Test the gun", Host.Screen());

            // Without grips, the slim pistol's selector is tested on its barrel.
            Walk(3.9f, -1.2f);
            Run("click TestingTable", "wait 3", "click magazine mesh", "wait 2", "click slide mesh", "wait 1", "click frame mesh", "wait 1", "click barrel mesh", "wait 1",
                "click frame mesh", "wait 31", "click barrel mesh", "wait 3", "click FinishWork", "wait 3");
            Assert.Equal(Phase.Ending, quest.PhaseToDisplay);
        });
    }
}
