/*
 * Fills one attachment row with the attachment's sprite and name, then activates the row; the
 * attachment is dereferenced directly, so it must not be null.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class GunAttachmentDisplay : MonoBehaviour
    {
        [SerializeField]
        private Image attachmentIcon = null;

        [SerializeField]
        private TextMeshProUGUI attachmentName = null;

        public void ShowAttachment(Attachment attachment)
	{
            attachmentIcon.sprite = attachment.mUISprite;
            attachmentName.text = attachment.attachmentName;

            gameObject.SetActive(true);
	}
    }
}
