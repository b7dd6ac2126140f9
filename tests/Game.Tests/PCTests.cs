// The workshop PC: the job board takes contracts (their gun cases arrive at the shipping area) until the shipping area
// is full, pauses, restores and cancels them (a cancel counts in the Steam stats), and the records list the jobs
// taken; the filters by skill and by gun; the welcome letter's button runs its mail command; the radio's slider.
using System;
using Start;
using Steamworks;
using UnityEngine.UI;
using Workspaces;
using Xunit;

namespace Game.Tests
{
    public class PCTests
    {
        /// <summary>A new game, at the PC's home page.</summary>
        private static void AtThePC()
        {
            Host.Boot();
            Host.Execute("wait 15");
            Host.Execute("click NewGame");
            Host.Execute("type ProfileName Tester");
            Host.Execute("wait 15");
            Host.Execute("click PC");
        }

        [Fact]
        public void ContractsAreTakenUntilTheShippingAreaIsFullThenCancelled() => Isolated.Run(() =>
        {
            Environment.SetEnvironmentVariable("GAME_STEAM", "1");
            AtThePC();
            Host.Execute("click JobsLink");
            for (int i = 0; i < 4; i++)
            {
                Host.Execute("click BrowseJobs");
                Host.Execute("click Accept");
                Host.Execute("click Yes");
            }
            Assert.Equal(4, Quest.ACTIVE_QUESTS.Count);
            for (int i = 0; i < 4; i++)
                Assert.Equal("CaseSlot" + i, Quest.ACTIVE_QUESTS[i].mCase.transform.parent.name);
            Host.Execute("click BrowseJobs");
            Host.Execute("click Accept");
            Assert.Contains("The shipping area is full", Host.Screen());
            Host.Execute("click Ok");
            Assert.Equal(4, Quest.ACTIVE_QUESTS.Count);

            // The current jobs are listed newest first.
            Quest last = Quest.ACTIVE_QUESTS[3];
            Host.Execute("click CurrentJobsLink");
            Host.Execute("click Pause");
            Host.Execute("click Ok");
            Assert.True(last.IsPaused);
            Host.Execute("click Restore");
            Assert.False(last.IsPaused);
            Host.Execute("click Cancel");
            Host.Execute("click Yes");
            Assert.Equal(3, Quest.ACTIVE_QUESTS.Count);
            Assert.DoesNotContain(last, Quest.ACTIVE_QUESTS);
            Assert.True(CaseShipping.INSTANCE.IsPlaceFreeForAnotherQuest);
            SteamUserStats.GetStat("QuestsCancelled", out int cancelled);
            Assert.Equal(1, cancelled);

            Host.Execute("click LeavePC");
            Host.Execute("wait 1");
            Host.Execute("click PC");
            Host.Execute("click RecordsLink");
            string records = Host.Screen();
            foreach (Quest q in Quest.ACTIVE_QUESTS)
                Assert.Contains(q.Title + " / User: ", records);
        });

        [Fact]
        public void JobsAreFilteredBySkillAndByGun() => Isolated.Run(() =>
        {
            AtThePC();
            Host.Execute("click JobsLink");
            Host.Execute("click FilterRepair");
            string repair = Host.Screen();
            Host.Execute("type GunName pump shotgun");
            string shotgunRepair = Host.Screen();
            Host.Execute("click FilterRepair");
            Host.Execute("type GunName pist");
            Host.Execute("click GunChoice");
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
            Host.Execute("click MailLink");
            string mail = Host.Screen();
            Assert.Contains("Welcome to the workshop", mail);
            Assert.Contains("The workshop is yours now.", mail);
            Host.Execute("click LetterButton(Clone)");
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
            Host.Execute("click RadioLink");
            UnityEngine.GameObject.Find("MusicVolume").GetComponent<Slider>().value = 0.2f;
            Assert.Equal(0.2f, Settings.MUSIC_VOLUME_.GetValue());
        });
    }
}
