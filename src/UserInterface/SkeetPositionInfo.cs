/*
 * Writes skeet position and hit counts into text fields, and any update reactivates the panel if
 * it was hidden.
 */
using Controllers;
using TMPro;
using UnityEngine;

namespace UserInterface
{
    public class SkeetPositionInfo : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI currentPosition;
        [SerializeField] TextMeshProUGUI totalHits;

        /// <summary>
        /// Update for both position and hits.
        /// </summary>
        public void UpdateInfo(int position, int hits)
        {
            UpdatePosition(position);
            UpdateHits(hits);
        }

        public void UpdatePosition(int position)
        {
            currentPosition.text = position.ToString();
            EnableInfo();
        }

        public void UpdateHits(int hits)
        {
            totalHits.text = hits.ToString();
            EnableInfo();
        }

        void EnableInfo()
        {
            // Activates only when inactive, so a panel hidden by DisableSkeetInfo reappears on the
            // next update.
            if (gameObject.activeSelf == false)
            gameObject.SetActive(true);
        }
    }
}
