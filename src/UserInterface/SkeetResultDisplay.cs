/*
 * Draws one round of a skeet result. The round number is shown 1-based, and up to four markers are
 * turned on for single or doublet, high or low shots. Each marker shows a hit or miss sprite.
 * SetRoundDisplay clears all markers before applying the phase's data, so earlier rounds leave
 * nothing behind.
 */
using UnityEngine;
using UnityEngine.UI;
using static I2.Loc.Localize;

namespace UserInterface
{
    public class SkeetResultDisplay : MonoBehaviour
    {
        [SerializeField] I2.Loc.LocalizationParamsManager roundParam;
        [SerializeField] Image markSingleHigh;
        [SerializeField] Image markSingleLow;
        [SerializeField] Image markDoubleHigh;
        [SerializeField] Image markDoubleLow;
        [SerializeField] Sprite markerHit;
        [SerializeField] Sprite markerMiss;

        public void SetRoundDisplay(CompetitiveSkeetPhase phase, int index)
        {
            // Converts the zero-based index to the displayed round number. Example: index 0 is
            // shown as 1.
            roundParam.SetParameterValue("INDEX", (index + 1).ToString(), true);
            markSingleHigh.enabled = false;
            markSingleLow.enabled = false;
            markDoubleHigh.enabled = false;
            markDoubleLow.enabled = false;
            // Each phase entry can enable one marker. When two entries map to the same marker, the
            // later entry's sprite wins.
            foreach (var data in phase.phaseDatas)
            {
                EnableMarker(data);
            }
        }

        /// <summary>
        /// The shot mode picks the single or doublet pair, and the first entry of `type` picks high
        /// or low. `type` must hold at least one entry, because index 0 is read. Other modes or
        /// types leave the marker null, so nothing is shown.
        /// </summary>
        void EnableMarker(CompetitiveSkeetPhaseData data)
        {
            Image marker = null;
            switch (data.mode)
            {
                case SkeetShootMode.single:
                    switch (data.type[0]) //only single high and low
                    {
                        case SkeetShootType.low:
                            marker = markSingleLow;
                            break;
                        case SkeetShootType.high:
                            marker = markSingleHigh;
                            break;
                        default:
                            break;
                    }
                    break;
                case SkeetShootMode.dublet:
                    switch (data.type[0])  //only dublet high and low
                    {
                        case SkeetShootType.low:
                            marker = markDoubleLow;
                            break;
                        case SkeetShootType.high:
                            marker = markDoubleHigh;
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }

            if(marker != null)
            {
                marker.enabled = true;
                // Any count above zero counts as a hit. Example: a doublet high with discDestroyed
                // 1 shows markDoubleHigh with the hit sprite.
                marker.sprite = data.discDestroyed > 0 ? markerHit : markerMiss;
            }
        }
    }
}
