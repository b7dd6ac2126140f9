/*
 * Shows one attachment on a shop tab and passes purchases back to the shop. Display stores the
 * attachment as Current and fills the image, name, description and price. The description gets a
 * localized list of the attachment's parameters, the buy and not-available buttons are toggled,
 * and the confirm popup is hidden. DisplayPopup shows the popup; UserTryBuy hides it and hands
 * Current to Shop.UserBuy, so Display must run before a purchase. GetAddress builds the browser
 * address from Current.
 */
using I2.Loc;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class AttProductTab : Tab
    {
        public Image ImgAttachment;
        public TextMeshProUGUI TxtAttName;
        public TextMeshProUGUI TxtDescr;
        public TextMeshProUGUI TxtPrice;
        public GameObject ConfirmPopup;
        public ShopForAttachments Shop;

        public GameObject BtBuy;
        public GameObject BtNotAvailable;

        private Attachment Current { get; set; }

        public void Display(Attachment a)
        {
            Current = a;

            ImgAttachment.sprite = a.mUISprite;
            TxtAttName.text = a.attachmentName;
            StringBuilder txt = new StringBuilder();
            txt.AppendLine(a.attachmentDescription);
            // The blank line and the properties heading appear only when the attachment has at
            // least one parameter.
            if (a.parameters.Length > 0)
            {
                txt.AppendLine();
                txt.AppendLine(LocalizationManager.GetTranslation("UI_PC/RETROFIT_PROPERTIES"));
                foreach (var p in a.parameters)
                {
                    txt.AppendLine("- " + p.ParameterName + ": " + p.ParameterValue);
                }
            }
            BtBuy.SetActive(a.IsAvailableInShop);
            BtNotAvailable.SetActive(!a.IsAvailableInShop);
            TxtDescr.text = txt.ToString();
            // A price of 150 shows as "$150".
            TxtPrice.text = string.Format("${0}", a.Price);
            ConfirmPopup.SetActive(false); // null check not necessary, we're operating on prefab object
        }

        public void DisplayPopup()
        {
            ConfirmPopup.SetActive(true); // null check not necessary, we're operating on prefab object
        }

        public void UserTryBuy()
        {
            ConfirmPopup.SetActive(false);
            Shop.UserBuy(Current);
        }

        public override string GetAddress()
        {
            // Before any Display call Current is null, and the address ends in "err404" instead of
            // throwing.
            if (Current == null) return base.GetAddress() + "err404";
            // A name such as "Red Dot" appends "/red-dot" to the base address.
            return base.GetAddress() + "/" + Current.name.ToLowerInvariant().Replace(" ", "-");
        }
    }
}
