/*
 * Renders one workspace setting as a toggle, a slider or a blank spacer row. ShowSetting shows the
 * matching widget, loads its starting value without firing events, and wires its changes to a UI
 * sound and the setting's callback. Slider changes also update the printed value.
 */
using Controllers;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace UserInterface
{
    public class WorspaceSettingsDisplay : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI settingName = null;
        [SerializeField] private TextMeshProUGUI sliderValue = null;
        [SerializeField] private GameObject settingsType = null;
        [SerializeField] private GameObject toggle = null;
        [SerializeField] private GameObject slider = null;

        public void ShowSetting(WorkspaceSettings settings)
        {
            settingName.text = I2.Loc.LocalizationManager.GetTranslation(settings.settingNameLocKey);
            EnableDisplayType(settings.settingType);
            switch(settings.settingType)
            {
                case WorkspaceSettings.SettingType.toggle:
                    Toggle tggl = toggle.GetComponentInChildren<Toggle>();
                    // Set without notify, so loading the initial state neither plays the sound nor
                    // calls setToggle.
                    tggl.SetIsOnWithoutNotify(settings.enableOnStart);
                    // Clearing first keeps a reused entry from also calling a previous setting's
                    // callback.
                    tggl.onValueChanged.RemoveAllListeners();
                    tggl.onValueChanged.AddListener(value =>
                    {
                        RuntimeManager.PlayOneShot(AudioController.UISoundsDictionary[UISounds.gameOnValueChanged]);
                        settings.setToggle?.Invoke(value);
                    });

                    break;
                case WorkspaceSettings.SettingType.slider:
                    Slider sldr = slider.GetComponentInChildren<Slider>();
                    DisplaySliderValue(settings.currentSlideValue);
                    // The range is set before the value, because Slider clamps its value to the
                    // current min and max.
                    sldr.minValue = settings.minSlideValue;
                    sldr.maxValue = settings.maxSlideValue;
                    sldr.SetValueWithoutNotify(settings.currentSlideValue);
                    sldr.onValueChanged.RemoveAllListeners();
                    sldr.onValueChanged.AddListener(value =>
                    {
                        RuntimeManager.PlayOneShot(AudioController.UISoundsDictionary[UISounds.gameOnValueChanged]);
                        settings.setSlider?.Invoke(value);
                    });
                    sldr.onValueChanged.AddListener(DisplaySliderValue);
                    break;
            }
        }

        private void DisplaySliderValue(float value)
        {
            // Prints one decimal in the current culture; for example, 7 becomes 7.0.
            sliderValue.text = value.ToString("F1");
        }

        private void EnableDisplayType(WorkspaceSettings.SettingType type)
        {
            // The space type hides both the name and the widget group, which leaves an empty row.
            settingsType.SetActive(type == WorkspaceSettings.SettingType.toggle || type == WorkspaceSettings.SettingType.slider);
            settingName.gameObject.SetActive(type != WorkspaceSettings.SettingType.space);
            toggle.SetActive(type == WorkspaceSettings.SettingType.toggle);
            slider.SetActive(type == WorkspaceSettings.SettingType.slider);
        }

        /// <summary>
        /// Matches against the displayed, already translated name, not against a localization key.
        /// </summary>
        public bool IdentifyByLocKey(string translatedText)
        {
            Debug.Log("Trying to identify workspace settings display: " + translatedText + " vs " + settingName.text + ".");
            return settingName.text == translatedText;
        }

        public void ToggleTheToggle(bool b)
        {
            // Assigning isOn fires onValueChanged when the value changes, so this plays the sound
            // and calls setToggle, unlike the load in ShowSetting.
            toggle.GetComponentInChildren<Toggle>().isOn = b;
        }
    }
}
