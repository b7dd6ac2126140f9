// A contract from its gun case to payment: taken on the PC, its case opened onto the shipping table, its gun sent by its
// phases to the assembly table (stripped, the damaged barrel replaced, oiled, put together) and to the testing table (an
// untested gun is refused at the shipping table), packed back into its case, the end window, then sent from the PC: the
// client pays, the player's progression, the Mafia and the Steam stats count it, and the level's random contracts
// replace those that expired.
using System.Linq;
using Start;
using Steamworks;
using UnityEngine;
using Workspaces;
using Xunit;
using static Game.Tests.Commands;

namespace Game.Tests
{
    public class ContractTests
    {
        [Fact]
        public void AContractIsWorkedFromItsCaseToPayment() => Isolated.Run(() =>
        {
            System.Environment.SetEnvironmentVariable("GAME_STEAM", "1");
            NewGame();
            Run("click PC", "click JobsLink", Accept("PISTOL_BARREL"), "wait 1", "click Yes");
            Quest quest = Assert.Single(Quest.ACTIVE_QUESTS);
            Assert.Equal("Quests/PISTOL_BARREL", quest.localizationKeyTitle);
            ItemGunCase gunCase = quest.mCase;
            // The new barrel, bought in the parts shop before the job is started: paid from the money.
            int money = 1500 - Template.GET_BY_ID("pistol", "barrel").Price;
            Run("click BrowserBack", "click BrowserBack", "click PartsShopLink", "type PartsSearch pistol barrel", "click AddToCart", "click Order");
            Assert.Equal(money, Player.INSTANCE.Money);

            Run("click LeavePC", "wait 1", "hold D", "wait 4.5", "release D", "hold S", "wait 1.5", "release S", "click " + gunCase.name, "wait 1");
            Assert.Contains("Start work on Pistol barrel?", Host.Screen());
            Run("click Yes", "wait 5");
            Assert.Same(quest, Quest.CURRENT_QUEST);
            Assert.Same(gunCase, ShippingTable.INSTANCE.CurrentCase);
            Assert.Contains("Service Pistol\n  A steel-framed semi-automatic pistol.\n  Magazine size\n  7", Host.Screen());
            Assert.Contains("Repair\n  Testing\n  Start the job\n  Pistol barrel\n  The barrel of my pistol is damaged.", Host.Screen());

            Run("click BoxWithParts", "click StartJob", "wait 3");
            Assert.Equal(Phase.Disassembly, quest.PhaseToDisplay);
            Run("click AssemblyTable", "wait 3");
            Assert.Contains("Take the gun apart\n  Hold on a part to take it off, in the order the gun allows.\n  Barrel\n  Recoil Spring\n", Host.Screen());
            foreach (string part in new[] { "magazine", "slide", "recoil_spring" })
                Hold(part + " mesh");
            Assert.Contains("Take the gun apart\n  Hold on a part to take it off, in the order the gun allows.\n  Barrel\n  Help", Host.Screen());
            Hold("barrel mesh");
            // The stripping's notice, then its parts summary, show by themselves; the damaged barrel, held on again, is
            // replaced by the bought one.
            Run("wait 3", "click SummaryButton", "wait 1");
            Hold("barrel mesh", 0.5f);
            Run("click ConfirmReplacement", "wait 6", "click OilRag", "wait 3", "click barrel mesh", "wait 5");
            foreach (string part in new[] { "barrel", "recoil_spring", "slide", "magazine" })
                Hold(part + " mesh");
            Run("wait 4", "click FinishWork", "wait 3");
            Assert.Equal(Phase.TestOperation, quest.PhaseToDisplay);

            // Carried away untested, the gun is refused at the shipping table (the testing table alone takes it): not packed.
            Run("hold D", "wait 2", "release D", "click ShippingTable", "wait 3");
            Assert.Same(quest.mGun, Player.INSTANCE.CarriedGun);
            Assert.Null(Player.CURRENT_WORKSPACE);
            Assert.Equal(Phase.TestOperation, quest.PhaseToDisplay);
            Run("hold D", "wait 2", "release D", "click TestingTable", "wait 3", "click magazine mesh", "wait 2", "click slide mesh", "wait 1",
                "click frame mesh", "wait 1", "click grips mesh", "wait 1", "click frame mesh", "wait 31", "click grips mesh", "wait 3", "click FinishWork", "wait 3");
            Assert.Equal(Phase.Ending, quest.PhaseToDisplay);
            Assert.Same(quest.mGun, Player.INSTANCE.CarriedGun);

            // Packed at the shipping table, the case goes back to its place in the shipping area and the end window shows.
            Run("click ShippingTable", "wait 7");
            Assert.Equal(Phase.Ending, quest.CurrentPhase);
            Assert.Null(Quest.CURRENT_QUEST);
            Assert.Equal(GameObject.Find("CaseSlot0").transform.position, gunCase.transform.position);
            Assert.Contains("Pistol barrel\n  Reward\n  300\n  Parts costs\n  0/200\n  Work done\n  Disassembly\n  Testing\n  Parts\n  Assembly\n  Oiling\n  Skills learnt", Host.Screen());
            Run("key Mouse1", "wait 1");
            Assert.Null(Player.CURRENT_WORKSPACE);

            Run("click PC", "click JobsLink", "click CurrentJobsLink", "click Send", "wait 1");
            Assert.Equal(money + 300, Player.INSTANCE.Money);
            Assert.Empty(Quest.ACTIVE_QUESTS);
            Assert.Same(quest, Assert.Single(Quest.FINISHED_QUESTS));
            Assert.False(gunCase);
            Assert.Equal(1, Player.INSTANCE.ProgressionSubLevel);
            // The contracts on offer expired with the finished one: a batch of the level's random contracts replaces them.
            string[] pool = Player.INSTANCE.CurrentLevel.ContractsPool.Select(c => c.QuestPrefab.localizationKeyTitle).ToArray();
            Assert.Equal(new[] { true, true, true }, Internetz.INSTANCE.AvailableQuests.Select(q => pool.Contains(q.localizationKeyTitle)));
            Assert.Equal(1, Make.Get<int>(Quests.Mafia.INSTANCE, "QuestsFinishedSinceLastStep"));
            SteamUserStats.GetStat("Earnings", out int earnings);
            SteamUserStats.GetStat("QuestsFinished", out int finished);
            Assert.Equal((300, 1), (earnings, finished));
        });
    }
}
