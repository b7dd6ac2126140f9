// The developer tools: LeftCtrl+F11 then a typed word turns developer mode on only for iamdev; then F11 opens the
// developer panel (AddMoney) and key 1 strips the gun on the assembly table; the mesh editor pushes a placed point of
// its block in, undoes it, and saves and loads the mesh in its file under the data folder.
using System.IO;
using Start;
using UnityEngine;
using Xunit;
using static Game.Tests.Commands;

namespace Game.Tests
{
    public class DevToolsTests
    {
        /// <summary>LeftCtrl+F11, then the word typed key by key.</summary>
        private static void TypeDeveloperWord(string word)
        {
            Run("hold LeftControl", "key F11", "release LeftControl");
            foreach (char c in word)
                Run("key " + char.ToUpperInvariant(c));
            Run("wait 1");
        }

        [Fact]
        public void IamdevTurnsDeveloperModeOnThenKeyOneStripsTheGun() => Isolated.Run(() =>
        {
            NewGame();
            TypeDeveloperWord("iamdex");
            Run("key F11");
            Assert.False(Settings.IS_DEVELOPER);
            Assert.DoesNotContain("AddMoney", Host.Screen());
            TypeDeveloperWord("iamdev");
            Assert.True(Settings.IS_DEVELOPER);
            Run("key F11", "click AddMoney");
            Assert.Equal(2500, Player.INSTANCE.Money);
            Run("key F11");

            Run("click PC", "click JobsLink", Accept("PISTOL_CLEANUP"), "click Yes", "click LeavePC", "wait 1");
            Walk(2f, 0f);
            Run("click CaseSlot0", "click Yes", "wait 5", "click StartJob", "wait 3", "click AssemblyTable", "wait 3");
            Assert.Equal(Phase.Disassembly, Quest.CURRENT_PHASE);
            Run("key Alpha1", "wait 5");
            // Stripped as far as the job needs (the grips stay on).
            Assert.Equal(1f, Quest.CURRENT_GUN.DisassemblyProgress());
            Assert.Contains(Quest.CURRENT_GUN.Configuration, p => !p.IsRootPart && p.mStatus == StatusOfPart.OnTable);
            Assert.Equal(Phase.Procurement, Quest.CURRENT_PHASE);
        });

        [Fact]
        public void TheMeshEditorPushesUndoesSavesAndLoads() => Isolated.Run(() =>
        {
            NewGame();
            TypeDeveloperWord("iamdev");
            Run("key F11", "click EditableBlock", "wait 1");
            Mesh mesh = GameObject.Find("EditableBlock").GetComponent<MeshFilter>().mesh;
            Vector3[] before = mesh.vertices;
            Run("hold X", "wait 0.5", "release X", "key O", "wait 1");
            Vector3[] pushed = mesh.vertices;
            Assert.NotEqual(before, pushed);
            Assert.True(File.Exists(Path.Combine(Application.dataPath, "MeshTools", "SavedMeshMods", "test_stock_01.xml")));
            Run("hold Q", "wait 2", "release Q");
            Assert.Equal(before, mesh.vertices);
            Run("key P", "wait 1");
            Assert.Equal(pushed, mesh.vertices);
        });
    }
}
