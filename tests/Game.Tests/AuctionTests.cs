// Gun auctions on the PC: outbid in one auction the player pays nothing; winning the other takes the price and ships
// the gun's case to the workshop as an owned gun; a working gun in the safe, put up for auction, is sold to the last
// bidder at a price within what the gun is worth, who pays once it is shipped to them.
using System.Linq;
using Start;
using UnityEngine;
using Workspaces;
using Xunit;
using static Game.Tests.Commands;

namespace Game.Tests
{
    public class AuctionTests
    {
        [Fact]
        public void OutbidInOneAuctionTheWinnerOfTheOtherGetsTheGunShipped() => Isolated.Run(() =>
        {
            // The bidders are random: a fixed seed makes the run repeatable.
            Random.InitState(7);
            NewGame();
            Run("click PC", "click AuctionsLink", "click OpenAuction", "click JoinAuction", "wait 1", "click Bid5");
            Auction(false);
            Assert.Equal(1500, Player.INSTANCE.Money);
            Assert.Empty(Quest.ACTIVE_QUESTS);
            AuctionItem item = Internetz.INSTANCE.AvailableItemsForPurchase.Single();

            Run("click OpenAuction", "click JoinAuction");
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
            Random.InitState(2);
            NewGame();
            // The good pistol (on offer with this seed) won at auction, raising whenever outbid, taken out of its case and put
            // in the safe.
            Quest gun = WinGoodPistol();
            Walk(7f, 0f);
            Run("click SafeDoor", "click Yes", "wait 1");
            Walk(0f, 0f);
            int money = Player.INSTANCE.Money;

            Run("click PC", "click AuctionsLink", "click SellLink", "click ShowGuns", "click SellGun", "type MinPrice 100", "click StartSale", "wait 60");
            string screen = Host.Screen();
            Assert.Contains("Your gun is sold!", screen);
            Run("click Ok");
            Assert.True(gun.IsGunSold);
            // The price climbs from the minimum to the cap: the gun's value (300) give or take 15%.
            Assert.InRange(gun.Reward, 101, 345);
            Assert.Contains($"{gun.GunBuyer} raises by", screen);
            Assert.Contains($"to ${gun.Reward}.", screen);

            // Taken out of the safe and brought to the shipping table, the gun is packed and sent: the buyer pays.
            Run("click LeavePC", "wait 1");
            Walk(7f, 0f);
            Run("click SafeDoor", "click SelectSafeGun", "click TakeGunFromSafe", "wait 2");
            Walk(2f, 0f);
            Run("click ShippingTable", "wait 15");
            Assert.Equal(money + gun.Reward, Player.INSTANCE.Money);
        });
    }
}
