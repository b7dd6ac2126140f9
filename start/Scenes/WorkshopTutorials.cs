// The Workshop scene's tutorials and help: the prologue's first-quest tutorial (FirstQuestTut with its prompts) that a
// ready game starts on the path its progression level picks (the tour of the workshop (SetOfTutorials, a TutInteractive
// over each place to see) and then the first contract, taken on the PC's tutorial page; the second contract; or the
// range preparation), the prompt that leads to the cleaning table (FirstQuestCleaning); the UI tutorial of the assembly
// table in the workshop UI's tutorial window (shown once per player), its page in the table's help; and the workshop's
// help pages (the scene's default HelpSet: a text page, the assembly tutorial's page and a video page whose clip is a
// blank one under its path).
using System.Collections.Generic;
using EPOOutline;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UserInterface;
using Workspaces;

namespace Start
{
    public static partial class Scenes
    {
        private const string WorkshopHelpVideo = "Help/Videos/Workshop";

        static partial void BuildWorkshopTutorials()
        {
            GameData.BuildTutorials();
            GameUI gameUI = Object.FindObjectOfType<GameUI>();
            PCTable pc = Object.FindObjectOfType<PCTable>(true);
            AssemblyTable assembly = Object.FindObjectOfType<AssemblyTable>(true);
            Cleaning cleaning = Object.FindObjectOfType<Cleaning>(true);

            // The tour: a place to click over each workspace, hidden until the tour starts.
            SetOfTutorials tour = Make.Go<SetOfTutorials>("WorkshopTour");
            tour.LocalizationKeyTask = "Tutorials/TOUR_TASK";
            tour.LocalizationKeyDescription = "Tutorials/TOUR_TASK_DESC";
            foreach (Workspace w in new Workspace[] { pc, assembly, cleaning, Object.FindObjectOfType<PaintingTable>(true) })
            {
                // A box around the workspace's own, clicked first.
                Bounds box = w.GetComponent<Collider>().bounds;
                GameObject area = Thing("Tour" + w.name, tour.transform, box.center, 11, box.size * 1.1f, typeof(TutInteractive));
                TutInteractive place = area.GetComponent<TutInteractive>();
                place.mWorkspace = w;
                place.NameKey = w.NameKey;
                place.OnClickEvent.AddListener(() => ManageEvents.ShowTableDescription.Invoke(w));
                Make.Set(place, "icon", GameData.BlankSprite, "goalSpritePosition", area.transform);
                tour.TutorialAreas.Add(place);
                area.SetActive(false);
            }

            GameObject cleaningPrompt = Thing("FirstCleaning", cleaning.transform, cleaning.transform.position, 11, Vector3.one * 0.3f, typeof(FirstQuestCleaning));
            FirstQuestCleaning firstCleaning = cleaningPrompt.GetComponent<FirstQuestCleaning>();
            firstCleaning.mOutline = cleaningPrompt.GetComponent<Outlinable>();
            Make.Set(firstCleaning, "icon", GameData.BlankSprite);
            cleaningPrompt.SetActive(false);

            FirstQuestTut tut = Make.Go("FirstQuestTutorial", null, typeof(FirstQuestPrompts), typeof(FirstQuestTut)).GetComponent<FirstQuestTut>();
            tut.PCWorkspace = pc;
            tut.ToBeDirtyPart = GameData.TutorialDirtyPart;
            tut.ToBeBrokenPart = GameData.TutorialBrokenPart;
            tut.FQCleaning = firstCleaning;
            tut.WorkshopTour = tour;
            tut.mOilRag = Object.FindObjectOfType<CyriLin.OilRag>(true);
            // The tutorial puts its cleaning rag (a CyriLin tool, put down only when in hand) down after the cleaning: a
            // rag beside the cleaning table, left of the table's own (a blend tool), with the table's help.
            GameObject rag = Thing("TutorialCleaningRag", cleaning.transform.parent, Along(cleaning.transform.position, 0.75f, -0.3f, -0.05f), ItemLayer,
                Vector3.one * 0.06f, typeof(MeshRenderer), GameType("CyriLin.CleaningRag"));
            tut.mCleaningRag = Visible(rag, "Rag").GetComponent<CyriLin.Tool>();
            tut.mCleaningRag.mHelpSet = cleaning.mHelpSet;
            tut.QuestPrefab = GameData.TutorialContract;
            tut.QuestPrefab2 = GameData.SecondTutorialContract;
            tut.QuestOwnGunPrefab = GameData.OwnGun;
            tut.EnableDetailedTutorial = true;

            // The PC in the tutorial: the home page gives way to the tutorial's page, whose button takes the first contract
            // and brings the home page back; later the tutorial opens its buy page.
            Browser browser = Object.FindObjectOfType<Browser>(true);
            tut.NormalPCUI = browser.HomeTab.gameObject;
            tut.TutorialPCUI = Make.Hidden("TutorialPC", browser.transform);
            Make.Text("Text", tut.TutorialPCUI.transform, "Tutorials/PC_FIRST_JOB");
            Make.Button("TakeTutorialJob", tut.TutorialPCUI.transform, "UI_PC/B_PC_TAKE_JOB", () =>
            {
                tut.TutorialPCUI.SetActive(false);
                tut.NormalPCUI.SetActive(true);
                tut.UserTakesFirstQuest();
            });
            // The tutorial's buy page: its Buy hands the gun's broken or removed parts over new, straight into the parts
            // (the tutorial then locks all but the assembly table, so a box on the shipping table could not be unpacked), and
            // calls the tutorial's BuyTutPart, which shows them as new parts and leaves the PC.
            tut.TutBuyPCUI = Make.Hidden("TutorialShop", browser.transform);
            Make.Text("Text", tut.TutBuyPCUI.transform, "Tutorials/PC_BUY_PART");
            Make.Button("BuyTutorialPart", tut.TutBuyPCUI.transform, "Tutorials/B_BUY_PART", () =>
            {
                foreach (Part p in Quest.CURRENT_GUN.Configuration)
                    if (p.IsBroken || p.mStatus == StatusOfPart.Removed)
                        Inventory.STORE(new InfoOnPart(p.mTemplate, p.mTemplate.Price));
                tut.TutBuyPCUI.SetActive(false);
                tut.NormalPCUI.SetActive(true);
                tut.BuyTutPart();
            });

            TutorialWindowParts(Make.Get<UserInterface.TutorialWindow>(gameUI, "tutorialWindow"));
            Component assemblyTutorial = Make.Go("AssemblyTutorial", null, GameType("UserInterface.AssemblyTutorial")).GetComponent(GameType("UserInterface.AssemblyTutorial"));
            Make.Set(assemblyTutorial, "goalsWindow", Make.Get<Component>(gameUI, "questInstructionsWindow").transform,
                "partWindow", Make.Get<Component>(gameUI, "partDetailsStateWindow").transform, "optionsArea", Make.Get<Component>(gameUI, "workspaceSettings").transform,
                "navigationArea", Make.Get<Component>(gameUI, "gameNavigation").transform, "leaveArea", Make.Get<Component>(gameUI, "workspaceButtons").transform);
            // At the assembly table its help (the Help key there) has the tutorial's page after its own.
            assembly.mHelpSet.mContents.Add(new HelpSet.HelpPage { mSprite = GameData.BlankSprite, LocKeyText = "Help/WORKSHOP_ASSEMBLY_TUTORIAL", linkedTutorial = (UITutorial)assemblyTutorial });

            HelpSet help = Make.Go<HelpSet>("WorkshopHelp");
            Make.Set(help, "SetAsSceneDefault", true);
            help.mContents.Add(new HelpSet.HelpPage { mSprite = GameData.BlankSprite, LocKeyText = "Help/WORKSHOP" });
            help.mContents.Add(new HelpSet.HelpPage { mSprite = GameData.BlankSprite, LocKeyText = "Help/WORKSHOP_ASSEMBLY_TUTORIAL", linkedTutorial = (UITutorial)assemblyTutorial });
            help.mContents.Add(new HelpSet.HelpPage { LocKeyText = "Help/WORKSHOP_VIDEO", VideoPath = WorkshopHelpVideo });
            Make.Resource(WorkshopHelpVideo, new VideoClip { name = "Workshop", length = 5.0 });
        }

        /// <summary>Gives a UI's tutorial window its parts: the highlight over the pointed rect, the message beside it with
        /// its four arrows, and the Next (Finish on the last step) and Close buttons.</summary>
        public static UserInterface.TutorialWindow TutorialWindowParts(UserInterface.TutorialWindow window)
        {
            RectTransform preview = (RectTransform)Make.UI("Highlight", window.transform, typeof(Image)).transform;
            RectTransform positioner = (RectTransform)Make.UI("MessagePlace", preview).transform;
            TutorialMessageWindow message = Make.UI<TutorialMessageWindow>("TutorialMessage", positioner);
            message.messageTest = LocalizedText("Message", message.transform);
            message.messageLabel = message.messageTest.GetComponent<I2.Loc.Localize>();
            message.messageParams = message.messageTest.GetComponent<I2.Loc.LocalizationParamsManager>();
            List<GameObject> arrows = new List<GameObject>();
            for (int i = 0; i < 4; i++)
                arrows.Add(Make.UI("Arrow" + i, message.transform, typeof(Image)));
            Make.Set(message, "messageRect", message.transform, "arrows", arrows.ToArray());
            Button next = Make.Button("NextStep", message.transform, null, window.NextTutorial);
            Make.Button("CloseTutorial", message.transform, "GAME_UI/B_CLOSE", window.CloseTutorial);
            return Make.Set(window, "previewRect", preview, "messagePositioner", positioner, "messageWindow", message, "messageRect", message.transform,
                "arrowObj", arrows[0], "nextStepBtnText", Make.Text("Label", next.transform));
        }
    }
}
