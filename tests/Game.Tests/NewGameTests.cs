// New game, save and load: a new game reaches the workshop with its contracts on the PC; a save brings the same state
// back after a restart; the autosaves take turns; a save removed from the load window, or missing, doesn't load.
using System.IO;
using System.Text;
using Start;
using UnityEngine;
using Workspaces;
using Xunit;

namespace Game.Tests
{
    public class NewGameTests
    {
        /// <summary>Boots to the main menu and starts a new game for a new profile, as a player does.</summary>
        private static void NewGame()
        {
            Host.Boot();
            Host.Execute("wait 15");
            Host.Execute("click NewGame");
            Host.Execute("type ProfileName Tester");
            // The menu camera's move, then the loading screen (10 s), then the workshop's start.
            Host.Execute("wait 15");
        }

        /// <summary>What a save must bring back: money, the contracts on offer, the jobs taken with their gun cases
        /// and parts, the auctions, the inventory and the box of bought parts.</summary>
        private static string State()
        {
            StringBuilder sb = new StringBuilder("money " + Player.INSTANCE.Money + "\n");
            foreach (Quest q in Internetz.INSTANCE.AvailableQuests)
                sb.AppendLine($"offer {q.Title} {q.Reward} {q.QuestClient}");
            foreach (Quest q in Quest.ACTIVE_QUESTS)
            {
                sb.AppendLine($"job {q.Title} {q.QuestClient} at {q.mCase.transform.parent.name}");
                foreach (Part p in q.mGun.Configuration)
                    sb.AppendLine($"  {p.mTemplate.PartID} {p.mStatus} {p.mCoating} {p.mSurface} {string.Join(",", p.Faults.Keys)}");
            }
            foreach (AuctionItem a in Internetz.INSTANCE.AvailableItemsForPurchase)
                sb.AppendLine($"auction {a.NameKey} {a.QuestClient}");
            foreach (InfoOnPart p in Inventory.GET_AVAILABLE_PARTS(false, null).PartsInInventory)
                sb.AppendLine("stored " + p);
            foreach (InfoOnPart p in ShippingTable.INSTANCE.PartsInBox)
                sb.AppendLine("bought " + p);
            return sb.ToString();
        }

        private static string StateFile => Path.Combine(Application.persistentDataPath, "state.txt");

        [Fact]
        public void NewGameReachesTheWorkshopWithContracts() => Isolated.Run(() =>
        {
            NewGame();
            Host.Execute("click PC");
            Host.Execute("click JobsLink");
            string screen = Host.Screen();
            Assert.StartsWith("scenes: Player Workshop", screen);
            Assert.Contains("\n  1500\n", screen);
            Assert.Contains("Pistol clean-up", screen);
            Assert.Contains("Shotgun repair", screen);
            Assert.Contains("$400", screen);
        });

        [Fact]
        public void SaveThenLoadGivesBackTheState()
        {
            string dir = Isolated.NewDataDir();
            try
            {
                Isolated.Run(TakeAContractAndSave, dir);
                Isolated.Run(ContinueTheGame, dir);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        private static void TakeAContractAndSave()
        {
            NewGame();
            Host.Execute("click PC");
            Host.Execute("click JobsLink");
            Host.Execute("click Accept");
            Host.Execute("click Yes");
            Template barrel = Template.GET_BY_ID("pistol", "barrel");
            Inventory.STORE(new InfoOnPart(barrel));
            ShippingTable.INSTANCE.PartsBought(new System.Collections.Generic.List<InfoOnPart> { new InfoOnPart(Template.GET_BY_ID("shotgun", "stock")) });
            Host.Execute("click LeavePC");
            Host.Execute("wait 1");
            Host.Execute("key F5");
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "SavedGame/Tester/manual_save_0.sgx")));
            string state = State();
            foreach (string line in new[] { "job Pistol clean-up", "offer Shotgun repair", "auction ", "stored Info on: Service Pistol barrel", "bought Info on: Pump Shotgun stock" })
                Assert.Contains(line, state);
            File.WriteAllText(StateFile, state);
            // F9 reloads the workshop from the last manual save.
            Inventory.INSTANCE.Clear();
            Host.Execute("key F9");
            Host.Execute("wait 15");
            Assert.Equal(state, State());
        }

        private static void ContinueTheGame()
        {
            Host.Boot();
            Host.Execute("wait 15");
            Host.Execute("click Continue");
            Host.Execute("wait 15");
            Assert.Equal(File.ReadAllText(StateFile), State());
        }

        [Fact]
        public void FourAutosavesTakeTurns() => Isolated.Run(() =>
        {
            NewGame();
            string saves = Path.Combine(Application.persistentDataPath, "SavedGame/Tester");
            Host.Execute("wait 3601");
            Assert.Equal(4, Directory.GetFiles(saves, "autosave_*.sgx").Length);
            System.DateTime oldest = File.GetLastWriteTimeUtc(Path.Combine(saves, "autosave_0.sgx"));
            Host.Execute("wait 900");
            Assert.Equal(4, Directory.GetFiles(saves, "autosave_*.sgx").Length);
            Assert.True(File.GetLastWriteTimeUtc(Path.Combine(saves, "autosave_0.sgx")) > oldest);
        });

        /// <summary>F5 and the Esc menu's Save write manual saves; Remove in the load window deletes one once confirmed;
        /// a slot whose file is gone doesn't load: the menu says so and stays.</summary>
        [Fact]
        public void RemovedOrMissingSavesDoNotLoad() => Isolated.Run(() =>
        {
            NewGame();
            string saves = Path.Combine(Application.persistentDataPath, "SavedGame/Tester");
            Host.Execute("key F5");
            Host.Execute("wait 1");
            Host.Execute("key Escape");
            Host.Execute("click SaveGame");
            Assert.True(File.Exists(Path.Combine(saves, "manual_save_0.sgx")) && File.Exists(Path.Combine(saves, "manual_save_1.sgx")));
            Host.Execute("key Escape");
            Host.Execute("click Exit");
            Host.Execute("click ConfirmYes");
            Host.Execute("wait 15");
            Host.Execute("click LoadGame");
            Host.Execute("wait 1");
            Host.Execute("click Remove");
            Host.Execute("click ConfirmYes");
            Assert.Single(Directory.GetFiles(saves));
            File.Delete(Directory.GetFiles(saves)[0]);
            Host.Execute("click SavedGameSlot(Clone)");
            Host.Execute("wait 1");
            string screen = Host.Screen();
            Assert.StartsWith("scenes: Player MainMenu", screen);
            Assert.Contains("Failed to load the save.", screen);
        });
    }
}
