/*
 * Slider panel for the weathering amount on the painting table. Moving the slider writes the value
 * to every part of the gun being worked on and to each part's material, then to PaintingTable. It
 * also updates a status label and a preview sprite chosen from the configured intervals.
 */
using FMODUnity;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Workspaces;

namespace UserInterface
{
    public class WeatheringWindow : MonoBehaviour
    {
        [SerializeField] private Slider weatheringSlider = null;
        [SerializeField] private WeatheringInterval[] intervals = null;
        [SerializeField] private TextMeshProUGUI conditionStatus = null;
        [SerializeField] private Image weatheringPreview = null;

        private void Start()
        {
            weatheringSlider.onValueChanged.AddListener(UserSetWeathering);
        }

        public void ShowWeatheringWindow()
        {
            // Set without notify, so opening the window does not re-apply the current value to the
            // gun.
            weatheringSlider.SetValueWithoutNotify(PaintingTable.INSTANCE.CurrentWeathering);
            UpdateConditionStatus(PaintingTable.INSTANCE.CurrentWeathering);
            gameObject.SetActive(true);
        }

        private void UserSetWeathering(float weatheringValue)
        {
            Gun currentGun = PaintingTable.INSTANCE.CurrentlyWorkedOnGun;
            // With no gun being worked on, only the table's value and the status display change.
            if (currentGun != null)
            {
                foreach (Part part in currentGun.Configuration)
                {
                    part.PaintWeathering = weatheringValue;
                    BlendTools.CreateBlendMaterial.SET_WEATHERING(part.mMesh.mRenderer.material, weatheringValue);
                }
            }
            PaintingTable.INSTANCE.SetWeathering(weatheringValue);
            UpdateConditionStatus(weatheringValue);
        }

        private void UpdateConditionStatus(float value)
        {
            for (int i = 0; i < intervals.Length; i++)
            {
                // Intervals are half-open [from, to) and the first match wins; a value that
                // matches none, such as one equal to the last intervalTo, leaves the label and
                // sprite as they were.
                if (value >= intervals[i].intervalFrom && value < intervals[i].intervalTo)
                {
                    conditionStatus.text = intervals[i].IntervalName;
                    weatheringPreview.sprite = intervals[i].intervalSprite;
                    return;
                }
            }
        }

        [Serializable]
        private class WeatheringInterval
        {
            public float intervalFrom;
            public float intervalTo;
            [SerializeField] private string intervalNameLocKey;
            public Sprite intervalSprite;
            public string IntervalName => I2.Loc.LocalizationManager.GetTranslation(intervalNameLocKey);
        }
    }
}
