// The shops on the PC: bought parts and an attachment take the money (even more than there is) and arrive as boxes
// on the shipping table that a click unpacks into the inventory; parts for the current job are paid from its budget
// first; the selling counter pays half the price of a part or an attachment.
using System.Linq;
using Start;
using Workspaces;
using Xunit;
using static Game.Tests.Commands;

namespace Game.Tests
{
    public class ShopTests
    {
        private static int Price(string gun, string part) => Template.GET_BY_ID(gun, part).Price;

        private static int LaserPrice => DeliveryService.GET_ATTACHMENT_PREFAB(AtTemplate.LaserSight1).Price;

        [Fact]
        public void BoughtGoodsArriveInBoxesThatUnpackIntoTheInventory() => Isolated.Run(() =>
        {
            NewGame();
            Run("click PC", "click PartsShopLink", "type PartsSearch pistol barrel", "click AddToCart", "type PartsSearch stock", "click AddToCart", "click Order");
            Assert.Contains("Order confirmed", Host.Screen());
            // The order empties the basket: back in the shop, nothing is left to order.
            Run("click BrowserBack");
            Assert.Equal("nothing to click: Order", Host.Execute("click Order"));
            Run("click BrowserBack", "click AttachmentShopLink", "click GunGroup(Clone)", "click AttListing(Clone)", "click BuyAttachment", "click ConfirmBuy");
            int money = 1500 - Price("pistol", "barrel") - Price("shotgun", "stock") - LaserPrice;
            Assert.Equal(money, Player.INSTANCE.Money);
            Assert.Equal(2, ShippingTable.INSTANCE.PartsInBox.Count);
            // With too little money the order still goes through: the shops have no balance check, money goes below zero.
            Run("click BrowserBack", "click BrowserBack", "click BrowserBack", "click PartsShopLink", "type PartsSearch receiver", "click AddToCart", "type Amount 6", "click Order");
            Assert.True(money < 6 * Price("shotgun", "receiver"));
            Assert.Equal(money - 6 * Price("shotgun", "receiver"), Player.INSTANCE.Money);

            // From the PC to the shipping table, then a click on each box.
            Run("click LeavePC", "wait 1", "hold S", "wait 2", "release S", "hold D", "wait 4.5", "release D", "click BoxWithParts", "click BoxWithAttachments", "wait 2");
            Assert.Empty(ShippingTable.INSTANCE.PartsInBox);
            Assert.Empty(ShippingTable.INSTANCE.AttachmentsInBox);
            Assert.Equal(new[] { "barrel", "receiver", "stock" }, Inventory.GET_PARTS(p => true).Select(p => p.mTemplate.PartID).Distinct().OrderBy(id => id));
            Assert.Equal(8, Inventory.COUNT_STORED_PARTS());
            Assert.Equal(1, Inventory.COUNT_STORED_ATTACHMENTS());
            Assert.Contains("New part", Host.Screen());
        });

        /// <summary>A part put on the job's budget is paid from it up to what is left; the rest and the other parts from money.</summary>
        [Fact]
        public void PartsForTheCurrentJobArePaidFromItsBudgetFirst() => Isolated.Run(() =>
        {
            NewGame();
            // A pistol's contract taken on the job board and started (its gun left on the assembly table), then the parts shop.
            Run("click PC", "click JobsLink", Accept("PISTOL_CLEANUP"), "click Yes", "click LeavePC", "wait 1");
            Walk(2f, 0f);
            Run("click CaseSlot0", "click Yes", "wait 5", "click StartJob", "wait 3", "click AssemblyTable", "wait 3", "click LeaveForNow", "wait 2");
            Quest job = Quest.CURRENT_QUEST;
            int budget = job.PartsBudget, barrel = Price("pistol", "barrel"), grips = Price("pistol", "grips");
            Assert.InRange(budget, 1, barrel - 1);
            Run("click PC", "click PartsShopLink", "type PartsSearch pistol barrel", "click AddToCart", "type PartsSearch grips", "click AddToCart", "click Order");
            Assert.Contains($"0/{budget}", Host.Screen());
            Run("click OnBudget", "click ConfirmBudget");
            Assert.Equal(budget, job.PartsBudgetUsed);
            Assert.Equal(1500 - (barrel - budget) - grips, Player.INSTANCE.Money);
            Assert.Equal(2, ShippingTable.INSTANCE.PartsInBox.Count);
        });

        /// <summary>The sell window offers half the price rounded up, for a part and for an attachment, and pays that.</summary>
        [Fact]
        public void SellingPaysHalfThePrice() => Isolated.Run(() =>
        {
            NewGame();
            // A recoil spring and a laser sight bought and unpacked into the inventory.
            Run("click PC", "click PartsShopLink", "type PartsSearch recoil spring", "click AddToCart", "click Order", "click BrowserBack", "click BrowserBack",
                "click AttachmentShopLink", "click GunGroup(Clone)", "click AttListing(Clone)", "click BuyAttachment", "click ConfirmBuy", "click LeavePC", "wait 1");
            Walk(2f, 0f);
            Run("click BoxWithParts", "click BoxWithAttachments", "wait 2");
            int money = Player.INSTANCE.Money, spring = (Price("pistol", "recoil_spring") + 1) / 2, laser = (LaserPrice + 1) / 2;
            Run("click SellParts", "wait 1", "click SummaryPart(Clone)");
            Assert.Contains($"Sell for ${spring}", Host.Screen());
            Run("click SummaryButton", "click Yes");
            Assert.Equal(money + spring, Player.INSTANCE.Money);
            Assert.Equal(0, Inventory.COUNT_STORED_PARTS());
            Run("click SummaryPart(Clone)");
            Assert.Contains($"Sell for ${laser}", Host.Screen());
            Run("click SummaryButton", "click Yes");
            Assert.Equal(money + spring + laser, Player.INSTANCE.Money);
            Assert.Equal(0, Inventory.COUNT_STORED_ATTACHMENTS());
        });

        /// <summary>An amount typed into a basket row updates the basket's count, the row's price and the total.</summary>
        [Fact]
        public void ATypedAmountUpdatesTheBasketsPrices() => Isolated.Run(() =>
        {
            NewGame();
            Run("click PC", "click PartsShopLink", "type PartsSearch receiver", "click AddToCart", "type Amount 6");
            int total = 6 * Price("shotgun", "receiver");
            Assert.Contains($"Basket\n  6\n  Receiver\n  {total}\n  {total}\n", Host.Screen().Replace("\r", ""));
        });

        /// <summary>A sell window's row that showed an attachment, shown again for a part, is picked as that part alone.</summary>
        [Fact]
        public void ARowThatShowedAnAttachmentSellsAPartWhenReused() => Isolated.Run(() =>
        {
            NewGame();
            Run("click PC", "click PartsShopLink", "type PartsSearch recoil spring", "click AddToCart", "click Order", "click BrowserBack", "click BrowserBack",
                "click AttachmentShopLink", "click GunGroup(Clone)", "click AttListing(Clone)", "click BuyAttachment", "click ConfirmBuy", "click LeavePC", "wait 1");
            Walk(2f, 0f);
            // The laser sight alone is listed first, then the window is left and the recoil spring unpacked.
            Run("click BoxWithAttachments", "wait 2", "click SellParts", "wait 1", "click SummaryButton", "wait 1", "click BoxWithParts", "wait 2",
                "click SellParts", "wait 1", "click SummaryPart(Clone)");
            Assert.Contains($"Sell for ${(Price("pistol", "recoil_spring") + 1) / 2}", Host.Screen());
        });
    }
}
