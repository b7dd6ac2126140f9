/*
 * Fills one pooled auction listing card from an AuctionItem and sends its button click to the
 * callback supplied by the caller.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace UserInterface
{
    public class AuctionListing : MonoBehaviour
    {
        [SerializeField] private Image gunImage;
        [SerializeField] private TextMeshProUGUI gunName;
        [SerializeField] private TextMeshProUGUI gunInitialPrice;
        [SerializeField] private Button gunButton;
        [SerializeField] private GameObject alertFrame;

        private AuctionItem item;

        private void Awake()
        {
            if (gunImage == null || gunName == null || gunInitialPrice == null || gunButton == null)
            {
                Debug.LogError($"{this} doesn't have dependencies!");
                enabled = false;
                return;
            }
        }

        public void InitializeItem(AuctionItem item, Action<AuctionItem> selectGun)
        {
            this.item = item;
            // The frame marks guns that already have an auction alert.
            alertFrame.SetActive(Internetz.INSTANCE.IsAlertOnGun(item.GunTemplate));
            gunImage.sprite = item.Photo;
            gunName.text = item.Name;
            // A bid of 1500 shows as "1500$".
            gunInitialPrice.text = item.CurrentBid.ToString() + "$";
            // Cards are reused by the pool, so the previous item's click handler is dropped first.
            gunButton.onClick.RemoveAllListeners();
            gunButton.onClick.AddListener(() =>
            {
                selectGun.Invoke(item);
            });
        }
    }
}
