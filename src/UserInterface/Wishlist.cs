/*
 * Builds the shopping wishlist for the current quest each time it is enabled. It first lists the
 * attachments the quest needs that are not stored, installed or boxed, then the parts still to buy
 * while in the Procurement phase. Listings come from a component pool and are tracked in
 * currentListings, and purchase events tick the first matching unticked listing. UpdateWishlist
 * switches the window between size-to-content and a fixed scrolling height depending on how many
 * listings exist.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

namespace UserInterface
{
    class Wishlist : MonoBehaviour
    {
        public GameObject ListingPrefab;
        public Transform ListingsParent;
        public GameObject WindowWithWishlist;
        public TextMeshProUGUI CurrentProjectText;


        /// <summary>
        /// Fixed window height used once there are more than 12 listings.
        /// </summary>
        [SerializeField]
        int maxWindowHeight;
        [SerializeField]
        RectTransform windowRect, scrollRect, btnTriangle;
        [SerializeField]
        ContentSizeFitter windowSizeFitter;
        [SerializeField]
        VerticalLayoutGroup listLayout, scrollLayout;

        List<WishlistListing> currentListings = new List<WishlistListing>();
        ComponentPool<WishlistListing> pool;
        bool listExpanded;

        /// <summary>
        /// Scale that mirrors the triangle button horizontally while the list is shown.
        /// </summary>
        Vector3 btnTriangleExpanded = new Vector3(-1f, 1f, 1f);

        string UINoCurProj { get { return LocalizationManager.GetTranslation("UI_PC/L_PC_NOTES_NO_CURRENT_PROJECT"); } }

        void Awake()
        {
            if (!ListingPrefab || !ListingsParent || !WindowWithWishlist)
            {
                Debug.LogError(string.Format("{0} doesn't have dependencies!", this));

            }
            pool = new ComponentPool<WishlistListing>(ListingPrefab);

            ManageEvents.PartsBoughtEvent.AddListener(PartsBought);
            ManageEvents.AttachmentBought.AddListener(AttachmentBought);
        }

        void OnDestroy()
        {
            ManageEvents.PartsBoughtEvent.RemoveListener(PartsBought);
            ManageEvents.AttachmentBought.RemoveListener(AttachmentBought);
        }

        void OnEnable()
        {
            // Hides the previous listings and forgets them before rebuilding, so entries from the
            // last opening are not kept.
            pool.SetPooledActive(false);

            currentListings.Clear();

            SetAttachments(Quest.CURRENT_QUEST);

            SetParts(Quest.CURRENT_GUN);

            // Setting false and then toggling leaves the list expanded each time the window is
            // enabled.
            listExpanded = false;
            ExpandList();


            if (Quest.CURRENT_QUEST)
            {
                CurrentProjectText.text = Quest.CURRENT_QUEST.GunName;
            }
        }

        void SetAttachments(Quest quest)
        {
            Debug.Log(string.Format("Wishlist: set atts for {0}", quest));
            if (quest == null)
            {
                return;
            }

            foreach (var att in quest.RequiredAttachments)
            {
                // An attachment is listed only if it is missing from storage, not fitted to the
                // quest gun and not packed in the shipping box.
                if (!Inventory.IS_ATTACHMENT_IN_STORAGE(att.RequiredAttachment)
                    && !quest.mGun.IsAttachmentInstalled(att.RequiredAttachment)
                    && !Workspaces.ShippingTable.INSTANCE.IsAttachmentInBox(att.RequiredAttachment))
                {
                    GetWishlistItem().Setup(att.RequiredAttachment);
                }

            }

            UpdateWishlist();
        }

        void SetParts(Gun gun)
        {
            Debug.Log(string.Format("Wishlist: set parts for {0}", gun));
            if (gun == null)
            {
                return;
            }

            // Parts are listed only during procurement.
            if (gun.mQuest.CurrentPhase != Phase.Procurement)
            {
                return;
            }
            var parts = GunManager.INSTANCE.PartsToBuy(gun);

            foreach (var part in parts)
            {
                if (part.mTemplate.VisibleInShop)
                {
                    GetWishlistItem().Setup(part.mTemplate);
                }
                else
                {
                    // A part hidden from the shop is listed under the first identical template
                    // that is visible; if none is visible, the part is left out.
                    foreach (var item in part.mTemplate.IdenticalTo)
                    {
                        if (item.VisibleInShop)
                        {
                            GetWishlistItem().Setup(item);
                            break;
                        }
                    }

                }
            }
            UpdateWishlist();

        }

        WishlistListing GetWishlistItem()
        {
            var item = pool.GetObj(ListingsParent);
            currentListings.Add(item);
            return item;
        }

        void UpdateWishlist()
        {
            // Above 12 listings, the window gets maxWindowHeight and the scroll area 91 less, so
            // 600 gives a scroll height of 509; otherwise both size to their content.
            if (currentListings.Count > 12)
            {
                windowSizeFitter.verticalFit = ContentSizeFitter.FitMode.Unconstrained;
                listLayout.childControlHeight = false;
                scrollLayout.enabled = false;
                Vector2 sd = windowRect.sizeDelta;
                sd.y = maxWindowHeight;
                windowRect.sizeDelta = sd;
                Vector2 sd2 = scrollRect.sizeDelta;
                sd2.y = maxWindowHeight - 91;
                scrollRect.sizeDelta = sd2;
            }
            else
            {
                windowSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
                listLayout.childControlHeight = true;
                scrollLayout.enabled = true;
            }
        }


        void PartsBought(List<Template> parts)
        {
            for (int i = 0; i < parts.Count; i++)
            {
                // Only the first listing that accepts a bought template is ticked, so two
                // identical listings need two bought parts before both are ticked.
                for (int j = 0; j < currentListings.Count; j++)
                {
                    if (currentListings[j].CheckPart(parts[i]))
                    {
                        break;
                    }
                }
            }
        }

        void AttachmentBought(Attachment attachment)
        {
            // Ticks the first listing whose attachment matches.
            for (int i = 0; i < currentListings.Count; i++)
            {
                if (currentListings[i].CheckAttachment(attachment))
                {
                    break;
                }
            }
        }

        public void ExpandList()
        {
            listExpanded = !listExpanded;
            WindowWithWishlist.SetActive(listExpanded);
            btnTriangle.localScale = listExpanded ? btnTriangleExpanded : Vector3.one;
        }

        /// <summary>
        /// Hides all pooled listings; currentListings keeps them until the next OnEnable.
        /// </summary>
        public void UserClear()
        {
            pool.SetPooledActive(false);
        }

    }
}
