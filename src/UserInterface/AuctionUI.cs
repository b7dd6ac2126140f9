/*
 * Drives the auction browser page. It lists every item Internetz has for purchase as a pooled
 * card, opens the details window for a chosen item, and moves the parent Browser between the list,
 * details and player auction tabs. Listings are rebuilt on enable and after returning from a
 * details window. A finished auction sends the browser to the player auction main tab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UserInterface
{
    public class AuctionUI : MonoBehaviour
    {
        [SerializeField] private Tab auctionWindow;
        [SerializeField] private Tab playerAuctionWindow;
        [SerializeField] private Tab mainWindow;
        [SerializeField] private Tab playerAuctionMainWindow;
        [SerializeField] private AuctionWindow auctionDetailsWindow;
        [SerializeField] private PlayerAuctionWindow playerAuction;
        [SerializeField] private GameObject auctionListingPrefab;
        [SerializeField] private GameObject notAvailable;
        [SerializeField] private RectTransform auctionItemsContainer;
        [SerializeField] private RectTransform auctionAlert;
        [SerializeField] private List<Tab> tabsToIgnore;

        private ComponentPool<AuctionListing> auctionListingsPool;
        private Internetz mInternet;
        private Browser browser;

        private void Awake()
        {
            if (auctionListingPrefab == null)
            {
                Debug.LogError($"{this} doesn't have dependencies!");
                enabled = false;
                return;
            }

            // Browser is found among the parents, and every navigation method below relies on it.
            browser = GetComponentInParent<Browser>();
            auctionListingsPool = new ComponentPool<AuctionListing>(auctionListingPrefab);
        }

        private void Start()
        {
            mInternet = Internetz.INSTANCE;
            // The subscription lasts for the object's lifetime and is removed in OnDestroy, so the
            // handler fires even while the page is disabled.
            ManageEvents.AuctionFinished.AddListener(OnAuctionFinished);
        }

        private void OnAuctionFinished()
        {
            browser.GoTo(playerAuctionMainWindow);
        }

        private void OnDestroy()
        {
            ManageEvents.AuctionFinished.RemoveListener(OnAuctionFinished);
        }

        private void OnEnable()
        {
            // OnEnable runs before Start on the first activation, so the singleton is also fetched
            // here.
            if (mInternet == null)
            {
                mInternet = Internetz.INSTANCE;
            }

            Refresh();
            browser.UpdateIgnoreTabs(tabsToIgnore);
        }

        private void Refresh()
        {
            // Skips rebuilding while the page is hidden; OnEnable rebuilds it when the page is
            // shown.
            if (!gameObject.activeInHierarchy)
                return;

            auctionListingsPool.SetPooledActive(false);
            AuctionListing[] listings = auctionListingsPool.GetObj(mInternet.AvailableItemsForPurchase.Count, auctionItemsContainer);
            for (int i = 0; i < listings.Length; i++)
            {
                listings[i].InitializeItem(mInternet.AvailableItemsForPurchase[i], OpenItemAuctionWindow);
            }

            notAvailable.SetActive(Player.IS_PROLOGUE);
            // Keeps auctionAlert last among its siblings, after any listings that share its
            // parent.
            auctionAlert.SetAsLastSibling();
        }

        private void OpenItemAuctionWindow(AuctionItem item)
        {
            // When shipping has no room for another case, no details window opens and a localized
            // notice is shown instead.
            if (!Workspaces.CaseShipping.INSTANCE.IsPlaceFreeForAnotherQuest)
            {
                ManageEvents.ShowPCInformationWindow.Invoke(new LocalizeConfig("GAME_UI/L_TO_MUCH_CASES_IN_SHIPPING"), null);
                return;
            }

            browser.GoTo(auctionWindow);
            auctionDetailsWindow.SetupWindow(item, BackFromAuction);
        }

        private void BackFromAuction()
        {
            browser.GoTo(mainWindow);
            // Rebuilds the cards so they match the current items for purchase and alert frames.
            Refresh();
        }

        public void ShowPlayerAcution(Gun gun)
        {
            playerAuction.SetupWindow(gun);
            browser.GoTo(playerAuctionWindow);
        }
    }
}
