// The workshop PC: the job board takes contracts (their gun cases arrive at the shipping area) until the shipping area
// is full, pauses, restores and cancels them (a cancel counts in the Steam stats), and the records list the jobs
// taken; the filters by skill and by gun; the welcome letter's button runs its mail command; the radio's slider and
// station selectors.
using System;
using System.Linq;
using Start;
using Steamworks;
using UnityEngine;
using Workspaces;
using Xunit;
using static Game.Tests.Commands;

namespace Game.Tests
{
    public class PCTests
    {
        /// <summary>A new game, at the PC's home page.</summary>
        private static void AtThePC()
        {
            NewGame();
            Run("click PC");
        }

        [Fact]
        public void ContractsAreTakenUntilTheShippingAreaIsFullThenCancelled() => Isolated.Run(() =>
        {
            Environment.SetEnvironmentVariable("GAME_STEAM", "1");
            AtThePC();
            Run("click JobsLink");
            for (int i = 0; i < 4; i++)
                Run("click BrowseJobs", "click Accept", "click Yes");
            Assert.Equal(4, Quest.ACTIVE_QUESTS.Count);
            for (int i = 0; i < 4; i++)
                Assert.Equal("CaseSlot" + i, Quest.ACTIVE_QUESTS[i].mCase.transform.parent.name);
            Run("click BrowseJobs", "click Accept");
            Assert.Contains("The shipping area is full", Host.Screen());
            Run("click Ok");
            Assert.Equal(4, Quest.ACTIVE_QUESTS.Count);

            // The current jobs are listed newest first.
            Quest last = Quest.ACTIVE_QUESTS[3];
            Run("click CurrentJobsLink", "click Pause", "click Ok");
            Assert.True(last.IsPaused);
            Run("click Restore");
            Assert.False(last.IsPaused);
            Run("click Cancel", "click Yes");
            Assert.Equal(3, Quest.ACTIVE_QUESTS.Count);
            Assert.DoesNotContain(last, Quest.ACTIVE_QUESTS);
            Assert.True(CaseShipping.INSTANCE.IsPlaceFreeForAnotherQuest);
            SteamUserStats.GetStat("QuestsCancelled", out int cancelled);
            Assert.Equal(1, cancelled);

            Run("click LeavePC", "wait 1", "click PC", "click RecordsLink");
            string records = Host.Screen();
            foreach (Quest q in Quest.ACTIVE_QUESTS)
                Assert.Contains(q.Title + " / User: ", records);
        });

        [Fact]
        public void JobsAreFilteredBySkillAndByGun() => Isolated.Run(() =>
        {
            AtThePC();
            Run("click JobsLink", "click FilterRepair");
            string repair = Host.Screen();
            Run("type GunName pump shotgun");
            string shotgunRepair = Host.Screen();
            Run("click FilterRepair", "type GunName pist", "click GunChoice");
            string pistol = Host.Screen();

            Assert.Contains("Shotgun repair", repair);
            Assert.Contains("Pistol repair", repair);
            Assert.DoesNotContain("Pistol clean-up", repair);
            Assert.Contains("Shotgun repair", shotgunRepair);
            Assert.DoesNotContain("Pistol repair", shotgunRepair);
            Assert.Contains("Pistol clean-up", pistol);
            Assert.Contains("Pistol repair", pistol);
            Assert.DoesNotContain("Shotgun", pistol);
        });

        [Fact]
        public void TheWelcomeLettersButtonOpensTheJobBoard() => Isolated.Run(() =>
        {
            AtThePC();
            Run("click MailLink");
            string mail = Host.Screen();
            Assert.Contains("Welcome to the workshop", mail);
            Assert.Contains("The workshop is yours now.", mail);
            Run("click LetterButton(Clone)");
            string screen = Host.Screen();
            Assert.Contains("jobs.example/browse", screen);
            Assert.Contains("Pistol clean-up", screen);
            PlayerLetter letter = Player.INSTANCE.letters.Find(l => l.letterTitleKey == "Mail/WELCOME");
            Assert.True(letter.isRead);
            Assert.False(letter.buttons[0].Active);
        });

        [Fact]
        public void TheRadiosSliderSetsTheMusicVolume() => Isolated.Run(() =>
        {
            AtThePC();
            Run("click RadioLink", "type MusicVolume 0.2");
            Assert.Equal(0.2f, Settings.MUSIC_VOLUME_.GetValue());
            // The second station chosen: it alone shows as selected (its reset button).
            Run("click SelectStation 2");
            Transform stations = GameObject.Find("Stations").transform;
            Assert.Equal(new[] { false, true }, new[] { 0, 1 }.Select(i => stations.GetChild(i).Find("Reset").gameObject.activeSelf));
        });
    }
}
