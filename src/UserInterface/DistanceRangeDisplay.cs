/*
 * Shows a whole-number distance in metres as text, so 25 displays as 25m.
 */
using UnityEngine;
using TMPro;

namespace UserInterface
{
    public class DistanceRangeDisplay : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI distanceDisplay;

        public void UpdateDistance(int distance)
        {
            distanceDisplay.text = distance.ToString() + "m";
        }
    }
}
