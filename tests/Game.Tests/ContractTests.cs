using System.IO;
using System.Linq;
using Start;
using UnityEngine;
using UnityEngine.EventSystems;
using UserInterface;
using Workspaces;
using Xunit;

namespace Game.Tests
{
    public class ContractTests
    {
        private static void Do(params string[] lines)
        {
            foreach (string line in lines)
                Assert.Equal("", Host.Execute(line));
        }

        private static void Log(string what) => File.AppendAllText("/tmp/contract/explore.txt", "==== " + what + "\n" + Host.Screen() + "\n");

        private static void Hold(string name, float wait = 2f)
        {
            Vector3 point = Camera.main.WorldToScreenPoint(GameObject.Find(name).GetComponent<Collider>().bounds.center);
            Input.SetMousePosition(new Vector3(point.x, point.y, 0f));
            Do("hold Mouse0", "wait 0.6", "release Mouse0", "wait " + wait);
        }

        [Fact]
        public void Explore() => Isolated.Run(() =>
        {
            File.WriteAllText("/tmp/contract/explore.txt", "");
            Host.Boot();
            Do("wait 15", "click NewGame", "type ProfileName Tester", "wait 15");
            Quest quest = Internetz.INSTANCE.AvailableQuests.Find(q => q.localizationKeyTitle == "Quests/PISTOL_BARREL");
            Internetz.INSTANCE.PlayerTookQuest(quest);
            ShippingTable.INSTANCE.PartsBought(new System.Collections.Generic.List<InfoOnPart> { new InfoOnPart(Template.GET_BY_ID("pistol", "barrel")) });
            Log("taken");
            Do("hold D", "wait 2", "release D", "click CaseSlot0");
            Log("case clicked");
            Do("click Yes", "wait 5");
            Log("case open " + quest.CurrentPhase);
            Do("click BoxWithParts", "click StartJob", "wait 3");
            Log("start job " + quest.CurrentPhase + " " + quest.PhaseToDisplay);
            Do("click AssemblyTable", "wait 3");
            Log("at table " + quest.CurrentPhase + " " + quest.PhaseToDisplay);
            foreach (string part in new[] { "magazine", "slide", "recoil_spring", "barrel" })
                Hold(part + " mesh");
            Log("stripped " + quest.CurrentPhase + " " + quest.PhaseToDisplay);
            Do("wait 4");
            Log("stripped+4 " + quest.CurrentPhase + " " + quest.PhaseToDisplay);
            Hold("barrel mesh", 0.5f);
            Do("click ConfirmReplacement", "wait 2");
            Log("replaced " + quest.CurrentPhase + " " + quest.PhaseToDisplay);
            Do("wait 4", "click SummaryButton", "wait 1");
            Log("replaced+4 " + quest.CurrentPhase + " " + quest.PhaseToDisplay);
            Do("click LeaveForNow", "wait 1", "click AssemblyTable", "wait 2", "click OilRag", "wait 3");
            Log("rag " + quest.CurrentPhase + " " + quest.PhaseToDisplay);
            Do("click barrel mesh", "wait 5");
            Log("oiled " + quest.CurrentPhase + " " + quest.PhaseToDisplay);
            foreach (string part in new[] { "barrel", "recoil_spring", "slide", "magazine" })
                Hold(part + " mesh");
            Do("wait 4");
            Log("assembled " + quest.CurrentPhase + " " + quest.PhaseToDisplay);
            Do("click FinishWork", "wait 3");
            Log("finished " + quest.CurrentPhase + " " + quest.PhaseToDisplay + " functional " + quest.mGun.IsFunctional + " " + Player.CURRENT_WORKSPACE);
            Do("hold D", "wait 4", "release D", "click TestingTable", "wait 3");
            Log("testing " + quest.CurrentPhase + " " + quest.PhaseToDisplay);
            Do("click magazine mesh", "wait 2", "click slide mesh", "wait 1", "click frame mesh", "wait 1", "click grips mesh", "wait 1");
            Do("click frame mesh", "wait 31", "click grips mesh", "wait 3");
            Log("tested " + quest.CurrentPhase + " " + quest.PhaseToDisplay + " " + quest.mGun.TestingProgress());
            Do("click FinishWork", "wait 3");
            Log("test finished " + quest.CurrentPhase + " " + quest.PhaseToDisplay + " " + Player.CURRENT_WORKSPACE + " " + Player.INSTANCE.CarriedGun);
        });
    }
}
