// The testing table passes a sound gun through its tests (load, cock, trigger on Safe, fire, back to Safe): the rifle
// contract's, its dirty magazine cleaned first, after which the job goes on to the range; the customization table
// mounts an attachment bought in the shop on a pistol won at auction and takes it off; the presentation table shows the
// gun; the safe shelves owned guns after the confirm, keeps them through a load and gives the one chosen back.
using System.Linq;
using I2.Loc;
using Start;
using UnityEngine;
using Workspaces;
using Xunit;
using static Game.Tests.Commands;

namespace Game.Tests
{
    public class TestingTableTests
    {
        [Fact]
        public void TheRifleContractPassesItsTestsOnceItsDirtyMagazineIsClean() => Isolated.Run(() =>
        {
            NewGame();
            Run("click PC", "click JobsLink", Accept("RIFLE_SIGHTING"), "click Yes", "click LeavePC", "wait 1");
            Quest q = Quest.ACTIVE_QUESTS.Single();
            Walk(2f, 0f);
            Run("click " + q.mCase.transform.parent.name, "wait 1", "click Yes", "wait 5", "click StartJob", "wait 3", "click AssemblyTable", "wait 3");
            Hold("magazine mesh");
            Run("wait 3", "click SummaryButton", "wait 1", "click LeaveForNow", "wait 2", "click Cleaning", "wait 1", "click ConfirmParts", "wait 2", "click CleaningRag", "wait 2", "click CleaningPart",
                "hold Mouse0", "wait 8", "release Mouse0", "wait 4", "click LeaveWorkspace", "wait 2", "click AssemblyTable", "wait 3", "click OilRag", "wait 3",
                "click magazine mesh", "wait 5");
            Hold("magazine mesh");
            Run("wait 4", "click FinishWork", "wait 3");
            Walk(3.9f, -1.2f);
            Run("click TestingTable", "wait 3");
            Assert.Contains("Fire selector\n  Safe\n  Chamber\n  Empty\n  Hammer\n  Down", Host.Screen());
            Run("click magazine mesh", "wait 2", "click bolt_carrier mesh", "wait 1", "click trigger_group mesh", "wait 1", "click receiver mesh", "wait 1");
            Assert.Contains("Fire selector\n  Semi-auto\n  Chamber\n  Loaded\n  Hammer\n  Cocked", Host.Screen());
            Assert.Equal("nothing to click: FinishWork", Host.Execute("click FinishWork"));
            // The rifle's selector passes full auto on its way back to Safe.
            Run("click trigger_group mesh", "wait 31", "click receiver mesh", "wait 1", "click receiver mesh", "wait 3");
            Assert.Equal(1f, q.mGun.TestingProgress());
            Run("click FinishWork", "wait 3");
            Assert.Same(q.mGun, Player.INSTANCE.CarriedGun);
            Assert.Equal(Phase.CarryField, q.PhaseToDisplay);
            Assert.Contains(LocalizationManager.GetTranslation("PhaseData/PHASE_QUEST_GO_TO_SHOOTING_RANGE"), Host.Screen());
        });

        [Fact]
        public void AnAttachmentIsMountedAndTakenOffThenTheGunIsPresented() => Isolated.Run(() =>
        {
            Random.InitState(2);
            NewGame();
            // The laser sight bought in the attachment shop and unpacked at the shipping table.
            Run("click PC", "click AttachmentShopLink", "click GunGroup(Clone)", "click AttListing(Clone)", "click BuyAttachment", "click ConfirmBuy", "click LeavePC", "wait 1");
            Walk(2f, 0f);
            Run("click BoxWithAttachments", "wait 2");
            Walk(0f, 0f);
            Gun gun = WinGoodPistol().mGun;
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

        /// <summary>The prologue's tutorial puts the player's own shotgun in the safe the second time a job is shelved: here the
        /// pistol won at auction, shelved, taken back and shelved again.</summary>
        [Fact]
        public void TwoGunsAreKeptInTheSafeAndOneIsTakenBack() => Isolated.Run(() =>
        {
            Random.InitState(2);
            NewGame();
            Gun pistol = WinGoodPistol().mGun;
            Run("hold D", "wait 7", "release D", "click SafeDoor");
            Assert.Contains("Put the Service Pistol in the safe?", Host.Screen());
            Run("click Yes", "wait 1");
            Assert.Null(Player.INSTANCE.CarriedGun);
            Assert.Null(Quest.CURRENT_QUEST);
            Run("click Ok", "click SafeDoor", "click SelectSafeGun", "click TakeGunFromSafe", "wait 2");
            Assert.Same(pistol, Player.INSTANCE.CarriedGun);
            Assert.Empty(Storage.INSTANCE.Guns);
            Run("click SafeDoor", "click Yes", "wait 1", "click Ok");
            Assert.Equal(new[] { "pistol", "shotgun" }, Storage.INSTANCE.Guns.Select(g => g.mTemplate.GunID));

            // The owned guns come back to the safe when the game is loaded; the pistol, chosen, is given back.
            Run("key F5", "key F9", "wait 15");
            Gun loaded = Assert.Single(Storage.INSTANCE.Guns, g => g.mTemplate.GunID == "pistol");
            Assert.Contains(Storage.INSTANCE.Guns, g => g.mTemplate.GunID == "shotgun");
            Run("hold D", "wait 7", "release D", "click SafeDoor", "click SafeGunDetails", "wait 1");
            Assert.Contains("Service Pistol\n  A steel-framed semi-automatic pistol.", Host.Screen());
            Run("click CloseGunInfo", "click SelectSafeGun", "click TakeGunFromSafe", "wait 2");
            Assert.DoesNotContain(Storage.INSTANCE.Guns, g => g.mTemplate.GunID == "pistol");
            Assert.Same(loaded, Player.INSTANCE.CarriedGun);
            Assert.Same(loaded.mQuest, Quest.CURRENT_QUEST);
        });
    }
}
