/*
 * Shows a summary row for either a gun part (SetPart) or an attachment (SetAttachment). The setter
 * that ran last decides which click callback is set. A click flips selected and reports the part
 * or the attachment's port template. Hovering sets the background to the selected color and calls
 * the hover callback. Leaving restores the normal color unless the row is selected. While hovered,
 * Update asks for the details pop-up of the matching part in the current gun each frame.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UserInterface
{
    public class SummaryWindowPartDisplay : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        [SerializeField] private TextMeshProUGUI gunName;
        [SerializeField] private TextMeshProUGUI partName;
        [SerializeField] private Image partBg;
        [SerializeField] private Image partImageOutline;
        [SerializeField] private Image partImage;
        [SerializeField] private Color colorSelected = Color.white;
        [SerializeField] private Color colorNotSelected;

        private InfoOnPart iop;
        private Attachment attachment;

        private Action<SummaryWindowPartDisplay> onHoover;
        private Action<InfoOnPart, bool> onClickPart;
        private Action<AtTemplate, bool> onClickAttachment;

        private bool hoovered;
        private bool selected;

        public void SetPart(InfoOnPart iop, Color color, Action<SummaryWindowPartDisplay> onHoover, Action<InfoOnPart, bool> onClick)
        {
            this.iop = iop;
            this.onHoover = null;
            this.onHoover = onHoover;
            onClickPart = null;
            onClickPart = onClick;
            onClickAttachment = null;
            attachment = null;
            gunName.text = iop.mTemplate.GunName;
            partName.text = iop.mTemplate.PartName;
            partImage.sprite = iop.mTemplate.UISprite;
            partImageOutline.color = color;
            // The outline always takes the passed color; the image takes it only when the part has
            // faults and is white otherwise.
            partImage.color = iop.Faults.Count > 0 ? color : Color.white;
            selected = false;
            hoovered = false;
            SetDeselected();
        }

        public void SetAttachment(AtTemplate attachment, Action<SummaryWindowPartDisplay> onHoover, Action<AtTemplate, bool> onClick)
        {
            iop = null;
            this.attachment = null;
            // Keeps the prefab returned for the template and reads the name, sprite and port
            // template from it.
            this.attachment = Attachment.GET_PREFAB(attachment);
            this.onHoover = null;
            this.onHoover = onHoover;
            onClickPart = null;
            // onClickAttachment is cleared in SetPart as well, so an attachment handler set before
            // does not stay in place after a row becomes a part.
            onClickAttachment = null;
            onClickAttachment = onClick;
            // Attachment rows have no gun name, so the label is cleared.
            gunName.text = "";
            partName.text = this.attachment.attachmentName;
            partImage.sprite = this.attachment.mUISprite;
            partImageOutline.color = Color.white;
            partImage.color = Color.white;
            selected = false;
            hoovered = false;
            SetDeselected();
        }

        public void SetDeselected()
        {
            // A selected row keeps its current background, which is the hover color because a
            // click needs the pointer over the row.
            if (!selected)
                partBg.color = colorNotSelected;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            hoovered = true;
            onHoover?.Invoke(this);
            partBg.color = colorSelected;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            hoovered = false;
            SetDeselected();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // After either setter only one of the two callbacks is non-null, so selected flips
            // once per click.
            if (onClickPart != null)
            {
                selected = !selected;
                onClickPart(iop, selected);
            }

            if (onClickAttachment != null)
            {
                selected = !selected;
                onClickAttachment(attachment.PortTemplate, selected);
            }
        }

        // To show event pop-up
        private void Update()
        {
            // Runs each frame while hovered and a current gun exists, and raises ShowPartDetails
            // for every configured part whose info is this row's part.
            if (hoovered && Quest.CURRENT_GUN)
            {
                foreach (Part p in Quest.CURRENT_GUN.Configuration)
                {
                    if (p.mInfo == iop)
                    {
                        ManageEvents.ShowPartDetails?.Invoke(p, false);
                    }
                }
            }
        }
    }
}
