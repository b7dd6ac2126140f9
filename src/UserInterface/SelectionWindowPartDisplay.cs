/*
 * One selectable entry in a part selection window, bound either to a live Part or to an InfoOnPart
 * record. Each setter clears the other mode's fields and callbacks, so clicks only invoke the
 * callback for the current mode. A Part entry is tinted by its condition and selected at once,
 * which plays the UI sound and reports it as selected. An InfoOnPart entry starts deselected and
 * invokes no callback.
 */
using System;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UserInterface
{
    public class SelectionWindowPartDisplay : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] TextMeshProUGUI gunName;
        [SerializeField] TextMeshProUGUI partName;
        [SerializeField] Image partBg;
        [SerializeField] Image partImage;
        [SerializeField] Color colorSelected = Color.white;
        [SerializeField] Color colorNotSelected;
        [SerializeField] Color colorBroken;
        [SerializeField] Color colorDirty;

        private Part part;
        private InfoOnPart partInfo;
        private Action<Part, bool> onSelectPart;
        private Action<InfoOnPart> onSelectInfo;
        private bool selected;
        public void SetPart(Part part, Action<Part, bool> onSelect)
        {
            // A null callback is only logged and setup continues; clicks then just toggle the
            // entry's look.
            if (onSelect == null)
            {
                Debug.LogError("Set part for selection " + part.name + " but no action OnSelect!");
            }
            this.part = null;
            partInfo = null;
            onSelectPart = null;
            onSelectInfo = null;
            this.part = part;
            this.onSelectPart = onSelect;
            selected = false;
            gunName.text = part.mGun.GunName;
            partName.text = part.mTemplate.PartName;
            partImage.sprite = part.mTemplate.UISprite;
            SetPartColor();
            // Selecting right away calls onSelect with true, because selected was just reset to
            // false.
            SelectPart();
        }

        public void SetPart(InfoOnPart info, Action<InfoOnPart> onSelect)
        {
            if (onSelect == null)
            {
                Debug.LogError("Set part for selection " + info.mTemplate.PartName + " but no action OnSelect!");
            }
            partInfo = null;
            part = null;
            onSelectPart = null;
            onSelectInfo = null;
            partInfo = info;
            onSelectInfo = onSelect;
            selected = false;
            gunName.text = partInfo.mTemplate.GunName;
            partName.text = partInfo.mTemplate.PartName;
            partImage.sprite = partInfo.mTemplate.UISprite;
            SetPartDeselected();
        }

        /// <summary>
        /// Broken takes precedence over dirty or rusty; a part with none of these conditions keeps
        /// an untinted image.
        /// </summary>
        private void SetPartColor()
        {
            Color c = Color.white;
            if (part.IsBroken)
            {
                c = colorBroken;
            }
            else if (part.IsDirty || part.IsRusty)
            {
                c = colorDirty;
            }
            partImage.color = c;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            SelectPart();
        }

        public void SelectPart()
        {
            RuntimeManager.PlayOneShot(Controllers.AudioController.UISoundsDictionary[UISounds.gameOnValueChanged], Vector3.zero);
            // The part callback receives the state the entry is about to have, while the info
            // callback gets no state and fires on every click.
            onSelectPart?.Invoke(part, !selected);
            onSelectInfo?.Invoke(partInfo);
            selected = !selected;
            partBg.color = selected ? colorSelected : colorNotSelected;
        }

        public void SetPartDeselected()
        {
            // Changes only the look and the flag; no callback is invoked.
            partBg.color = colorNotSelected;
            selected = false;
        }
    }
}
