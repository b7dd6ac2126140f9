// The assembly table: a contract's pistol brought from its case is set to the slim configuration, stripped in the
// order the gun allows (a part blocked by another is refused), its damaged barrel replaced by a bought one, oiled and
// put back together (one step undone on the way); Finish sends the gun on to the testing table.
using System.Collections.Generic;
using System.Linq;
using Start;
using UnityEngine;
using UnityEngine.EventSystems;
using UserInterface;
using Workspaces;
using Xunit;
using static Game.Tests.Commands;

namespace Game.Tests
{
    public class AssemblyTests
    {
        /// <summary>Holds the left button on a world object as a player does (the cursor on its collider), then waits.</summary>
        private static void Hold(string name, float wait = 2f)
        {
            Vector3 point = Camera.main.WorldToScreenPoint(GameObject.Find(name).GetComponent<Collider>().bounds.center);
            Input.SetMousePosition(new Vector3(point.x, point.y, 0f));
            Run("hold Mouse0", "wait 0.6", "release Mouse0", "wait " + wait);
        }

        private static Part Part(Gun gun, string id) => gun.GetPartByTemplate(Template.GET_BY_ID("pistol", id));

        [Fact]
        public void AGunIsStrippedRepairedOiledAndReassembled() => Isolated.Run(() =>
        {
            Host.Boot();
            Run("wait 15", "click NewGame", "type ProfileName Tester", "wait 15");
            // Taken on the PC (what its confirm does) with a new barrel bought in the parts shop (what its checkout does).
            Quest quest = Internetz.INSTANCE.AvailableQuests.Find(q => q.localizationKeyTitle == "Quests/PISTOL_OVERHAUL");
            Internetz.INSTANCE.PlayerTookQuest(quest);
            ShippingTable.INSTANCE.PartsBought(new List<InfoOnPart> { new InfoOnPart(Template.GET_BY_ID("pistol", "barrel")) });
            Gun gun = quest.mGun;
            Run("hold D", "wait 2", "release D", "click CaseSlot0", "click Yes", "wait 5", "click BoxWithParts", "click StartJob", "wait 3", "click AssemblyTable", "wait 3");
            GunConfigurationSelectionButton slim = Object.FindObjectsOfType<GunConfigurationSelectionButton>().Single(b => b.transform.Find("Name").GetComponent<TMPro.TextMeshProUGUI>().text == "Slim");
            Assert.True(UIInput.Click(slim.transform.Find("SelectConfiguration").gameObject));
            Run("click MountConfiguration", "wait 1");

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
            Hold("grips mesh");

            // The damaged barrel is replaced by the bought one, which is oiled with the rag (after the table is left and re-entered).
            Hold("barrel mesh", 0.5f);
            Assert.Contains("Barrel\n  A part of the gun.\n  Broken\n  Replace it with a new part.", Host.Screen());
            Run("click ConfirmReplacement", "wait 2", "click LeaveForNow", "wait 1", "click AssemblyTable", "wait 2", "click OilRag", "wait 3", "click barrel mesh", "wait 5");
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
        });
    }
}
