// The Workshop scene's core: the starter that begins a new game or restores a loaded one, the player's places, the
// shipping area where contracts' gun cases arrive (CaseShipping), the shipping table with the boxes of bought parts
// and attachments, and the workshop's UI (GameUI); and the PC: its workspace, the browser with its home page, the
// wallet, and the job board that lists the contracts on offer (its other pages and actions: BuildWorkshopPCTabs).
using System;
using System.Collections.Generic;
using EPOOutline;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UserInterface;
using Workspaces;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>Adds the PC's other pages and the job board's filters and actions (home holds the links).</summary>
        static partial void BuildWorkshopPCTabs(Browser browser, Tab home, QuestUI jobs);
        /// <summary>
        /// BuildWorkshopShops and BuildWorkshopAuctions run at the end of BuildWorkshopPC, after
        /// BuildWorkshopPCTabs, and receive the browser and the home page on which to hang their
        /// links.
        /// </summary>
        static partial void BuildWorkshopShops(Browser browser, Tab home);
        static partial void BuildWorkshopAuctions(Browser browser, Tab home);

        static partial void BuildWorkshopCore()
        {
            // The starter's event gets an empty UnityEvent so that listeners can be added to it.
            // Make.Set takes its target first, then pairs of a member's name and that member's
            // value.
            WorkshopStarter starter = Make.Go<WorkshopStarter>("WorkshopStarter");
            starter.InitialStartEvent = new UnityEvent();
            Make.Set(starter, "workshopTeleport", Place("WorkshopEntrance", new Vector3(0f, 1f, 0f)), "carTeleport", Place("ByTheCar", new Vector3(-6f, 1f, 4f)));

            CaseShipping shipping = Make.Go<CaseShipping>("CaseShipping");
            shipping.transform.position = new Vector3(3f, 0.9f, 2f);
            // The slot array comes from CaseShipping itself and is only filled here: one slot per
            // entry, 0.6 apart along x, parented to the shipping area. With the area at (3, 0.9,
            // 2), CaseSlot2 lands at (4.2, 0.9, 2). An empty array gives no slots.
            for (int i = 0; i < shipping.LocatorsForGunCases.Length; i++)
                shipping.LocatorsForGunCases[i] = Place("CaseSlot" + i, shipping.transform.position + new Vector3(0.6f * i, 0f, 0f), shipping.transform);

            // The table is a child of the shipping area. It gets a collider and layer 10, the same
            // layer the PC gets.
            GameObject table = Make.Go("ShippingTable", shipping.transform, typeof(BoxCollider), typeof(ShippingTable));
            table.layer = 10;
            ShippingTable shippingTable = table.GetComponent<ShippingTable>();
            shippingTable.NameKey = shippingTable.workspaceNameLocalizationKey = "Workspace/SHIPPING_TABLE";
            // Place sets a world position after parenting, so this camera stands at (3, 1.6, 1) in
            // the world, not relative to the table.
            shippingTable.mCameraPosRot = Place("ShippingTableView", new Vector3(3f, 1.6f, 1f), table.transform);
            shippingTable.LocatorCase = Place("CaseOnTable", new Vector3(3f, 1f, 2.2f), table.transform);
            shippingTable.boxWithParts = Make.Go<ItemBoxOfParts>("BoxWithParts", table.transform);
            shippingTable.boxWithAttachments = Make.Go<ItemBoxOfAttachments>("BoxWithAttachments", table.transform);
            // Both boxes are treated as plain Components so that one loop can give each its own
            // BoxCollider.
            foreach (Component box in new Component[] { shippingTable.boxWithParts, shippingTable.boxWithAttachments })
                box.gameObject.AddComponent<BoxCollider>();

            // The workshop's UI: its Awake makes Esc open the workshop's menu (with Save). The task list, the navigation
            // bar, the cursor hints, the descriptions and the confirm window are whole; every other window is a bare one
            // that the job showing it completes (Make.Set on GameUI).
            Canvas canvas = Make.Canvas("GameUI", typeof(CanvasGroup), typeof(GameUI));
            Transform ui = canvas.transform;
            GameUI gameUI = canvas.GetComponent<GameUI>();
            // Fills the GameUI's finished parts by member name. This must come before the loop
            // below, which only fills members that are still null.
            Make.Set(gameUI, "visibility", canvas.GetComponent<CanvasGroup>(), "questInstructionsWindow", QuestInstructions(ui),
                "workspaceDescription", Description(ui), "gameNavigation", Navigation(ui), "cursorHintsDisplay", CursorHints(ui),
                "confirmWindow", ConfirmWindow("ConfirmWindow", ui), "savingIndicator", Make.Hidden("SavingIndicator", ui, typeof(SavingIndicator)).GetComponent<SavingIndicator>());
            // Every non-public instance field marked SerializeField that is still null gets a
            // hidden object named after the field. That object carries a CanvasGroup and a
            // component of the field's type, and the component is stored in the field. Public
            // fields and the fields set above are left alone.
            foreach (System.Reflection.FieldInfo f in typeof(GameUI).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
                if (f.IsDefined(typeof(SerializeField), false) && f.GetValue(gameUI) == null)
                    f.SetValue(gameUI, Make.Hidden(f.Name, ui, typeof(CanvasGroup), f.FieldType).GetComponent(f.FieldType));
        }

        /// <summary>
        /// Builds the PC workspace, its browser canvas, the wallet and the job board, then hands
        /// the browser to the hooks that add the other pages.
        /// </summary>
        static partial void BuildWorkshopPC()
        {
            // The PC is a root object with its own collider and the same layer 10 as the shipping
            // table.
            PCTable pc = Make.Go("PC", null, typeof(BoxCollider), typeof(PCTable)).GetComponent<PCTable>();
            pc.transform.position = new Vector3(-2f, 1f, 3f);
            pc.gameObject.layer = 10;
            pc.NameKey = pc.workspaceNameLocalizationKey = "Workspace/PC";
            pc.mCameraPosRot = Place("PCView", new Vector3(-2f, 1.5f, 2.4f), pc.transform);
            pc.workspaceIcon = GameData.BlankSprite;

            // The browser lives on its own canvas. That canvas draws over canvases of lower
            // sorting order and starts inactive.
            Canvas canvas = Make.Canvas("PCScreen", typeof(Browser));
            canvas.sortingOrder = 10;
            canvas.gameObject.SetActive(false);
            // Entering the PC shows the screen and leaving it hides the screen again, so the pages
            // follow the player's presence at the PC.
            pc.PlayerEnteredEvent.AddListener(() => canvas.gameObject.SetActive(true));
            pc.PlayerLeftEvent.AddListener(() => canvas.gameObject.SetActive(false));
            Browser browser = canvas.GetComponent<Browser>();
            browser.PCWorkspace = pc;
            browser.TxtAddress = Make.Text("Address", canvas.transform);
            // The arrows call the browser's own Back and Forward methods; the leave button calls
            // the PC's TryLeave.
            browser.BtBack = Make.Button("BrowserBack", canvas.transform, null, browser.Back);
            browser.BtFwd = Make.Button("BrowserForward", canvas.transform, null, browser.Forward);
            Make.Button("LeavePC", canvas.transform, "GAME_UI/L_LEAVE_TABLE", pc.TryLeave);
            // The shopping list, the budget item picker and the confirm window start hidden.
            // ConfirmWindow adds the message plus the yes/no and OK buttons.
            browser.shoppingList = Make.Hidden("ShoppingList", canvas.transform);
            browser.questbudgetItemsSelection = Make.Hidden("BudgetItems", canvas.transform, typeof(QuestBudgetItemsSelection)).GetComponent<QuestBudgetItemsSelection>();
            browser.confirmWindow = ConfirmWindow("PCConfirmWindow", canvas.transform);

            // The Wallet type is looked up by its full name in the assembly that holds Player,
            // then added as a component.
            Component wallet = Make.UI("Wallet", canvas.transform).AddComponent(typeof(Player).Assembly.GetType("UserInterface.Wallet"));
            TextMeshProUGUI money = Make.Text("Money", wallet.transform);
            GameObject budget = Make.UI("QuestBudget", wallet.transform);
            TextMeshProUGUI budgetText = Make.Text("Budget", budget.transform);
            // The money text sits directly under the wallet, and the budget text sits under its
            // own QuestBudget object. Both containers' transforms are passed as well as the texts.
            Make.Set(wallet, "playerMoneyDisplay", money, "questBudgetDisplay", budgetText, "moneyContainerRect", wallet.transform,
                "budgetContainerRect", budget.transform, "moneyDisplayTransf", money.rectTransform, "questBudget", budget);

            // A null parent tab makes the home page a top-level page. It is registered as the
            // browser's HomeTab.
            Tab home = Tab("Home", canvas.transform, null, "gunsmith.example");
            browser.HomeTab = home;
            Make.Text("Welcome", home.transform, "UI_PC/L_PC_HOME");

            // The job board: a site whose pages list the contracts on offer, the current jobs and the history.
            Tab site = Tab("Jobs", canvas.transform, null, "jobs.example");
            QuestUI jobs = site.gameObject.AddComponent<QuestUI>();
            jobs.mBrowser = browser;
            jobs.servicesTab = site;
            jobs.browseJobs = Tab("AvailableJobs", site.transform, site, "browse");
            jobs.CurrentJobs = Tab("CurrentJobs", site.transform, site, "current");
            jobs.history = Tab("History", site.transform, site, "history");
            jobs.ContentParent = (RectTransform)site.transform;
            // Listings, current jobs and history each get a vertically stacked container under
            // their own subpage. The current and finished lists also get a CanvasGroup for their
            // visibility.
            jobs.QuestListingParent = (RectTransform)Make.UI<VerticalLayoutGroup>("Listings", jobs.browseJobs.transform).transform;
            jobs.noAvailableJobs = Make.Text("NoAvailableJobs", jobs.browseJobs.transform, "UI_PC/L_PC_NO_AVAILABLE_JOBS").gameObject;
            jobs.noJobsFound = Make.Text("NoJobsFound", jobs.browseJobs.transform, "UI_PC/L_PC_NO_JOBS_FOUND").gameObject;
            jobs.currentQuestsParent = (RectTransform)Make.UI<VerticalLayoutGroup>("CurrentList", jobs.CurrentJobs.transform).transform;
            jobs.currentQuestsVisibility = jobs.currentQuestsParent.gameObject.AddComponent<CanvasGroup>();
            jobs.NoCurrentJobs = Make.Text("NoCurrentJobs", jobs.CurrentJobs.transform, "UI_PC/L_PC_NO_CURRENT_JOBS").gameObject;
            jobs.finishedQuestsParent = (RectTransform)Make.UI<VerticalLayoutGroup>("HistoryList", jobs.history.transform).transform;
            jobs.finishedQuestsVisibility = jobs.finishedQuestsParent.gameObject.AddComponent<CanvasGroup>();
            jobs.historyPagging = new List<QuestsHistoryPagging>();
            jobs.skillDescriptionWindow = Make.Hidden("SkillDescription", site.transform, typeof(SkillDescriptionWindow)).GetComponent<SkillDescriptionWindow>();
            // The listing prefab comes from Listing. Its accept button, line, skills container and
            // skill prefab are added afterwards, because these belong to QuestListing alone.
            jobs.QuestListingPrefab = Listing("QuestListing", typeof(QuestListing));
            QuestListing listing = jobs.QuestListingPrefab.GetComponent<QuestListing>();
            listing.BtAccept = Make.Button("Accept", listing.transform, "UI_PC/B_PC_TAKE_JOB");
            listing.LineObj = Make.UI("Line", listing.transform);
            listing.ParentOfSkills = (RectTransform)Make.UI("Skills", listing.transform).transform;
            // One SkillContainer prefab serves both as the listing's skill display and as the
            // board's SkillPrefab.
            listing.skillDisplay = jobs.SkillPrefab = UIPrefab("Skill", typeof(SkillContainer));
            // QuestCurrentUI is looked up by name, like Wallet. Current and finished jobs reuse
            // Listing rows, each with its own kind.
            jobs.DEV_CurrentQuestPlaceholder = Listing("CurrentJob", typeof(Player).Assembly.GetType("UserInterface.QuestCurrentUI"));
            jobs.finishedQuestPrefab = Listing("FinishedJob", typeof(QuestFinishedUI));
            Make.Button("JobsLink", home.transform, "UI_PC/B_PC_JOBS", jobs.OpenAvailableJobs);

            // The hooks run only once the board is complete, since PCTabs receives it. Each hook
            // may add pages and links to the same browser and home page.
            BuildWorkshopPCTabs(browser, home, jobs);
            BuildWorkshopShops(browser, home);
            BuildWorkshopAuctions(browser, home);
        }

        /// <summary>A point of the workshop (a teleport, a slot, a camera's place).</summary>
        private static Transform Place(string name, Vector3 position, Transform parent = null)
        {
            // The object is parented first and then given a world position, so the position passed
            // in is never taken relative to the parent.
            Transform t = Make.Go(name, parent).transform;
            t.position = position;
            return t;
        }

        /// <summary>
        /// A null parentTab makes a top-level page; the address is stored exactly as given.
        /// </summary>
        private static Tab Tab(string name, Transform parent, Tab parentTab, string address)
        {
            Tab tab = Make.UI<Tab>(name, parent);
            tab.Parent = parentTab;
            tab.Address = address;
            return tab;
        }

        /// <summary>A contract's row (a QuestListingDisplay of the given kind) with its texts.</summary>
        private static GameObject Listing(string name, Type kind)
        {
            // Each row is a UI prefab with a background Image and a component of the given kind.
            // That component's texts, image and phase lists are filled by member name, and every
            // row shares the TaskRow prefab for its phases.
            GameObject prefab = UIPrefab(name, typeof(Image), kind);
            Transform content = Make.UI("Content", prefab.transform, typeof(VerticalLayoutGroup)).transform;
            Make.Set(prefab.GetComponent(kind), "gunName", Make.Text("Gun", content), "questTitle", Make.Text("Title", content),
                "questDescription", Make.Text("Description", content), "qurestReward", Make.Text("Reward", content),
                "questClientName", Make.Text("Client", content), "questClientMail", Make.Text("Mail", content),
                "gunImage", Make.UI<Image>("GunImage", content), "listingRect", prefab.transform, "questContent", content,
                "questLayout", content.GetComponent<VerticalLayoutGroup>(), "questRequiredTasksParent", Make.UI("Required", content).transform,
                "questOptionalTasksParent", Make.UI("Optional", content).transform, "btnExpand", Make.Button("Expand", prefab.transform, null),
                "questTaskListingPrefab", TaskRow);
            // A button is made only where the kind declares a field named btn plus the button's
            // name, and GetField with a name alone finds public fields only. For Pause, the field
            // is btnPause and the label key is UI_PC/B_PC_JOB_PAUSE.
            foreach (string button in new[] { "Send", "Pause", "Restore", "Cancel" })
                if (kind.GetField("btn" + button) is System.Reflection.FieldInfo field)
                    field.SetValue(prefab.GetComponent(kind), Make.Button(button, prefab.transform, "UI_PC/B_PC_JOB_" + button.ToUpperInvariant()));
            return prefab;
        }

        private static GameObject taskRow;

        /// <summary>A row of a contract's phases: its name and a check box.</summary>
        private static GameObject TaskRow
        {
            get
            {
                // Unity's conversion of an Object to bool is false when the object is null or
                // destroyed, so the row prefab is built once and built again if it has been
                // destroyed.
                if (taskRow)
                    return taskRow;
                taskRow = UIPrefab("Task", typeof(QuestTaskListing));
                GameObject box = Make.UI("CheckBox", taskRow.transform);
                Make.Set(taskRow.GetComponent<QuestTaskListing>(), "checkboxContainer", box, "taskCheckImage", Make.UI<Image>("Check", box.transform),
                    "taskLabel", Make.Text("Task", taskRow.transform));
                return taskRow;
            }
        }

        /// <summary>A UI prefab: an element under a prefab's root (whose own transform can't be a RectTransform).</summary>
        public static GameObject UIPrefab(string name, params Type[] components) => Make.UI(name, Make.Prefab(name).transform, components);

        /// <summary>A hidden confirm window under the parent, with its message and buttons.</summary>
        public static ConfirmWindow ConfirmWindow(string name, Transform parent) => ConfirmWindow(Make.Hidden(name, parent, typeof(ConfirmWindow)).GetComponent<ConfirmWindow>());

        /// <summary>Gives a confirm window (yes/no, or information only) its message and buttons.</summary>
        public static ConfirmWindow ConfirmWindow(ConfirmWindow window)
        {
            // Yes and No go under the confirm container and OK under the information container, so
            // the window can show either set. The message carries Localize and its parameters
            // manager.
            GameObject confirm = Make.UI("ConfirmButtons", window.transform), info = Make.UI("InformationButtons", window.transform);
            GameObject message = Make.Text("Message", window.transform).gameObject;
            Make.Set(window, "messageLabel", message.AddComponent<Localize>(),
                "messageParams", message.AddComponent<LocalizationParamsManager>(), "confirmButtons", confirm, "informationButtons", info,
                "btnYes", Make.Button("Yes", confirm.transform, "GAME_UI/B_YES"), "btnNo", Make.Button("No", confirm.transform, "GAME_UI/B_NO"),
                "btnOk", Make.Button("Ok", info.transform, "GAME_UI/B_OK"));
            return window;
        }
    }
}
