/*
 * Shows one gun statistic as a row with a name, numeric text and an optional slider. It can also
 * show a coloured width indicator for a pending change. The three-argument SetStat must run first,
 * because it stores the display settings, curve and slider scale that the other methods use.
 * UpdateStatistic then previews a change relative to the stored base value without modifying it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class SingleGunStat : ScrollContentItem
    {
        [SerializeField] TextMeshProUGUI statName;
        [SerializeField] TextMeshProUGUI statValue;
        [SerializeField] Slider statVisualization;
        [SerializeField] Image valueChangesIndicator;
        [SerializeField] Image valueChangesIndicatorSymbol;
        [SerializeField] Color valueIncreasedColor;
        [SerializeField] Color valueDecreasedColor;
        Vector3 valueChangesIndicatorIncreasedScale = Vector3.one;
        Vector3 valueChangesIndicatorDecreasedScale = new Vector3(-1, 1, 1);
        GunStatisticsType type;
        float value;
        float maxValue;
        /// <summary>
        /// Indicator width in pixels per unit of slider range. It is only recomputed in the Graphic
        /// branch of the full SetStat.
        /// </summary>
        float fillsize;
        GunStatisticsDisplay statsDisplay;
        AnimationCurve statCurve;


        /// <summary>
        /// The slider range comes from the values of the curve's first and last keys, and the
        /// slider shows the curve evaluated at the raw value while the text shows the raw value.
        /// Example: a slider 200 wide and end keys 0 and 100 give maxValue 100 and fillsize 2.
        /// </summary>
        public void SetStat(float value, GunStatisticsDisplay display, AnimationCurve statCurve)
        {
            type = display.statisticType;
            statsDisplay = null;
            statsDisplay = display;
            this.statCurve = null;
            this.statCurve = statCurve;
            this.value = value;
            statName.text = display.StatisticsName;            
            statValue.text = value.ToString();
            valueChangesIndicator.enabled = false;
            valueChangesIndicatorSymbol.enabled = false;
            if (display.statisticRepresentation == GunStatisticRepresentation.Graphic)
            {
                statVisualization.gameObject.SetActive(true);
                statVisualization.minValue = statCurve.keys[0].value;
                statVisualization.maxValue = statCurve.keys[statCurve.keys.Length - 1].value;
                statVisualization.value = statCurve.Evaluate(value);
                maxValue = statVisualization.maxValue - statVisualization.minValue;
                fillsize = statVisualization.GetComponent<RectTransform>().sizeDelta.x / maxValue;
            }
            else
            {
                statVisualization.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Changes only the value and reuses the display settings and curve stored by the full
        /// SetStat. It also resets the indicator colour to white and its scale to zero.
        /// </summary>
        public void SetStat(float value)
        {
            this.value = value;
            statValue.text = value.ToString();
            valueChangesIndicator.enabled = false;
            valueChangesIndicatorSymbol.enabled = false;
            SetValueChangesIndicators(Color.white, Vector3.zero);
            if (statsDisplay.statisticRepresentation == GunStatisticRepresentation.Graphic)
            {
                statVisualization.gameObject.SetActive(true);
                statVisualization.value = statCurve.Evaluate(value);
            }
            else
            {
                statVisualization.gameObject.SetActive(false);
            }
        }

        public bool IsStatDisplayType(GunStatisticsType type)
        {
            return this.type == type;
        }

        /// <summary>
        /// Rows ignore other stat types, so a caller can send the same update to every row. The
        /// text shows value plus difference, but `value` itself is not changed, so repeated calls
        /// are each measured from the base value.
        /// </summary>
        public void UpdateStatistic(GunStatisticsType statType, float valueDifference)
        {
            if (statType == type)
            {
                statValue.text = (value + valueDifference).ToString();
                valueChangesIndicator.enabled = true;
                valueChangesIndicatorSymbol.enabled = true;
                // Example: fillsize 2 and difference -5 give width 10, drawn in the decreased
                // colour and mirrored by scale (-1, 1, 1).
                float size = fillsize * Mathf.Abs(valueDifference);
                Vector2 rectBox = valueChangesIndicator.rectTransform.sizeDelta;
                rectBox.x = size;
                valueChangesIndicator.rectTransform.sizeDelta = rectBox;
                // A zero difference uses scale zero, which collapses the indicator.
                if (valueDifference == 0)
                {
                    SetValueChangesIndicators(Color.white, Vector3.zero);
                }
                else if (valueDifference > 0)
                {
                    SetValueChangesIndicators(valueIncreasedColor, valueChangesIndicatorIncreasedScale);

                }
                if (valueDifference < 0)
                {
                    SetValueChangesIndicators(valueDecreasedColor, valueChangesIndicatorDecreasedScale);
                }
            }
        }

        /// <summary>
        /// Applies one colour to the value text and both indicator images, and one scale to both
        /// indicators. Scale zero hides them, and a negative x mirrors them.
        /// </summary>
        void SetValueChangesIndicators(Color color, Vector3 scale)
        {
            statValue.color = color;
            valueChangesIndicator.color = color;
            valueChangesIndicator.rectTransform.localScale = scale;
            valueChangesIndicatorSymbol.color = color;
            valueChangesIndicatorSymbol.rectTransform.localScale = scale;
        }
    }
}
