// The PC's shops: the parts shop (ShopForBasicParts: filters by part group, gun type and gun name, the search, the
// pages, the basket, a part's page and the order's confirmation) and the attachment shop (ShopForAttachments: a button
// per gun and per group, the search, an attachment's page with its buy popup); the current job's budget choice
// (QuestBudgetItemsSelection) and shopping list (Wishlist). Orders arrive as boxes on the shipping table; unpacking
// one shows the new items (the workshop UI's NewItemNotificationWindow). The selling counter (SellParts) opens the
// workshop UI's PartsSummaryWindow in sell mode.
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UserInterface;
using Workspaces;
using Object = UnityEngine.Object;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>
        /// The parts shop is built before BudgetSelection because the budget window's OK button
        /// refreshes that shop's basket.
        /// </summary>
        static partial void BuildWorkshopShops(Browser browser, Tab home)
        {
            ShopForBasicParts parts = PartsShop(browser);
            // The lambda reads parts.ShopTab when clicked, so it goes to the tab that PartsShop
            // assigned.
            Make.Button("PartsShopLink", home.transform, "UI_PC/B_PC_PARTS_SHOP", () => browser.GoTo(parts.ShopTab));
            ShopForAttachments attachments = AttachmentShop(browser);
            Make.Button("AttachmentShopLink", home.transform, "UI_PC/B_PC_ATTACHMENT_SHOP", () => browser.GoTo(attachments.SelectionTab));
            BudgetSelection(browser.questbudgetItemsSelection, parts);
            ShoppingList(browser.shoppingList);

            // The boxes of bought goods: items (clicked before the table under them), side by side on the table.
            ShippingTable table = Object.FindObjectOfType<ShippingTable>();
            foreach (Component box in new Component[] { table.boxWithParts, table.boxWithAttachments })
            {
                box.gameObject.layer = 9;
                Make.Set(box, "itemIcon", GameData.BlankSprite);
                // Positions are local to each box's parent: the parts box goes to x = -0.3 and the
                // attachments box to x = 0.3, both 0.6 up.
                box.transform.localPosition = new Vector3(box == table.boxWithParts ? -0.3f : 0.3f, 0.6f, 0f);
                // Each collider is 0.3 wide, so with centres 0.6 apart the boxes span -0.45 to
                // -0.15 and 0.15 to 0.45. That leaves a 0.3 gap between them.
                box.GetComponent<BoxCollider>().size = new Vector3(0.3f, 0.2f, 0.3f);
            }
            // SellCounter also fills GameUI's summary and notification windows, which the boxes
            // use too.
            SellCounter();
        }

        /// <summary>
        /// The site tab carries the shop component. The stock, part and confirmation tabs are
        /// children with the site as their parent tab, and the shop keeps each of them.
        /// </summary>
        private static ShopForBasicParts PartsShop(Browser browser)
        {
            Tab site = Tab("PartsShop", browser.transform, null, "parts.example");
            ShopForBasicParts shop = site.gameObject.AddComponent<ShopForBasicParts>();
            shop.mBrowser = browser;
            // The assignment stores the stock tab in ShopTab and yields it in one step, so its
            // transform can be taken from the result.
            Transform stock = (shop.ShopTab = Tab("Stock", site.transform, site, "")).transform;
            Transform filters = Make.UI("Filters", stock, typeof(HorizontalLayoutGroup)).transform;
            Make.Button("AllGroups", filters, "UI_PC/B_PC_ALL", shop.UserClearFilterByGroup);
            // One filter per group used by any template: Distinct drops repeats, and OrderBy sorts
            // by the enum's value, not by its name.
            foreach (PtGroup group in Template.ALL_TEMPLATES.Select(t => t.mGroup).Distinct().OrderBy(g => g))
                Filter("Group" + group, group.ToString(), filters, "UserInterface.PTGroupMB", shop, "Display", "mGroup", group);
            // A null label makes Filter use the "All" key. IsClearTag true marks the button that
            // clears the gun filter.
            Filter("AllGuns", null, filters, "UserInterface.GunGroupMB", shop, "SetFilter", "IsClearTag", true);
            // The tag filters come from the tags of every gun, merged without repeats and sorted
            // by the enum's value.
            foreach (TagOfGun tag in TemplGun.ALL_GUNS.SelectMany(g => g.Tags).Distinct().OrderBy(t => t))
                Filter("Guns" + tag, tag.ToString(), filters, "UserInterface.GunGroupMB", shop, "SetFilter", "Tag", tag);
            GunNameFilter byName = Make.UI<GunNameFilter>("GunNameFilter", stock);
            GameObject selectors = Make.UI("GunSelectors", byName.transform);
            List<GunFilterSelector> guns = new List<GunFilterSelector>();
            // Exactly three gun selectors are built; the name filter receives this fixed list.
            for (int i = 0; i < 3; i++)
            {
                GunFilterSelector gun = Make.UI<GunFilterSelector>("GunSelector", selectors.transform);
                guns.Add(Make.Set(gun, "gunName", Make.Text("Name", gun.transform), "selectorBtn", Make.Button("SelectGun", gun.transform, null)));
            }
            Make.Set(byName, "shop", shop, "nameInput", Make.UI<TMP_InputField>("GunName", byName.transform), "gunSelectorsContainer", selectors, "gunSelectors", guns);
            shop.SearchIF = Make.UI<TMP_InputField>("PartsSearch", stock);
            shop.ListingsParent = Make.UI("Listings", stock, typeof(VerticalLayoutGroup)).transform;
            shop.NothingFound = Make.Text("NothingFound", stock, "UI_PC/L_PC_STOCK_NOTHING_FOUND").gameObject;
            shop.PagingParent = Make.UI("Pages", stock, typeof(HorizontalLayoutGroup)).transform;

            GameObject listing = UIPrefab("PartListing", typeof(Image), typeof(PartListing));
            PartListing row = listing.GetComponent<PartListing>();
            // The name goes through Message, so the row's LocalizedMessage fills it with its term
            // and parameters.
            row.TxtName = Message(row, "Name", listing.transform);
            row.TxtPrice = Make.Text("Price", listing.transform);
            row.TxtAvailable = Make.Text("Available", listing.transform);
            row.mImage = listing.GetComponent<Image>();
            row.Shop = shop;
            // Call adds two PersistentCalls to one button: one for this row copy's AddToCart, one
            // for the scene shop's RefreshBasket.
            Call(Make.Button("AddToCart", listing.transform, "UI_PC/B_PC_ADD_TO_CART"), row, nameof(PartListing.AddToCart), shop, nameof(shop.RefreshBasket));
            Call(Make.Button("ViewPart", listing.transform, "UI_PC/B_PC_VIEW_PART"), row, nameof(PartListing.View));
            shop.ListingPrefab = listing;

            GameObject page = UIPrefab("Page", typeof(Image), typeof(Button), typeof(ActionOnPointerHover), typeof(PagingButton));
            PagingButton paging = page.GetComponent<PagingButton>();
            paging.mText = Make.Text("Number", page.transform);
            paging.mHover = page.GetComponent<ActionOnPointerHover>();
            paging.Shop = shop;
            // "UserClick" is given as a string, so it must match PagingButton's method name.
            Call(page.GetComponent<Button>(), paging, "UserClick");
            shop.PagingBtnPrefab = page;

            // The basket: its rows, then the total and the buy button (kept last).
            Button basketButton = Make.Button("Basket", stock, "UI_PC/B_PC_BASKET", shop.PruneZeroes);
            basketButton.onClick.AddListener(shop.RefreshBasket);
            // The list holds a single count text, which starts at "0".
            shop.BasketItemsCountTxts = new List<TextMeshProUGUI> { Make.Text("Count", basketButton.transform, null, "0") };
            // The cast requires Make.UI to give a RectTransform; any other Transform throws here.
            shop.BasketContainer = (RectTransform)Make.UI("BasketWindow", stock).transform;
            shop.BasketLParent = Make.UI("BasketItems", shop.BasketContainer, typeof(VerticalLayoutGroup)).transform;
            shop.TotalPriceTxt = Make.Text("Total", shop.BasketLParent, null, "0");
            Button order = Make.Button("Order", shop.BasketLParent, "UI_PC/B_PC_ORDER", shop.ConfirmOrder);
            order.onClick.AddListener(shop.RefreshBasket);
            shop.basketBuyButton = order.gameObject;
            // The buy button starts hidden, so an empty basket offers no order.
            shop.basketBuyButton.SetActive(false);
            // These two are children of BasketLParent, the same parent as the rows.
            shop.BasketReparentLast = new List<Transform> { shop.TotalPriceTxt.transform, shop.basketBuyButton.transform };
            GameObject basketRow = UIPrefab("BasketListing", typeof(BasketListing));
            BasketListing item = basketRow.GetComponent<BasketListing>();
            item.mImage = Make.UI<Image>("Image", basketRow.transform);
            item.mText = Make.Text("Part", basketRow.transform);
            // The amount field's end of edit reaches the row through PersistentEndEdit below, not
            // through a listener added here.
            item.IFAmt = Make.UI<TMP_InputField>("Amount", basketRow.transform);
            item.PriceText = Make.Text("Price", basketRow.transform);
            item.Shop = shop;
            Call(Make.Button("More", basketRow.transform, null), item, nameof(item.UserIncreaseAmt));
            Call(Make.Button("Less", basketRow.transform, null), item, nameof(item.UserDecreaseAmt));
            // Inside the prefab, field and target point at this row's own components. Each copy's
            // PersistentEndEdit therefore refers to that copy's field and listing.
            Make.Set(basketRow.AddComponent<PersistentEndEdit>(), "field", item.IFAmt, "target", item);
            shop.BasketLPrefab = basketRow;

            Transform view = (shop.ViewTab = Tab("PartPage", site.transform, site, "/part")).transform;
            shop.ViewImg = Make.UI<Image>("Image", view);
            shop.ViewPartName = Make.Text("PartName", view);
            // partInfo and priceInfo are LocalizedMessages. Their Text children, made by Message,
            // become ViewFullInfo and ViewPrice.
            shop.partInfo = Make.UI<LocalizedMessage>("Info", view);
            shop.ViewFullInfo = Message(shop.partInfo, "Text", shop.partInfo.transform);
            shop.priceInfo = Make.UI<LocalizedMessage>("Price", view);
            shop.ViewPrice = Message(shop.priceInfo, "Text", shop.priceInfo.transform);
            // As with the listings and the basket, adding the viewed part to the cart is followed
            // by RefreshBasket.
            Make.Button("AddViewedToCart", view, "UI_PC/B_PC_ADD_TO_CART", shop.UserAddViewingToBasket).onClick.AddListener(shop.RefreshBasket);

            Transform done = (shop.ConfirmationTab = Tab("OrderConfirmed", site.transform, site, "/order")).transform;
            shop.ConfirmationTxt = Make.Text("Confirmation", done);
            // The lambda captures shop, so the back button returns to its stock tab.
            Make.Button("BackToStock", done, "UI_PC/B_PC_BACK_TO_SHOP", () => browser.GoTo(shop.ShopTab));
            return shop;
        }

        private static ShopForAttachments AttachmentShop(Browser browser)
        {
            Tab site = Tab("AttachmentShop", browser.transform, null, "attachments.example");
            ShopForAttachments shop = site.gameObject.AddComponent<ShopForAttachments>();
            shop.mBrowser = browser;
            // SelectionTab is set and its transform taken in one step, as with the parts shop's
            // tabs.
            Transform catalog = (shop.SelectionTab = Tab("Catalog", site.transform, site, "/catalog")).transform;
            shop.GunGroupsParent = Make.UI("Guns", catalog, typeof(HorizontalLayoutGroup)).transform;
            // GunGroupOriginal is a button with a Gun text but no listener; it is kept only as the
            // shop's template.
            shop.GunGroupOriginal = Make.Button("GunGroup", shop.GunGroupsParent, null).gameObject;
            Make.Text("Gun", shop.GunGroupOriginal.transform);
            Transform groups = Make.UI("AttGroups", catalog, typeof(HorizontalLayoutGroup)).transform;
            // One AttGroupMB per attachment group in use, with repeats dropped and sorted by the
            // enum's value. Each one knows the shop and its group and calls Display on click.
            foreach (AttGroup group in Attachment.ALL_ATTACHMENTS.Values.Select(a => a.mGroup).Distinct().OrderBy(g => g))
            {
                AttGroupMB filter = Make.Button("AttGroup" + group, groups, null).gameObject.AddComponent<AttGroupMB>();
                Make.Text("Label", filter.transform, null, group.ToString());
                filter.Shop = shop;
                filter.mGroup = group;
                filter.GetComponent<Button>().onClick.AddListener(filter.Display);
            }
            shop.IFSearch = Make.UI<TMP_InputField>("AttachmentSearch", catalog);
            shop.ListingsParent = Make.UI("AttListings", catalog, typeof(VerticalLayoutGroup)).transform;
            // The listing's Button is handed to the row as b. No click is added here.
            GameObject listing = UIPrefab("AttListing", typeof(Image), typeof(Button), typeof(AttListing));
            AttListing row = listing.GetComponent<AttListing>();
            row.mImage = listing.GetComponent<Image>();
            row.mText = Make.Text("Name", listing.transform);
            row.b = listing.GetComponent<Button>();
            row.Shop = shop;
            shop.ListingPrefab = listing;

            // The product page is not built through Tab: its parent tab, its address and its shop
            // are set directly on the component.
            AttProductTab product = shop.ProductTab = Make.UI<AttProductTab>("AttachmentPage", site.transform);
            product.Parent = site;
            product.Address = "/item";
            product.Shop = shop;
            product.ImgAttachment = Make.UI<Image>("Image", product.transform);
            product.TxtAttName = Make.Text("Name", product.transform);
            product.TxtDescr = Make.Text("Description", product.transform);
            product.TxtPrice = Make.Text("Price", product.transform);
            // Buy only opens the popup; buying happens on Yes through UserTryBuy, and No hides the
            // popup again.
            product.BtBuy = Make.Button("BuyAttachment", product.transform, "UI_PC/B_PC_BUY", product.DisplayPopup).gameObject;
            product.BtNotAvailable = Make.Text("NotAvailable", product.transform, "UI_PC/L_PC_NOT_IN_SHOP").gameObject;
            product.ConfirmPopup = Make.Hidden("BuyPopup", product.transform);
            Make.Text("Question", product.ConfirmPopup.transform, "UI_PC/L_PC_CONFIRM_BUY");
            Make.Button("ConfirmBuy", product.ConfirmPopup.transform, "GAME_UI/B_YES", product.UserTryBuy);
            Make.Button("CancelBuy", product.ConfirmPopup.transform, "GAME_UI/B_NO", () => product.ConfirmPopup.SetActive(false));
            return shop;
        }

        /// <summary>The window where the parts (or the attachment) bought for the current job are put on its budget.</summary>
        private static void BudgetSelection(QuestBudgetItemsSelection window, ShopForBasicParts shop)
        {
            // Each budget row is a prefab with a background, an image, a name and a toggle for
            // putting the item on the budget.
            GameObject row = UIPrefab("BudgetItem", typeof(Image), typeof(QuestItemForBudgetDisplay));
            Make.Set(row.GetComponent<QuestItemForBudgetDisplay>(), "displayBG", row.GetComponent<Image>(), "partImage", Make.UI<Image>("Image", row.transform),
                "partName", Make.Text("Name", row.transform), "partToggle", Make.UI<Toggle>("OnBudget", row.transform));
            Make.Text("Title", window.transform, "UI_PC/L_PC_BUDGET_ITEMS");
            // budgetOK is green and budgetWarning red.
            Make.Set(window, "partDisplayPrefab", row, "partDisplaysContainer", Make.UI("Items", window.transform, typeof(VerticalLayoutGroup)).transform,
                "budgetValue", Make.Text("BudgetValue", window.transform), "budgetIcon", Make.UI<Image>("BudgetIcon", window.transform),
                "budgetOK", Color.green, "budgetWarning", Color.red);
            // An order of parts on the budget is bought here: the parts shop's basket is refreshed, as its Order does.
            Make.Button("ConfirmBudget", window.transform, "GAME_UI/B_OK", window.ConfirmParts).onClick.AddListener(shop.RefreshBasket);
        }

        /// <summary>The current job's list of parts and attachments to buy, shown over the PC's pages.</summary>
        private static void ShoppingList(GameObject list)
        {
            // Wishlist is found by its full name in Player's assembly, so all of its fields below
            // are set by name.
            Component wishlist = list.AddComponent(typeof(Player).Assembly.GetType("UserInterface.Wishlist"));
            Button expand = Make.Button("ExpandWishlist", list.transform, "UI_PC/L_PC_SHOPPING_LIST");
            // Action builds the delegate from the method's name. ExpandList must be a
            // parameterless void instance method, or CreateDelegate throws.
            expand.onClick.AddListener(Action(wishlist, "ExpandList"));
            TextMeshProUGUI project = Make.Text("CurrentProject", list.transform);
            // The nesting is window, then scroll, then items. The rows go under items, and the
            // wishlist gets each level's transform or layout.
            GameObject window = Make.UI("WishlistWindow", list.transform, typeof(ContentSizeFitter), typeof(VerticalLayoutGroup));
            GameObject scroll = Make.UI("WishlistScroll", window.transform, typeof(VerticalLayoutGroup));
            GameObject items = Make.UI("WishlistItems", scroll.transform, typeof(VerticalLayoutGroup));
            GameObject row = UIPrefab("WishlistItem", typeof(WishlistListing));
            WishlistListing listing = row.GetComponent<WishlistListing>();
            listing.mToggle = Make.UI<Toggle>("Bought", row.transform);
            listing.mImage = Make.UI<Image>("Shop", row.transform);
            listing.mText = Make.Text("Name", row.transform);
            // The part shop and the attachment shop use the same blank sprite, so rows look alike
            // whichever shop they name.
            listing.PartShopSprite = listing.AtShopSprite = GameData.BlankSprite;
            // The wishlist receives the window's ContentSizeFitter and the layout groups of the
            // items and the scroll, read from the objects made above.
            Make.Set(wishlist, "ListingPrefab", row, "ListingsParent", items.transform, "WindowWithWishlist", window, "CurrentProjectText", project,
                "maxWindowHeight", 600, "windowRect", window.transform, "scrollRect", scroll.transform, "btnTriangle", expand.transform,
                "windowSizeFitter", window.GetComponent<ContentSizeFitter>(), "listLayout", items.GetComponent<VerticalLayoutGroup>(),
                "scrollLayout", scroll.GetComponent<VerticalLayoutGroup>());
        }

        /// <summary>The counter where stored parts and attachments are sold, and the windows it and the boxes show.</summary>
        private static void SellCounter()
        {
            // SellParts is found by its name. The counter has no parent, so its position is in
            // world space.
            GameObject counter = Make.Go("SellParts", null, typeof(BoxCollider), typeof(Player).Assembly.GetType("Workspaces.SellParts"));
            counter.transform.position = new Vector3(4.4f, 1f, 2.2f);
            counter.GetComponent<BoxCollider>().size = new Vector3(0.8f, 0.3f, 0.5f);
            counter.layer = 10;
            // The SellParts component is read as a Workspace to set its names, its camera point
            // and its icon.
            Workspace sell = counter.GetComponent<Workspace>();
            // Both name fields get the same localisation key.
            sell.NameKey = sell.workspaceNameLocalizationKey = "Workspace/L_WORKSPACE_NAME_SELL_PARTS";
            sell.mCameraPosRot = Place("SellPartsView", new Vector3(4.4f, 1.6f, 1.5f), counter.transform);
            sell.workspaceIcon = GameData.BlankSprite;

            GameUI gameUI = Object.FindObjectOfType<GameUI>();
            // The sell mode of the parts summary window (its other mode lists a gun's parts after stripping): the parts and
            // attachments stored, by state; a click picks one, the button sells the picked ones or leaves.
            PartsSummaryWindow summary = Make.Get<PartsSummaryWindow>(gameUI, "partsSummaryWindow");
            // The window is built only while it has no children, so its contents are never made
            // twice.
            if (summary.transform.childCount == 0)
            {
                Transform content = Make.UI("Content", summary.transform).transform;
                GameObject part = UIPrefab("SummaryPart", typeof(Image), typeof(SummaryWindowPartDisplay));
                Make.Set(part.GetComponent<SummaryWindowPartDisplay>(), "gunName", Make.Text("Gun", part.transform), "partName", Make.Text("Part", part.transform),
                    "partBg", part.GetComponent<Image>(), "partImageOutline", Make.UI<Image>("Outline", part.transform), "partImage", Make.UI<Image>("Image", part.transform),
                    "colorNotSelected", Color.gray);
                GameObject section = UIPrefab("SummarySection", typeof(PartsSummarySectionDisplay));
                Make.Set(section.GetComponent<PartsSummarySectionDisplay>(), "sectionName", Make.Text("Name", section.transform),
                    "sectionDescription", Make.Text("Description", section.transform), "partsGrid", Make.UI("Parts", section.transform, typeof(GridLayoutGroup)).transform,
                    "partDisplayPrefab", part);
                // The summary button's text is filled by a LocalizedMessage on the button, through
                // the Label text that Message creates.
                Button close = Make.Button("SummaryButton", content, null);
                LocalizedMessage label = close.gameObject.AddComponent<LocalizedMessage>();
                Message(label, "Label", close.transform);
                // The state colours are red for broken, yellow for dirty and green for good. The
                // title's Localize component is what the window receives as windowName.
                Make.Set(summary, "visibility", summary.GetComponent<CanvasGroup>(), "window", content.gameObject, "resizableWindow", summary.transform,
                    "windowLayoutGroup", summary.gameObject.AddComponent<VerticalLayoutGroup>(), "colorBroken", Color.red, "colorDirty", Color.yellow,
                    "colorGood", Color.green, "summarySectionPrefab", section, "sectionsParent", Make.UI("Sections", content, typeof(VerticalLayoutGroup)).transform,
                    "windowName", Make.Text("Title", content, "").GetComponent<Localize>(), "closeButton", close, "btnMessage", label);
            }

            // The notifications of unpacked items: each shows for a while, then the next one.
            NewItemNotificationWindow notes = Make.Get<NewItemNotificationWindow>(gameUI, "newItemNotificationWindow");
            // Built only once, while the notification window has no children.
            if (notes.transform.childCount == 0)
            {
                // Hidden lasts 1 and leads back to Hidden, with an event at 1 naming
                // ShowNextNotification. Show goes to Shown, and Hide goes to Hiding, which lasts
                // 0.5 and then leads to Hidden. So after a Hide, the next notification is asked
                // for through Hidden's event.
                Animator animator = notes.gameObject.AddComponent<Animator>();
                animator.SetDefaultState("Hidden");
                animator.SetStateLength("Hidden", 1f, "Hidden");
                animator.AddEvent("Hidden", 1f, nameof(notes.ShowNextNotification));
                animator.AddTransition("Show", "Shown");
                animator.AddTransition("Hide", "Hiding");
                animator.SetStateLength("Hiding", 0.5f, "Hidden");
                Make.Set(notes, "notificationType", Make.Text("NotificationType", notes.transform, "").GetComponent<Localize>(),
                    "notificationInfo", Make.Text("NotificationInfo", notes.transform), "notificationsAnim", animator);
            }
        }

        /// <summary>A filter button of the parts shop (labelled "All" without a label): a PTGroupMB or GunGroupMB (internal
        /// to the game) with its value.</summary>
        private static void Filter(string name, string label, Transform parent, string kind, ShopForBasicParts shop, string method, string field, object value)
        {
            // A null label gives the button the "All" key and no Label text. Otherwise the button
            // gets no key and a Label child with the raw label.
            Button button = Make.Button(name, parent, label == null ? "UI_PC/B_PC_ALL" : null);
            if (label != null)
                Make.Text("Label", button.transform, null, label);
            // The filter's type is found by its full name in Player's assembly. Its Shop and the
            // given field are set by name, and the method is bound by name on the next line.
            Component filter = Make.Set(button.gameObject.AddComponent(typeof(Player).Assembly.GetType(kind)), "Shop", shop, field, value);
            button.onClick.AddListener(Action(filter, method));
        }

        /// <summary>
        /// Binds a UnityAction to a method named at runtime; it throws unless the target has a
        /// matching parameterless void method.
        /// </summary>
        private static UnityAction Action(object target, string method) => (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, method);

        /// <summary>A prefab's button calling methods (its own copy's, or a scene object's): a target and a method per pair.</summary>
        private static void Call(Button button, params object[] targetsAndMethods)
        {
            // The arguments must come in pairs. With an odd count, i + 1 runs past the end on the
            // last step and throws.
            for (int i = 0; i < targetsAndMethods.Length; i += 2)
                Make.Set(button.gameObject.AddComponent<PersistentCall>(), "button", button, "target", targetsAndMethods[i], "method", targetsAndMethods[i + 1]);
        }

        /// <summary>A text that a LocalizedMessage fills (with its term's parameters).</summary>
        private static TextMeshProUGUI Message(LocalizedMessage message, string name, Transform parent)
        {
            TextMeshProUGUI text = Make.Text(name, parent, "");
            // The message fills the text through its Localize component and sets its parameters
            // through the manager added here.
            message.messageLabel = text.GetComponent<Localize>();
            message.messageParams = text.gameObject.AddComponent<LocalizationParamsManager>();
            return text;
        }
    }

    /// <summary>An input field's end of edit calling a method of a component in the same prefab (a persistent listener).</summary>
    public class PersistentEndEdit : MonoBehaviour
    {
        public TMP_InputField field;
        public BasketListing target;

        /// <summary>
        /// The listener is added in Awake, once per copy. Because field and target point inside the
        /// same copy, each row's edits reach only its own listing.
        /// </summary>
        private void Awake() => field.onEndEdit.AddListener(target.UserTextInput);
    }
}
