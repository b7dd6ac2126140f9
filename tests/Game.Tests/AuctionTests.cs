// Gun auctions on the PC: outbid in one auction the player pays nothing; winning the other takes the price and ships
// the gun's case to the workshop as an owned gun; a working gun in the safe, put up for auction, is sold to the last
// bidder at a price within what the gun is worth, who pays once it is shipped to them.
using System.Linq;
using Start;
using UnityEngine;
using Workspaces;
using Xunit;

namespace Game.Tests
{
    public class AuctionTests
    {
        private static void Execute(params string[] lines)
        {
            foreach (string line in lines)
                Host.Execute(line);
        }

        private static void NewGame()
        {
            Host.Boot();
            Execute("wait 15", "click NewGame", "type ProfileName Tester", "wait 15");
        }

        /// <summary>Runs the auction on screen to its end, raising by 5 whenever a bidder outbids the player (when raise).</summary>
        private static void Auction(bool raise)
        {
            while (Host.Screen().Contains("auctions.example/auction"))
            {
                if (raise)
                    Host.Execute("click Bid5");
                Host.Execute("wait 1");
            }
        }

        [Fact]
        public void OutbidInOneAuctionTheWinnerOfTheOtherGetsTheGunShipped() => Isolated.Run(() =>
        {
            // The bidders are random: a fixed seed makes the run repeatable.
            Random.InitState(7);
            NewGame();
            Execute("click PC", "click AuctionsLink", "click OpenAuction", "click JoinAuction", "wait 1", "click Bid5");
            Auction(false);
            Assert.Equal(1500, Player.INSTANCE.Money);
            Assert.Empty(Quest.ACTIVE_QUESTS);
            AuctionItem item = Internetz.INSTANCE.AvailableItemsForPurchase.Single();

            Execute("click OpenAuction", "click JoinAuction");
            Auction(true);
            Assert.Empty(Internetz.INSTANCE.AvailableItemsForPurchase);
            Quest gun = Quest.ACTIVE_QUESTS.Single();
            Assert.True(gun.IsOwnedGun);
            Assert.Equal(item.GunTemplate, gun.mGun.mTemplate);
            Assert.Same(CaseShipping.INSTANCE.GunCases[0], gun.mCase);
            int price = Player.INSTANCE.auctionsWon.Single().PriceSold;
            Assert.True(price > item.CurrentBid);
            Assert.Equal(1500 - price, Player.INSTANCE.Money);
        });

        [Fact]
        public void AGunInTheSafeSoldAtAuctionGoesToTheLastBidder() => Isolated.Run(() =>
        {
            NewGame();
            // A good pistol won (the call that an auction's end makes), taken out of its case and shelved in the safe.
            GameData.Auctions.GetByName("Auctions/PISTOL_GOOD", out AuctionItem good);
            Internetz.INSTANCE.GenerateAuctionFromPrefab(good, GameData.Auctions).AuctionWon(100);
            Quest gun = Quest.ACTIVE_QUESTS.Single();
            gun.mGun.UnFreeze();
            Assert.True(Player.INSTANCE.PickGun(gun.mGun, Vector3.zero));
            Host.Execute("wait 1");
            Storage.INSTANCE.Shelve(gun);

            Execute("click PC", "click AuctionsLink", "click SellLink", "click ShowGuns", "click SellGun", "type MinPrice 100", "click StartSale", "wait 60");
            string screen = Host.Screen();
            Assert.Contains("Your gun is sold!", screen);
            Host.Execute("click Ok");
            Assert.True(gun.IsGunSold);
            // The price climbs from the minimum to the cap: the gun's value (300) give or take 15%.
            Assert.InRange(gun.Reward, 101, 345);
            Assert.Contains($"{gun.GunBuyer} raises by", screen);
            Assert.Contains($"to ${gun.Reward}.", screen);

            // Taken out of the safe and brought to the shipping table, the gun is packed and sent: the buyer pays.
            Execute("click LeavePC", "wait 1");
            Storage.INSTANCE.TakeGun(gun.mGun);
            Host.Execute("wait 3");
            Assert.True(ShippingTable.INSTANCE.OnGunPresented(gun.mGun));
            Host.Execute("wait 15");
            Assert.Equal(1400 + gun.Reward, Player.INSTANCE.Money);
        });
    }
}
