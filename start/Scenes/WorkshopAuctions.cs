// The PC's auction site (AuctionUI): the guns on auction, a row each (AuctionListing); one auction's page
// (AuctionWindow: the gun, Join, the chat of the auctioneer and the bidders, the timer and the Bid buttons); the gun
// alerts (AuctionAlerts); and selling the player's own guns: the guns in the safe (GunSellingWindow,
// PlayerGunsSelection), then their auction (PlayerAuctionWindow: the minimum price, Start, the bidders' chat).
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UserInterface;

namespace Start
{
    public static partial class Scenes
    {
        static partial void BuildWorkshopAuctions(Browser browser, Tab home)
        {
            GameObject siteGo = Make.UI("Auctions", browser.transform, typeof(Tab), typeof(AuctionUI));
            Tab site = siteGo.GetComponent<Tab>();
            site.Address = "auctions.example";
            Tab list = Tab("AuctionList", site.transform, site, "list");
            AuctionWindow auction = SiteTab<AuctionWindow>("AuctionDetails", site, "auction");
            GunSellingWindow selling = SiteTab<GunSellingWindow>("SellGuns", site, "sell");
            PlayerAuctionWindow sale = SiteTab<PlayerAuctionWindow>("PlayerAuction", site, "sale");
            Make.Button("AuctionsLink", home.transform, "UI_PC/B_PC_AUCTIONS", () => browser.GoTo(list));
            Make.Button("SellLink", list.transform, "UI_PC/B_PC_SELL_GUNS", () => browser.GoTo(selling.GetComponent<Tab>()));

            GameObject row = UIPrefab("AuctionListing", typeof(Image), typeof(AuctionListing));
            Make.Set(row.GetComponent<AuctionListing>(), "gunImage", Make.UI<Image>("Photo", row.transform), "gunName", Make.Text("Gun", row.transform),
                "gunInitialPrice", Make.Text("Bid", row.transform), "gunButton", Make.Button("OpenAuction", row.transform, "UI_PC/B_PC_AUCTION_OPEN"),
                "alertFrame", Make.Text("Alert", row.transform, "UI_PC/L_PC_AUCTION_ALERT").gameObject);
            Make.Set(siteGo.GetComponent<AuctionUI>(), "auctionWindow", auction.GetComponent<Tab>(), "playerAuctionWindow", sale.GetComponent<Tab>(),
                "mainWindow", list, "playerAuctionMainWindow", selling.GetComponent<Tab>(), "auctionDetailsWindow", auction, "playerAuction", sale,
                "auctionListingPrefab", row, "notAvailable", Make.Text("NotAvailable", list.transform, "UI_PC/L_PC_AUCTIONS_NOT_AVAILABLE").gameObject,
                "auctionItemsContainer", Make.UI<VerticalLayoutGroup>("AuctionItems", list.transform).transform, "auctionAlert", Alerts(list.transform),
                "tabsToIgnore", new List<Tab> { auction.GetComponent<Tab>(), sale.GetComponent<Tab>() });

            // One auction: the gun and Join, then the chat, the timer and the raises.
            Transform page = Page(auction, out Transform chat);
            LocalizationParamsManager price = Make.Text("Price", page, "UI_PC/L_PC_AUCTION_GUN_PRICE").gameObject.AddComponent<LocalizationParamsManager>();
            CanvasGroup bids = Make.UI<CanvasGroup>("BidButtons", chat);
            foreach (int raise in new[] { 5, 10, 25 })
                Make.Text("Label", Make.Button("Bid" + raise, bids.transform, null, () => auction.Bid(raise)).transform, null, "+" + raise + "$");
            Make.Set(auction, "gunPriceParams", price, "bidWindowHeader", Make.Text("Header", chat),
                "btnBid", Make.Button("JoinAuction", page, "UI_PC/B_PC_AUCTION_JOIN", auction.BeginAuction), "playerBubblePrefab", Bubble("PlayerBubble"),
                "bidButtons", bids, "container", page);

            // Selling: the guns in the safe, the chosen one's auction with its minimum price.
            GameObject guns = Make.UI("Guns", selling.transform), noGuns = Make.Text("NoGuns", selling.transform, "UI_PC/L_PLAYER_NO_GUNS_TO_SELL").gameObject;
            PlayerGunsSelection choice = Make.Hidden("GunsSelection", selling.transform, typeof(PlayerGunsSelection)).GetComponent<PlayerGunsSelection>();
            Make.Button("ShowGuns", guns.transform, "UI_PC/B_PLAYER_CHOOSE_GUN", selling.ShowGunSelection);
            GameObject gun = UIPrefab("PlayerGun", typeof(Image), typeof(Button), typeof(PlayerGunDisplay));
            Make.Set(gun.GetComponent<PlayerGunDisplay>(), "gunName", Make.Text("Name", gun.transform), "gunImage", Make.UI<Image>("Icon", gun.transform), "gunBtn", gun.GetComponent<Button>());
            Make.Set(choice, "gunDisplayPrefab", gun, "gunsContainer", Make.UI<VerticalLayoutGroup>("GunsList", choice.transform).transform,
                "selectedGunName", Make.Text("Selected", choice.transform));
            Make.Button("SellGun", choice.transform, "UI_PC/B_PLAYER_SELL_GUN", choice.Open);
            Make.Set(selling, "gunsSelectionWindow", choice, "frameGuns", guns, "frameNoGuns", noGuns);
            page = Page(sale, out chat);
            TextMeshProUGUI title = Make.Text("Header", chat, "UI_PC/L_PLAYER_AUCTION_HEADER");
            Make.Set(sale, "gunPrice", Make.UI<TMP_InputField>("MinPrice", page), "bidWindowHeaderParams", title.gameObject.AddComponent<LocalizationParamsManager>(),
                "bidderBubblePrefab", Bubble("BidderBubble"));
            Make.Button("StartSale", page, "UI_PC/B_PLAYER_START_AUCTION", sale.StartAuction);
        }

        /// <summary>A page of the auction site with the component that runs it.</summary>
        private static T SiteTab<T>(string name, Tab site, string address) where T : Component
        {
            T window = Make.UI(name, site.transform, typeof(Tab), typeof(T)).GetComponent<T>();
            Tab tab = window.GetComponent<Tab>();
            tab.Parent = site;
            tab.Address = address;
            return window;
        }

        /// <summary>The parts that both auction windows share: the page (scrolled to the chat when the auction starts) with
        /// the gun's photo, name and description; the chat with the auctioneer's bubbles, the timer and its pulse.</summary>
        private static Transform Page(MonoBehaviour window, out Transform chat)
        {
            ScrollRect scroll = Make.UI<ScrollRect>("Page", window.transform);
            RectTransform page = (RectTransform)Make.UI("Content", scroll.transform, typeof(VerticalLayoutGroup)).transform;
            scroll.content = page;
            ScrollRect bubbles = Make.UI<ScrollRect>("Chat", page);
            bubbles.content = (RectTransform)Make.UI("Bubbles", bubbles.transform, typeof(VerticalLayoutGroup)).transform;
            chat = bubbles.transform;
            Image timer = Make.UI<Image>("TimerImage", chat);
            Make.Set(window, "scroll", scroll, "gunImage", Make.UI<Image>("Photo", page), "gunName", Make.Text("Gun", page),
                "auctionDescription", Make.Text("Description", page), "auctionTimer", Make.Text("Timer", chat), "timerImage", timer,
                "auctionBidWindow", bubbles, "auctionBidBubblesContainer", bubbles.content, "auctioneerBubblePrefab", Bubble("AuctioneerBubble"),
                "timerAnimator", timer.gameObject.AddComponent<Animator>(), "clientNames", new[] { GameData.Clients });
            return page;
        }

        /// <summary>A chat bubble: its message, localized with its parameters.</summary>
        private static GameObject Bubble(string name)
        {
            GameObject bubble = UIPrefab(name, typeof(Image), typeof(AuctionTextBubble));
            TextMeshProUGUI text = Make.Text("Message", bubble.transform);
            AuctionTextBubble b = bubble.GetComponent<AuctionTextBubble>();
            b.messageLabel = text.gameObject.AddComponent<Localize>();
            b.messageParams = text.gameObject.AddComponent<LocalizationParamsManager>();
            return bubble;
        }

        /// <summary>The gun alerts: a toggle for each gun, set by Confirm; Alerts shows or hides the panel.</summary>
        private static RectTransform Alerts(Transform list)
        {
            RectTransform panel = (RectTransform)Make.UI("AlertsPanel", list).transform;
            GameObject window = Make.Hidden("AlertsWindow", panel, typeof(AuctionAlerts));
            Make.Button("Alerts", panel, "UI_PC/B_PC_AUCTION_ALERTS", () => window.SetActive(!window.activeSelf));
            GameObject row = UIPrefab("GunAlert", typeof(AuctionAlertGun));
            Make.Set(row.GetComponent<AuctionAlertGun>(), "gunName", Make.Text("Gun", row.transform), "toggle", Make.UI<Toggle>("AlertToggle", row.transform));
            Make.Set(window.GetComponent<AuctionAlerts>(), "alertGunPrefab", row, "gunAlertsContainer", Make.UI<VerticalLayoutGroup>("AlertGuns", window.transform).transform,
                "alertsWindow", window.transform, "alertsBG", Make.UI<Image>("Background", window.transform).transform,
                "confirmButton", Make.Button("ConfirmAlerts", window.transform, "UI_PC/B_PC_AUCTION_SET_ALERTS", () => window.GetComponent<AuctionAlerts>().SetGunsAlerts()));
            return panel;
        }
    }
}
