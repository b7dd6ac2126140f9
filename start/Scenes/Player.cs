// The Player scene, loaded once beside every other scene: the scene switcher, saves, quality settings, the events
// hub, sound, logs, the contracts' PC, the player with its camera, and the menu (the main menu and the in-game
// escape menu). Parts that later jobs add are built by the hooks below, in files of their own.
using System;
using System.Collections.Generic;
using Controllers;
using Loggly;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using UserInterface;
using ShadowData = QualitySettingsManager.PerLevelShadowSettingsData;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>
        /// Hooks only declared here. For any hook that no other part implements, C# removes its
        /// calls, arguments included.
        /// </summary>
        static partial void BuildPlayerContracts(Internetz internetz);
        static partial void BuildPlayerLoadingScreen();
        static partial void BuildPlayerHud();
        static partial void BuildPlayerFeedback(LogOutputHandler logs);
        static partial void BuildPlayerKeys();
        static partial void BuildMainMenuLoadGame(GameObject window);
        static partial void BuildMainMenuProfiles(GameObject window, ProfileSelectCreateWindow selectCreate);
        static partial void BuildMainMenuSettings(GameObject window);
        static partial void BuildMainMenuCredits(GameObject window);
        static partial void BuildMainMenuExit(ExitWindow window);
        static partial void BuildMainMenuConfirm(ConfirmWindow window);
        static partial void BuildPlayerFirstPerson(Player player, Transform pivot, Camera camera);
        static partial void BuildPlayerProgress(Player player);

        private static void BuildPlayer()
        {
            // The log handler comes first because both the scene switcher and BuildPlayerFeedback
            // take it.
            LogOutputHandler logs = Make.Go<LogOutputHandler>("LogOutputHandler");
            Make.Set(Make.Go<PersistingSceneSwitcher>("PersistingSceneSwitcher"), "Logger", logs);
            Make.Go<SaveLoadManager>("SaveLoadManager");
            BuildQualitySettings();
            Make.Go<ManageEvents>("ManageEvents");
            Make.Go<AudioController>("AudioController");
            // The EventSystem lets pointer and navigation input reach the canvases built below.
            Make.Go("EventSystem", null, typeof(EventSystem));
            Make.Go<UIPanelsWithInteractiveElements>("UIPanels");
            BuildPlayerKeys();

            // Internetz gets its prefabs and a single Level asset made at runtime with default
            // values; BuildPlayerContracts then adds to it.
            Internetz internetz = Make.Go<Internetz>("Internetz");
            internetz.QuestPrefab = Make.Prefab("Quest", typeof(Quest));
            internetz.AuctionItemPrefab = Make.Prefab("AuctionItem", typeof(AuctionItem));
            internetz.PlayerLevels.Add(ScriptableObject.CreateInstance<Quests.Level>());
            BuildPlayerContracts(internetz);

            // The rig, the menu, the loading screen, the HUD and the feedback are built in that
            // order.
            BuildPlayerRig();
            BuildMenu();
            BuildPlayerLoadingScreen();
            BuildPlayerHud();
            BuildPlayerFeedback(logs);
        }

        /// <summary>The presets of the six quality levels and, for each shadow quality 0-4, the shadow cascades of every game area.</summary>
        private static void BuildQualitySettings()
        {
            // The project must have at least six quality levels, and Settings.biasValues at least
            // six entries, or the indexing throws.
            QualitySettingsManager quality = Make.Go<QualitySettingsManager>("QualitySettingsManager");
            for (int i = 0; i < 6; i++)
                quality.customQualityPresets.Add(new QualitySettingsManager.CustomQualitySettingsData { presetName = QualitySettings.names[i], masterTextureLimit = Math.Max(0, 3 - i),
                    shadows = i == 0 ? ShadowQuality.Disable : ShadowQuality.All, shadowResolution = (ShadowResolution)Math.Max(0, i - 2), lodBias = Settings.biasValues[i] });
            // Shadow qualities 0 to 4 each get one entry for every ShadowData.Level value. Four
            // cascades are used only at 3 and 4, the cascade splits never change, and the distance
            // 20 × (i + 1) runs 20, 40, 60, 80, 100.
            for (int i = 0; i < 5; i++)
            {
                var shadows = new QualitySettingsManager.CustomShadowSettingsData { shadowQualityName = "Shadows " + i, perLevelShadowSettingsDatas = new List<ShadowData>() };
                foreach (ShadowData.Level level in Enum.GetValues(typeof(ShadowData.Level)))
                    shadows.perLevelShadowSettingsDatas.Add(new ShadowData { level = level, shadowIs4Cascades = i > 2, shadowCacades = new Vector3(0.1f, 0.25f, 0.5f), shadowDistance = 20 * (i + 1) });
                quality.customShadowDetails.Add(shadows);
            }
        }

        /// <summary>The player: a first-person controller with the camera on a pivot and a hand that carries items.</summary>
        private static void BuildPlayerRig()
        {
            // The project must define a layer named "Player" for this object.
            GameObject go = Make.Go("Player", null, typeof(CharacterController), typeof(CtrlFPP), typeof(Player));
            go.layer = LayerMask.NameToLayer("Player");
            Player player = go.GetComponent<Player>();
            // The pivot carries the camera, the carry hand and the face-shield parameter object,
            // so all three move with the view.
            Transform pivot = Make.Go("CamPivot", go.transform).transform;
            Camera camera = Make.Go("Main Camera", pivot, typeof(Camera), typeof(PostProcessLayer)).GetComponent<Camera>();
            // The "MainCamera" tag is what Camera.main looks up.
            camera.tag = "MainCamera";
            player.mCamPivotParent = pivot;
            player.mCarryHand = Make.Go("CarryHand", pivot).transform;
            player.PostProcessingLayer = camera.GetComponent<PostProcessLayer>();
            player.mControllerFPP = go.GetComponent<CtrlFPP>();
            player.EnableDroppingItems = true;
            // Fields without public access go through Make.Set; the player starts with 1500 money.
            Make.Set(player, "mainCamera", camera, "faceShieldAnimParam", Make.Go<Helpers.SetAnimatorParam>("FaceShield", pivot), "initialMoneyAmount", 1500);
            // Empty lists rather than null.
            player.pcNotifications = new List<PcNotificationType>();
            player.letters = new List<PlayerLetter>();
            BuildPlayerFirstPerson(player, pivot, camera);
            BuildPlayerProgress(player);
        }

        /// <summary>The menu's canvas: the main window with its buttons, and the windows that it opens.</summary>
        private static void BuildMenu()
        {
            // The canvas's CanvasGroup is later passed to MainMenu as visibility.
            Canvas canvas = Make.Canvas("Menu", typeof(CanvasGroup), typeof(MainMenu));
            MainMenu menu = canvas.GetComponent<MainMenu>();
            Transform root = canvas.transform;
            GameObject background = Make.UI("Background", root, typeof(Image));
            GameObject main = Make.UI("MainWindow", root, typeof(CanvasGroup), typeof(UIInteractiveEmentsNavigationPanel));
            UIInteractiveEmentsNavigationPanel navigation = main.GetComponent<UIInteractiveEmentsNavigationPanel>();
            Transform buttons = Make.UI("Buttons", main.transform).transform;
            // Each button made here is also added, in creation order, to the main window's
            // navigation list; the buttons made further down are not.
            ButtonNavigation Button(string name, string term, UnityEngine.Events.UnityAction onClick)
            {
                ButtonNavigation button = Make.Button<ButtonNavigation>(name, buttons, term, onClick);
                navigation.selectables.Add(button);
                return button;
            }
            ButtonNavigation btnContinue = Button("Continue", "MAIN_MENU_UI/B_CONTINUE", menu.ContinueGame);
            ButtonNavigation btnNewGame = Button("NewGame", "MAIN_MENU_UI/B_NEW_GAME", menu.NewGame);
            ButtonNavigation btnSaveGame = Button("SaveGame", "MAIN_MENU_UI/B_SAVE_GAME", menu.SaveGame);
            ButtonNavigation btnLoadGame = Button("LoadGame", "MAIN_MENU_UI/B_LOAD_GAME", menu.LoadGame);
            ButtonNavigation btnReturn = Button("ReturnToWorkshop", "MAIN_MENU_UI/B_RETURN_TO_WORKSHOP", menu.ReturnToWorkshop);
            ButtonNavigation btnEndShooting = Button("EndShooting", "MAIN_MENU_UI/B_END_SHOOTING", menu.EndShooting);
            ButtonNavigation btnCancelTutorial = Button("CancelTutorial", "MAIN_MENU_UI/B_CANCEL_TUTORIAL", menu.CancelTutorial);
            ButtonNavigation btnProfiles = Button("Profiles", "MAIN_MENU_UI/B_PROFILES", menu.OpenProfilesWindow);
            // MainMenu gets no field for the Settings button, so no variable holds it.
            Button("Settings", "MAIN_MENU_UI/B_SETTINGS", menu.OpenSettingsWindow);
            ButtonNavigation btnCredits = Button("Credits", "MAIN_MENU_UI/B_CREDITS", menu.OpenCreditsWindow);
            ButtonNavigation btnExit = Button("Exit", "MAIN_MENU_UI/B_EXIT", menu.OpenExitWindow);
            // Continue is selected first when the main window's navigation starts.
            navigation.firstSelected = btnContinue;
            NewsButton btnNews = Make.Button<NewsButton>("News", main.transform, "MAIN_MENU_UI/B_NEWS");
            GameObject news = Make.UI("NewsWindow", main.transform);
            btnNews.newsWindow = news;
            btnNews.notificationIcon = Make.UI("NotificationIcon", btnNews.transform);
            btnNews.btnText = btnNews.GetComponentInChildren<TextMeshProUGUI>();
            btnNews.buttonImage = btnNews.GetComponent<Image>();
            Button wishlistMenu = Make.Button("WishlistMenu", main.transform, "MAIN_MENU_UI/B_WISHLIST", menu.AddToWishlist);
            Button wishlistGame = Make.Button("WishlistGame", main.transform, "MAIN_MENU_UI/B_WISHLIST", menu.AddToWishlist);
            Transform social = Make.UI("Social", main.transform).transform;
            Button btnMail = Make.Button("Mail", social, null, menu.OpenMail);
            Button btnTwitter = Make.Button("Twitter", social, null, menu.OpenTwitter);
            Make.Button("Instagram", social, null, menu.OpenInstagram);
            Make.Button("Facebook", social, null, menu.OpenFacebook);
            Make.Button("Discord", social, null, menu.OpenDiscord);
            // The DEV_SetProgression type is found by its full name in the assembly of Player, not
            // referenced directly.
            GameObject devProgress = Make.UI("DevSetProgress", main.transform, typeof(TMP_InputField), typeof(Player).Assembly.GetType("Helpers.DEV_SetProgression"));
            Make.UI("Version", main.transform, typeof(VersionText));
            GameObject feedback = Make.Hidden("PlaytestFeedback", main.transform);
            GameObject questionnaire = Make.Hidden("PlaytestQuestionnaire", main.transform);

            // The windows start hidden on the canvas root. The hooks at the end fill them after
            // MainMenu holds its references.
            GameObject loadGame = Make.Hidden("LoadGameWindow", root);
            GameObject profiles = Make.Hidden("ProfilesWindow", root);
            GameObject settings = Make.Hidden("SettingsWindow", root);
            GameObject credits = Make.Hidden("CreditsWindow", root);
            ExitWindow exit = Make.Hidden("ExitWindow", root, typeof(ExitWindow)).GetComponent<ExitWindow>();
            ProfileSelectCreateWindow selectCreate = Make.Hidden("ProfileSelectCreateWindow", root, typeof(ProfileSelectCreateWindow)).GetComponent<ProfileSelectCreateWindow>();
            ConfirmWindow confirm = Make.Hidden("ConfirmWindow", root, typeof(ConfirmWindow)).GetComponent<ConfirmWindow>();
            GameObject prologueFinished = Make.Hidden("PrologueFinishedWindow", root);
            Make.Text("PrologueFinishedText", prologueFinished.transform, "MAIN_MENU_UI/L_PROLOGUE_FINISHED");
            Make.Button("PrologueToMenu", prologueFinished.transform, "MAIN_MENU_UI/B_PROLOGUE_TO_MENU", menu.OpenExitWindowAfterPrologueMM);
            Make.Button("PrologueToDesktop", prologueFinished.transform, "MAIN_MENU_UI/B_PROLOGUE_TO_DESKTOP", menu.OpenExitWindowAfterPrologueDesktop);

            // Most buttons go in as their GameObjects, while btnExit, btnMail, btnTwitter and the
            // wishlist buttons go in as the components themselves.
            Make.Set(menu, "background", background, "mainWindow", main, "loadGameWindow", loadGame, "profilesWindow", profiles,
                "settingsWindow", settings, "creditsWindow", credits, "exitWindow", exit, "selectCreateProfileWindow", selectCreate,
                "confirmWindow", confirm, "btnContinue", btnContinue.gameObject, "btnNewGame", btnNewGame.gameObject,
                "btnLoadGame", btnLoadGame.gameObject, "btnSaveGame", btnSaveGame.gameObject, "btnCancelTutorial", btnCancelTutorial.gameObject,
                "btnEndShooting", btnEndShooting.gameObject, "btnReturnToWorkshop", btnReturn.gameObject, "btnCredits", btnCredits.gameObject,
                "btnProfiles", btnProfiles.gameObject, "btnNews", btnNews.gameObject, "newsWindow", news, "playtestFeedback", feedback,
                "playtestQuestionnaire", questionnaire, "btnExit", btnExit, "btnMail", btnMail, "btnTwitter", btnTwitter,
                "btnWishlistMenu", wishlistMenu, "btnWishlistGame", wishlistGame, "menuNavigationPanel", navigation,
                "visibility", canvas.GetComponent<CanvasGroup>(), "mainMenuVisibility", main.GetComponent<CanvasGroup>(),
                "devSetProgress", devProgress, "prologueFinishedWindow", prologueFinished);

            // Each hook gets the window it builds into; the profiles hook also gets the
            // select-and-create window.
            BuildMainMenuLoadGame(loadGame);
            BuildMainMenuProfiles(profiles, selectCreate);
            BuildMainMenuSettings(settings);
            BuildMainMenuCredits(credits);
            BuildMainMenuExit(exit);
            BuildMainMenuConfirm(confirm);
        }
    }
}
