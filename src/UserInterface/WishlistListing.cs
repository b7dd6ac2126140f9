/*
 * One wishlist row that shows either a part template or an attachment, ticked when the item is in
 * storage or is bought later. Each Setup clears the other kind, so the Check methods match only
 * the row's own kind and return true when they tick it.
 */
using UnityEngine.UI;
using TMPro;
using UnityEngine;

namespace UserInterface
{
    public class WishlistListing : MonoBehaviour
    {
        public TextMeshProUGUI mText;
        public Image mImage;
        public Toggle mToggle;
        public Sprite PartShopSprite;
        public Sprite AtShopSprite;

        Template CurrentTamplate { get; set; }
        AtTemplate CurrentAt { get; set; }


        public void Setup(Template t)
        {
            CurrentAt = AtTemplate.None;
            CurrentTamplate = t;
            mText.text = t.PartName;
            mImage.sprite = PartShopSprite;
            // Ticked when at least one of this template is stored.
            mToggle.isOn = Inventory.COUNT_STORED(t) > 0;
        }

        public void Setup(AtTemplate t)
        {
            CurrentTamplate = null;
            CurrentAt = t;
            Attachment current = Attachment.GET_PREFAB(t);
            mText.text = current.attachmentName;
            mImage.sprite = AtShopSprite;
            mToggle.isOn = Inventory.IS_ATTACHMENT_IN_STORAGE(t);
        }

        public bool CheckPart(Template partTemplate)
        {
            if (CurrentTamplate != null && !mToggle.isOn)
            {
                // A bought template counts if it equals the listed one or is among its identical
                // templates; an already ticked row never matches, which leaves the purchase for
                // another row.
                if (CurrentTamplate == partTemplate || CurrentTamplate.IdenticalTo.Contains(partTemplate))
                {
                    mToggle.isOn = true;
                    return true;
                }
            }
            return false;
        }

        public bool CheckAttachment(Attachment attachment)
        {
            if (CurrentAt != AtTemplate.None && CurrentAt == attachment.PortTemplate)
            {
                mToggle.isOn = true;
                return true;
            }
            return false;
        }

    }

}
