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
            Quest quest = Internetz.INSTANCE.AvailableQuests.Find(q => q.localizationKeyTitle == "Quests/PISTOL_SLIM");
            Internetz.INSTANCE.PlayerTookQuest(quest);
            Log("taken");
            Do("hold D", "wait 2", "release D", "click CaseSlot0");
            Log("case clicked");
            Do("click Yes", "wait 5");
            Log("case open " + quest.CurrentPhase);
            Do("click StartJob", "wait 3");
            Log("start job " + quest.CurrentPhase + " " + quest.PhaseToDisplay);
            Do("click AssemblyTable", "wait 3");
            Log("at table " + quest.CurrentPhase + " " + quest.PhaseToDisplay);
        });
    }
}
