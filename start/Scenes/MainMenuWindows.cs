// The main menu's windows in the Player scene's menu canvas: profiles (with the window that New Game opens to create
// or select one), the confirm window, the credits, and the exit window with its feedback windows.
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UserInterface;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>The profiles window: four slots (Profile1-4), each selecting its profile or, when empty, creating one,
        /// with a Remove button (RemoveProfile1-4) that asks the confirm window first; Back. The window that New Game
        /// and the empty slots open: the create window (the ProfileName field and CreateProfile) and the select window
        /// (SelectProfile1-4, an empty one creates a profile).</summary>
        static partial void BuildMainMenuProfiles(GameObject window, ProfileSelectCreateWindow selectCreate)
        {
            ProfilesWindow profiles = window.AddComponent<ProfilesWindow>();
            profiles.selectables = new List<Selectable>();
            Make.Text("Title", window.transform, "MAIN_MENU_UI/L_PROFILES");
            List<ProfileSlot> slots = new List<ProfileSlot>();
            for (int i = 1; i <= 4; i++)
            {
                ProfileSlot slot = ProfileButton<ProfileSlot>("Profile" + i, profiles, s => s.SelectProfile(), "slotBG");
                Button remove = Make.Button("RemoveProfile" + i, slot.transform, "MAIN_MENU_UI/B_REMOVE_PROFILE", slot.RemoveProfile);
                Make.Set(slot, "btnRemove", remove.gameObject, "colorWithProfile", Color.gray, "colorCurrentProfile", Color.white);
                slots.Add(slot);
            }
            profiles.selectables.Add(Make.Button<ButtonNavigation>("Back", window.transform, "MAIN_MENU_UI/B_BACK", profiles.Back));
            Make.Set(profiles, "slots", slots, "profileCreateWindow", selectCreate);

            CreateProfileWindow create = Make.Hidden("CreateProfileWindow", selectCreate.transform, typeof(CreateProfileWindow)).GetComponent<CreateProfileWindow>();
            Make.Text("Title", create.transform, "MAIN_MENU_UI/L_CREATE_PROFILE");
            Make.Text("Label", create.transform, "MAIN_MENU_UI/L_PROFILE_NAME");
            Make.Set(create, "profileNameInput", Make.UI<TMP_InputField>("ProfileName", create.transform));
            create.firstSelected = Make.Button<ButtonNavigation>("CreateProfile", create.transform, "MAIN_MENU_UI/B_CREATE_PROFILE", create.ConfirmProfileAndStartGame);
            create.selectables.Add(create.firstSelected);

            SelectProfileWindow select = Make.Hidden("SelectProfileWindow", selectCreate.transform, typeof(SelectProfileWindow)).GetComponent<SelectProfileWindow>();
            Make.Text("Title", select.transform, "MAIN_MENU_UI/L_SELECT_PROFILE");
            List<ProfileSelector> selectors = new List<ProfileSelector>();
            for (int i = 1; i <= 4; i++)
                selectors.Add(ProfileButton<ProfileSelector>("SelectProfile" + i, select, s => s.SelectProfileAndStartGame(), "selectorBG"));
            Make.Set(select, "profileSelectors", selectors);
            Make.Set(selectCreate, "createProfileWindow", create, "selectProfileWindow", select);
        }

        /// <summary>A profile's button in a window: its background, the profile's name and the plus sign of an empty one.</summary>
        private static T ProfileButton<T>(string name, UIInteractiveEmentsNavigationPanel window, System.Action<T> onClick, string background) where T : MonoBehaviour
        {
            ButtonNavigation button = Make.Button<ButtonNavigation>(name, window.transform, null);
            T profile = button.gameObject.AddComponent<T>();
            button.onClick.AddListener(() => onClick(profile));
            Make.Set(profile, "profileName", Make.Text("Name", button.transform), background, button.GetComponent<Image>(), "plusSign", Make.UI<Image>("Plus", button.transform));
            window.selectables.Add(button);
            window.firstSelected ??= button;
            return profile;
        }

        /// <summary>The confirm window: the message (a term with its parameters), then ConfirmYes and ConfirmNo, or
        /// ConfirmOk for an information.</summary>
        static partial void BuildMainMenuConfirm(ConfirmWindow window)
        {
            TextMeshProUGUI message = Make.Text("Message", window.transform, "");
            GameObject confirm = Make.UI("ConfirmButtons", window.transform), information = Make.UI("InformationButtons", window.transform);
            Make.Set(window, "messageLabel", message.GetComponent<Localize>(), "messageParams", message.gameObject.AddComponent<LocalizationParamsManager>(),
                "confirmButtons", confirm, "informationButtons", information, "btnYes", Make.Button("ConfirmYes", confirm.transform, "GAME_UI/B_YES"),
                "btnNo", Make.Button("ConfirmNo", confirm.transform, "GAME_UI/B_NO"), "btnOk", Make.Button("ConfirmOk", information.transform, "GAME_UI/B_OK"));
        }

        /// <summary>The credits: the text, the studio's web page (WebPage) and Back.</summary>
        static partial void BuildMainMenuCredits(GameObject window)
        {
            MainMenu menu = window.transform.parent.GetComponent<MainMenu>();
            Make.Text("Title", window.transform, "MAIN_MENU_UI/L_CREDITS");
            Make.Text("Text", window.transform, "MAIN_MENU_UI/L_CREDITS_TEXT");
            Make.Button<ButtonNavigation>("WebPage", window.transform, "MAIN_MENU_UI/B_WEB_PAGE", menu.OpenWebPage);
            Make.Button<ButtonNavigation>("Back", window.transform, "MAIN_MENU_UI/B_BACK", menu.OpenMainWindow);
        }

        /// <summary>The exit window: the question (ExitGame, Feedback that asks whether the game is enjoyed, Back); Enjoying
        /// leads to the thanks (Review opens the store page), NotEnjoying to the regret (SendingFeedback opens the
        /// FeedbackText field, whose text SendFeedback hands to the menu's feedback); each page has ExitGame.</summary>
        static partial void BuildMainMenuExit(ExitWindow window)
        {
            MainMenu menu = window.transform.parent.GetComponent<MainMenu>();
            GameObject Page(string name, string term, params (string name, string term, UnityAction onClick)[] buttons)
            {
                GameObject page = Make.Hidden(name, window.transform);
                Make.Text("Text", page.transform, term);
                foreach (var b in buttons)
                    Make.Button<ButtonNavigation>(b.name, page.transform, b.term, b.onClick);
                return page;
            }
            var exit = ("ExitGame", "MAIN_MENU_UI/B_EXIT_GAME", (UnityAction)window.ExitGame);
            window.mainWindow = Page("ExitQuestion", "MAIN_MENU_UI/L_EXIT_WINDOW", exit, ("Feedback", "MAIN_MENU_UI/B_EXIT_FEEDBACK", window.ShowEnjoyingWindow),
                ("Back", "MAIN_MENU_UI/B_BACK", () => window.gameObject.SetActive(false)));
            window.windowEnjoying = Page("ExitEnjoying", "MAIN_MENU_UI/L_EXIT_ENJOYING", ("Enjoying", "GAME_UI/B_YES", window.ShowPositiveFeedbackWindow),
                ("NotEnjoying", "GAME_UI/B_NO", window.ShowNegativeFeedbackWindow));
            window.windowPositiveFeedback = Page("ExitPositive", "MAIN_MENU_UI/L_EXIT_POSITIVE", ("Review", "MAIN_MENU_UI/B_EXIT_REVIEW", menu.AddToWishlist), exit);
            window.windowNegativeFeedback = Page("ExitNegative", "MAIN_MENU_UI/L_EXIT_NEGATIVE", ("SendingFeedback", "MAIN_MENU_UI/B_EXIT_WRITE_FEEDBACK", window.ShowSendingFeedbackWindow), exit);
            window.windowSendingFeedback = Page("ExitSendingFeedback", "MAIN_MENU_UI/L_EXIT_SENDING", exit);
            TMP_InputField text = Make.UI<TMP_InputField>("FeedbackText", window.windowSendingFeedback.transform);
            Make.Button<ButtonNavigation>("SendFeedback", window.windowSendingFeedback.transform, "MAIN_MENU_UI/B_SEND_FEEDBACK", () => menu.SendFeedback(text.text));
        }
    }
}
