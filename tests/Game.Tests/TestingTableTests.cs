// The testing table passes a sound gun through its tests (load, cock, trigger on Safe, fire, back to Safe) and fails
// the test of a part in bad state; the customization table mounts an attachment from the inventory and takes it off;
// the safe shelves owned guns after the confirm and gives one back; the presentation table shows a gun.
using System.Linq;
using Start;
using UnityEngine;
using Workspaces;
using Xunit;
using static Game.Tests.Commands;

namespace Game.Tests
{
    public class TestingTableTests
    {
        /// <summary>The good pistol won at auction (the call that an auction's end makes): its case opened at the shipping
        /// table and the gun taken in hand (the player then stands at the entrance).</summary>
        private static Gun OwnedGun()
        {
            GameData.Auctions.GetByName("Auctions/PISTOL_GOOD", out AuctionItem good);
            Internetz.INSTANCE.GenerateAuctionFromPrefab(good, GameData.Auctions).AuctionWon(100);
            Run("wait 1", "hold D", "wait 2", "release D", "click Case pistol(Clone)", "click Yes", "wait 5", "click TakeGun", "wait 3");
            Assert.NotNull(Player.INSTANCE.CarriedGun);
            return Player.INSTANCE.CarriedGun;
        }

        [Fact]
        public void ASoundGunPassesItsTestsAndABadPartFailsItsOwn() => Isolated.Run(() =>
        {
            NewGame();
            Gun gun = OwnedGun();
            Run("hold D", "wait 4", "release D", "click TestingTable", "wait 3");
            Assert.Contains("Fire selector\n  Safe\n  Chamber\n  Empty\n  Hammer\n  Down", Host.Screen());
            Run("click magazine mesh", "wait 2", "click slide mesh", "wait 1", "click frame mesh", "wait 1", "click grips mesh", "wait 1");
            Assert.Contains("Fire selector\n  Semi-auto\n  Chamber\n  Loaded\n  Hammer\n  Cocked", Host.Screen());
            Run("click frame mesh", "wait 1", "click grips mesh", "wait 3");
            Assert.Equal(1f, gun.TestingProgress());
            Run("click FinishWork", "wait 3");
            Assert.Same(gun, Player.INSTANCE.CarriedGun);

            // A dirty magazine: the load test fails, so nothing else can be tested and the gun can't be finished.
            gun.GetPartByTemplate(Template.GET_BY_ID("pistol", "magazine")).mInfo.mCoating = Coating.Dirty;
            Run("click TestingTable", "wait 3", "click magazine mesh", "wait 2", "click slide mesh", "wait 1");
            Assert.Equal(0f, gun.TestingProgress());
            string screen = Host.Screen();
            Assert.Contains("Load the gun", screen);
            Assert.Contains("Chamber\n  Empty", screen);
            Assert.DoesNotContain("FinishWork", screen);
        });

        [Fact]
        public void AnAttachmentIsMountedAndTakenOffThenTheGunIsPresented() => Isolated.Run(() =>
        {
            NewGame();
            Gun gun = OwnedGun();
            Inventory.STORE(AtTemplate.LaserSight1);
            Run("hold D", "wait 5.5", "release D", "click CustomizationTable", "wait 3");
            Run("click Shelf Laser Sight", "hold Mouse0", "wait 1", "release Mouse0", "wait 3");
            Assert.Equal(AtTemplate.LaserSight1, gun.Ports[0].AttTemplAttached);
            Assert.False(Inventory.IS_ATTACHMENT_IN_STORAGE(AtTemplate.LaserSight1));
            Run("click Laser Sight(Clone)", "hold Mouse0", "wait 1", "release Mouse0", "wait 3");
            Assert.Equal(AtTemplate.None, gun.Ports[0].AttTemplAttached);
            Assert.True(Inventory.IS_ATTACHMENT_IN_STORAGE(AtTemplate.LaserSight1));

            Run("click FinishWork", "wait 3", "hold D", "wait 3", "release D", "click PresentationTable", "wait 3");
            Assert.Null(Player.INSTANCE.CarriedGun);
            Assert.Equal("PresentationStand", gun.transform.parent.name);
        });

        [Fact]
        public void TwoGunsAreShelvedInTheSafeAndOneIsTakenBack() => Isolated.Run(() =>
        {
            NewGame();
            Gun first = OwnedGun();
            Run("hold D", "wait 7", "release D", "click SafeDoor");
            Assert.Contains("Put the Service Pistol in the safe?", Host.Screen());
            Run("click Yes", "wait 1", "hold A", "wait 7", "release A");
            Assert.Null(Player.INSTANCE.CarriedGun);
            Gun second = OwnedGun();
            Run("hold D", "wait 7", "release D", "click SafeDoor", "click Yes", "wait 1");
            // The prologue's tutorial puts the player's own shotgun in the safe too once two jobs are shelved.
            Assert.Equal(new[] { first, second }, Storage.INSTANCE.Guns.Where(g => g.mTemplate == GameData.Pistol));
            Assert.Null(Quest.CURRENT_QUEST);

            // The owned guns come back to the safe when the game is loaded.
            Run("key F5", "key F9", "wait 15");
            Assert.Equal(2, Storage.INSTANCE.Guns.Count(g => g.mTemplate == GameData.Pistol));
            first = Storage.INSTANCE.Guns.First(g => g.mTemplate == GameData.Pistol);

            Run("hold D", "wait 7", "release D", "click SafeDoor", "click SafeGunDetails", "wait 1");
            Assert.Contains("Service Pistol\n  A steel-framed semi-automatic pistol.", Host.Screen());
            Run("click CloseGunInfo", "click SelectSafeGun", "click TakeGunFromSafe", "wait 2");
            Assert.NotSame(first, Assert.Single(Storage.INSTANCE.Guns, g => g.mTemplate == GameData.Pistol));
            Assert.Same(first, Player.INSTANCE.CarriedGun);
            Assert.Same(first.mQuest, Quest.CURRENT_QUEST);
        });
    }
}
