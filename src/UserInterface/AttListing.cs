/*
 * Shows one attachment in a shop list. Setup fills in the attachment's sprite and name and
 * remembers the attachment, and a click on the button passes that attachment back to the shop.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class AttListing : MonoBehaviour
    {
        public Image mImage;
        public TextMeshProUGUI mText;
        public Button b;

        public ShopForAttachments Shop;
        
        public Attachment Current { get; private set; }

        private void Awake()
        {
            this.b.onClick.AddListener(UserClick);
        }

        private void UserClick()
        {
            this.Shop.UserPicksAttachment(Current);
        }

        public void Setup(Attachment a)
        {
            this.mImage.sprite = a.mUISprite;
            this.mText.text = a.attachmentName;
            
            this.Current = a;
        }
    }
}
