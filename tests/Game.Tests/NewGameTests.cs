// New game, save and load: a new game reaches the workshop with its contracts on the PC; a save brings the same state
// back after a restart; the autosaves take turns; a save removed from the load window, or missing, doesn't load; a
// second new game in one run offers only its own contracts.
using System.IO;
using System.Linq;
using System.Text;
using Start;
using UnityEngine;
using Workspaces;
using Xunit;
using static Game.Tests.Commands;

namespace Game.Tests
{
    public class NewGameTests
    {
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
            Run("click PC", "click JobsLink");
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
            // A contract taken; a barrel bought and unpacked into the inventory, then a stock bought (left in its box).
            Run("click PC", "click JobsLink", "click Accept", "click Yes", "click BrowserBack", "click BrowserBack", "click PartsShopLink",
                "type PartsSearch pistol barrel", "click AddToCart", "click Order", "click LeavePC", "wait 1");
            Walk(2f, 0f);
            Run("click BoxWithParts", "wait 2");
            Walk(0f, 0f);
            Run("click PC", "click PartsShopLink", "type PartsSearch stock", "click AddToCart", "click Order", "click LeavePC", "wait 1", "key F5");
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "SavedGame/Tester/manual_save_0.sgx")));
            string state = State();
            foreach (string line in new[] { "job Pistol clean-up", "offer Shotgun repair", "auction ", "stored Info on: Service Pistol barrel", "bought Info on: Pump Shotgun stock" })
                Assert.Contains(line, state);
            File.WriteAllText(StateFile, state);
            // The stock unpacked, then F9 reloads the workshop from the last manual save.
            Walk(2f, 0f);
            Run("click BoxWithParts", "wait 2");
            Assert.NotEqual(state, State());
            Run("key F9", "wait 15");
            Assert.Equal(state, State());
        }

        private static void ContinueTheGame()
        {
            Host.Boot();
            Run("wait 15", "click Continue", "wait 15");
            Assert.Equal(File.ReadAllText(StateFile), State());
        }

        /// <summary>A job paused or restored on the PC autosaves (as the workshop does every 15 minutes, a fixed time):
        /// four autosaves, then the fifth takes the oldest one's place.</summary>
        [Fact]
        public void FourAutosavesTakeTurns() => Isolated.Run(() =>
        {
            NewGame();
            string saves = Path.Combine(Application.persistentDataPath, "SavedGame/Tester");
            Run("click PC", "click JobsLink", "click Accept", "click Yes", "click Pause", "click Ok", "click Restore", "click Pause", "click Ok", "click Restore");
            Assert.Equal(4, Directory.GetFiles(saves, "autosave_*.sgx").Length);
            System.DateTime last = File.GetLastWriteTimeUtc(Path.Combine(saves, "autosave_3.sgx"));
            Run("click Pause", "click Ok");
            Assert.Equal(4, Directory.GetFiles(saves, "autosave_*.sgx").Length);
            Assert.True(File.GetLastWriteTimeUtc(Path.Combine(saves, "autosave_0.sgx")) > last);
        });

        /// <summary>F5 and the Esc menu's Save write manual saves; Remove in the load window deletes one once confirmed;
        /// a slot whose file is gone doesn't load: the menu says so and stays.</summary>
        [Fact]
        public void RemovedOrMissingSavesDoNotLoad() => Isolated.Run(() =>
        {
            NewGame();
            string saves = Path.Combine(Application.persistentDataPath, "SavedGame/Tester");
            Run("key F5", "wait 1", "key Escape", "click SaveGame");
            Assert.True(File.Exists(Path.Combine(saves, "manual_save_0.sgx")) && File.Exists(Path.Combine(saves, "manual_save_1.sgx")));
            Run("key Escape", "click Exit", "click ConfirmYes", "wait 15", "click LoadGame", "wait 1", "click Remove", "click ConfirmYes");
            Assert.Single(Directory.GetFiles(saves));
            File.Delete(Directory.GetFiles(saves)[0]);
            Run("click SavedGameSlot(Clone)", "wait 1");
            string screen = Host.Screen();
            Assert.StartsWith("scenes: Player MainMenu", screen);
            Assert.Contains("Failed to load the save.", screen);

            // A second new game in the same run offers its own starting contracts alone, none left from the first.
            Run("click ConfirmOk", "click Back", "click NewGame", "click SelectProfile1", "wait 15");
            Assert.StartsWith("scenes: Player Workshop", Host.Screen());
            Assert.Equal(GameData.StartingContracts.Count, Internetz.INSTANCE.AvailableQuests.Count);
        });

        /// <summary>An earlier manual save removed in the load window, the game continued and saved again: the new save
        /// takes a name of its own and the later save stays. A truncated save file beside them leaves the others listed.</summary>
        [Fact]
        public void ManualSaveAfterARemovalKeepsTheOtherSaves() => Isolated.Run(() =>
        {
            NewGame();
            string saves = Path.Combine(Application.persistentDataPath, "SavedGame/Tester");
            Run("key F5", "wait 1", "key F5", "wait 1", "key Escape", "click Exit", "click ConfirmYes", "wait 15", "click LoadGame", "wait 1",
                "click Remove 2", "click ConfirmYes");
            Assert.Equal(new[] { "manual_save_1.sgx" }, Directory.GetFiles(saves).Select(Path.GetFileName));
            Run("click Back", "click Continue", "wait 15", "key F5", "wait 1");
            Assert.Equal(2, Directory.GetFiles(saves, "manual_save_*.sgx").Length);

            File.WriteAllBytes(Path.Combine(saves, "manual_save_5.sgx"), new byte[] { 31, 139, 8 });
            Run("key Escape", "click Exit", "click ConfirmYes", "wait 15", "click LoadGame", "wait 1");
            Assert.Contains("buttons: SavedGameSlot(Clone), Remove, SavedGameSlot(Clone), Remove, Profile, Back", Host.Screen());
        });
    }
}
