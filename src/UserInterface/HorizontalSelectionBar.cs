using System;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    /// <summary>Selection bar for setting value selection</summary>
    public class HorizontalSelectionBar : MonoBehaviour
    {
        [SerializeField]
        private Image barImage = null;
        [SerializeField]
        private Color barColorNormalNotSelected;
        [SerializeField]
        private Color barColorNormalSelected;
        [SerializeField]
        private Color barColorHooveredNotSelected;
        [SerializeField]
        private Color barColorHooveredSelected;

        private Action<int> onSelect;
        private int barIndex;
        /// <summary>Set bar index and select action for intereactions</summary>
        public void SetHorizontalBar(int index, Action<int> select)
        {
            barIndex = index;
            onSelect = select;
        }
        /// <summary>Change color of selection bars based on selected or hoovered</summary>
        public void ChangeEntryColors(int index, bool isHoovered)
        {
            if (index == barIndex)
            {
                if (isHoovered)
                    barImage.color = barColorHooveredSelected;
                else
                    barImage.color = barColorNormalSelected;

            }
            else
            {
                if (isHoovered)
                    barImage.color = barColorHooveredNotSelected;
                else
                    barImage.color = barColorNormalNotSelected;
            }
        }
        /// <summary>Select button if this bar is clicked</summary>
        public void Select()
        {
            onSelect?.Invoke(barIndex);
        }
    }
}
