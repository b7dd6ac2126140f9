// The PC's pages beside the job board's list: the job board's links (available, current, history), its filters by
// skill and by gun, the history's pages; the mail (letters listed and read, each button running its mail command),
// the freelancer records (the diaries of quests taken), the radio with its music slider; and the parts of the
// scenes that the mail rests on: the workshop's mail commands and the prologue's welcome letter (Workshop), the
// player's skills and the Mafia with its commands and letters (Player, it outlives the workshop).
using System.Collections.Generic;
using I2.Loc;
using Quests;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UserInterface;

namespace Start
{
    public static partial class Scenes
    {
        static partial void BuildPlayerProgress(Player player)
        {
            player.Skills.AddRange(GameData.Skills);
            Make.Set(Make.Go<Mafia>("Mafia"), "Steps", GameData.MafiaSteps, "ShakedownRequest", GameData.ShakedownRequest,
                "ShakedownOverdue", GameData.ShakedownOverdue, "SpecialOffer", GameData.SpecialOffer);
        }

        static partial void BuildWorkshopPCTabs(Browser browser, Tab home, QuestUI jobs)
        {
            Transform site = jobs.servicesTab.transform, browse = jobs.browseJobs.transform;
            Make.Button("BrowseJobs", site, "UI_PC/B_PC_BROWSE_JOBS", jobs.OpenAvailableJobs);
            Make.Button("CurrentJobsLink", site, "UI_PC/B_PC_CURRENT_JOBS", jobs.OpenCurrentJobs);
            Make.Button("HistoryLink", site, "UI_PC/B_PC_HISTORY", jobs.OpenFinishedJobs);

            // The filters: a toggle per skill, and the gun's name with up to three guns whose names hold what was typed.
            foreach (Quest.Skill skill in GameData.Skills)
            {
                GameObject filter = Make.UI("Filter" + skill, browse, typeof(Toggle), typeof(QuestFilterToggle));
                Make.Text("Label", filter.transform, "UI_PC/L_PC_SKILL_" + skill.ToString().ToUpperInvariant());
                Make.Set(filter.GetComponent<QuestFilterToggle>(), "questUI", jobs, "toggle", filter.GetComponent<Toggle>(), "skill", skill);
            }
            GunNameFilter gunFilter = Make.UI<GunNameFilter>("GunFilter", browse);
            GameObject choices = Make.UI("GunChoices", gunFilter.transform);
            List<GunFilterSelector> selectors = new List<GunFilterSelector>();
            for (int i = 0; i < 3; i++)
            {
                Button choice = Make.Button("GunChoice", choices.transform, null);
                selectors.Add(Make.Set(choice.gameObject.AddComponent<GunFilterSelector>(), "gunName", Make.Text("Gun", choice.transform), "selectorBtn", choice));
            }
            Make.Set(gunFilter, "quests", jobs, "nameInput", Make.UI<TMP_InputField>("GunName", gunFilter.transform),
                "gunSelectorsContainer", choices, "gunSelectors", selectors);

            // The history's pages: a button per page, and first, previous, next, last.
            QuestsHistoryPagging pages = Make.UI<QuestsHistoryPagging>("HistoryPages", jobs.history.transform);
            GameObject page = UIPrefab("Page", typeof(Image), typeof(Button), typeof(QuestHistoryPageButton));
            Make.Set(page.GetComponent<QuestHistoryPageButton>(), "pageButton", page.GetComponent<Button>(), "btnText", Make.Text("Number", page.transform));
            Make.Set(pages, "buttonsParent", Make.UI("Pages", pages.transform).transform, "button", page,
                "btnFirst", Make.Button("FirstPage", pages.transform, null, pages.SelectFirstPage).gameObject,
                "btnPrev", Make.Button("PreviousPage", pages.transform, null, pages.SelectPreviousPage).gameObject,
                "btnNext", Make.Button("NextPage", pages.transform, null, pages.SelectNextPage).gameObject,
                "btnLast", Make.Button("LastPage", pages.transform, null, pages.SelectLastPage).gameObject);
            jobs.historyPagging.Add(pages);

            MailWindow mail = BuildMail(browser, home);
            // The workshop's mail commands and the prologue are internal to the game's assembly: made by their type's name.
            System.Type type = typeof(Player).Assembly.GetType("Quests.WorkshopMailCommands");
            Component commands = Make.Set(Make.Go("WorkshopMailCommands", null, type).GetComponent(type), "mBrowser", browser, "mQuestUI", jobs,
                "CurrentQuests", jobs.CurrentJobs, "mMailWindow", mail);
            Make.Get<System.Collections.IList>(commands, "BrowserTabs").Add(Make.Set(System.Activator.CreateInstance(type.GetNestedType("JumpToTabContainer")), "ArgumentValue", 0, "mTab", jobs.browseJobs));
            type = typeof(Player).Assembly.GetType("Quests.Prologue");
            Make.Set(Make.Go("Prologue", null, type).GetComponent(type), "welcomeToPrologueMail", GameData.WelcomeMail);

            // The freelancer records: a row per diary of a quest taken.
            Tab records = Tab("Records", browser.transform, null, "records.example");
            FreelancerRecordsUI recordsUI = records.gameObject.AddComponent<FreelancerRecordsUI>();
            recordsUI.PlayerRecords = Make.Go<FreelancerRecords>("FreelancerRecords");
            recordsUI.RecordsParent = Make.UI<VerticalLayoutGroup>("RecordsList", records.transform).transform;
            recordsUI.RecordPrefab = UIPrefab("Record", typeof(RecordUI));
            RecordUI record = recordsUI.RecordPrefab.GetComponent<RecordUI>();
            record.TempFullText = Make.Text("Text", record.transform);
            record.ClientSentimentImage = Make.UI<Image>("Sentiment", record.transform);
            recordsUI.Unfinished = recordsUI.InProgress = recordsUI.FinishedOK = recordsUI.FinishedLiked = recordsUI.FinishedLoved = GameData.BlankSprite;
            Make.Button("RecordsLink", home.transform, "UI_PC/B_PC_RECORDS", () => browser.GoTo(records));

            // The radio: a window of the workshop's UI, opened from the PC.
            RadioWindow radio = Make.Get<RadioWindow>(Object.FindObjectOfType<GameUI>(), "radioWindow");
            Image playStop = Make.Button("PlayStop", radio.transform, null, radio.PlayStop).GetComponent<Image>();
            GameObject station = UIPrefab("Station", typeof(Image), typeof(RadioStationSelector));
            Make.Set(station.GetComponent<RadioStationSelector>(), "selectorBG", station.GetComponent<Image>(), "stationName", Make.Text("Name", station.transform, null, "Workshop FM"),
                "btnResetStation", Make.UI("Reset", station.transform));
            Call(Make.Button("SelectStation", station.transform, null), station.GetComponent<RadioStationSelector>(), nameof(RadioStationSelector.SelectStation));
            Make.Set(radio, "currentStationName", Make.Text("Station", radio.transform), "playStopBtn", playStop, "btnStopIcon", GameData.BlankSprite,
                "btnPlayIcon", GameData.BlankSprite, "musicVolumeSlider", Make.UI<Slider>("MusicVolume", radio.transform),
                "stationSelectorPrefab", station, "stationSelectorsContainer", Make.UI("Stations", radio.transform).transform);
            Make.Button("RadioLink", home.transform, "UI_PC/B_PC_RADIO", () => radio.gameObject.SetActive(true));
        }

        /// <summary>The mail page: the letters (title, sender, date, a box to pick it for removal), the open letter with
        /// its buttons, Delete and Mark as read; linked from the home page.</summary>
        private static MailWindow BuildMail(Browser browser, Tab home)
        {
            Tab tab = Tab("Mail", browser.transform, null, "mail.example");
            MailWindow mail = tab.gameObject.AddComponent<MailWindow>();
            GameObject row = UIPrefab("LetterRow", typeof(Image), typeof(LettersDisplayInstance));
            Button open = Make.Button("Letter", row.transform, null);
            TextMeshProUGUI title = Make.Text("Title", open.transform);
            Make.Set(row.GetComponent<LettersDisplayInstance>(), "letterTitle", title.gameObject.AddComponent<Localize>(), "letterTitleText", title,
                "letterSender", Make.Text("Sender", open.transform), "letterDate", Make.Text("Date", open.transform), "instanceImage", row.GetComponent<Image>(),
                "toggleToRemove", Make.UI<Toggle>("PickLetter", row.transform), "letterButton", open);

            LetterDisplay display = Make.UI<LetterDisplay>("OpenLetter", tab.transform);
            GameObject content = Make.UI("Content", display.transform);
            GameObject button = UIPrefab("LetterButton", typeof(Image), typeof(Button));
            Make.Text("Label", button.transform);
            Make.Set(display, "letterSender", Make.Text("Sender", content.transform), "letterDate", Make.Text("Date", content.transform),
                "letterMessage", Make.Text("Message", content.transform).gameObject.AddComponent<Localize>(), "messageContent", content,
                "noLettersInfo", Make.Text("NoLetters", display.transform, "UI_PC/L_PC_NO_LETTERS").gameObject, "buttonPrefab", button,
                "buttonsParent", Make.UI("Buttons", content.transform).transform);

            Make.Set(mail, "letterDisplay", display, "letterInstancePrefab", row, "letterInstancesContainer", Make.UI<VerticalLayoutGroup>("Letters", tab.transform).transform);
            Make.Button("DeleteLetters", tab.transform, "UI_PC/B_PC_DELETE_LETTERS", mail.RemoveLetters);
            Make.Button("MarkAsRead", tab.transform, "UI_PC/B_PC_MARK_READ", mail.MarkAsRead);
            Make.Button("MailLink", home.transform, "UI_PC/B_PC_MAIL", () => browser.GoTo(tab));
            return mail;
        }
    }
}
