/*
 * Fills the language dropdown with the languages known to the localization manager and switches
 * the game language when the player picks one. The languages list is read once in Awake and shared
 * by the dropdown, the change callback and the reset, so a dropdown index is an index into that
 * list. Each enable rebinds the callback with the current language preselected.
 */
using I2.Loc;
using System.Collections.Generic;

namespace UserInterface
{
    /// <summary>Settings for game.</summary>
    public class GameSettingsWindow : SettingsSection
    {
        private List<string> languages = new List<string>();

        /// <summary>Update settings data with available languages.</summary>
        public override void Awake()
        {
            base.Awake();
            UpdateSettingsData();
        }
        /// <summary>Reset all settings functionality.</summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            SetSettingsFunctionality();
        }
        /// <summary> Updates settings data with languages array</summary>
        private void UpdateSettingsData()
        {
            for (int i = 0; i < settingsToGenerate.Count; ++i)
            {
                List<string> options = new List<string>();
                if (settingsToGenerate[i].settingType == SettingType.languages)
                {
                    // Keeps the fetched list, because ChangeLanguage maps dropdown indices back
                    // through it.
                    languages = LocalizationManager.GetAllLanguages(true);
                    for (int j = 0; j < languages.Count; ++j)
                    {
                        options.Add(languages[j]);
                    }
                    settingsToGenerate[i].UpdateDropdownOptions(options);
                }
            }
        }
        /// <summary>Set callback on language dropdown value change for settings selection.</summary>
        private void SetSettingsFunctionality()
        {
            for (int i = 0; i < settingsToGenerate.Count; ++i)
                if (settingsToGenerate[i].settingType == SettingType.languages)
                    GetSelectionOfType(SettingType.languages)?.SetDropdownValueChange(ChangeLanguage, languages.IndexOf(LocalizationManager.CurrentLanguage));
        }
        /// <summary> Set language </summary>
        private void ChangeLanguage(int index)
        {
            LocalizationManager.CurrentLanguage = languages[index];
            // The stored setting is the index, not the language name.
            Settings.LANGUAGE_.SetValue(index);
            // In game, focus stays on the language selection and a localized notice about the
            // change is shown.
            if (Player.INSTANCE.currentMenuType != MenuType.mainMenu)
            {
                SetLastSelected(GetSelectionOfType(SettingType.languages));
                ManageEvents.ShowMenuInformationWindow.Invoke(new LocalizeConfig("MAIN_MENU_UI/L_LANGUAGE_CHANGED_IN_GAME"), null);
            }
        }
        /// <summary>Go to default values in settings selection.</summary>
        public override void ResetSettings()
        {
            base.ResetSettings();
            settingsWindow.ResetLanguage();
            // Rebinds the dropdown so it shows the language that remains after the reset.
            GetSelectionOfType(SettingType.languages)?.SetDropdownValueChange(ChangeLanguage, languages.IndexOf(LocalizationManager.CurrentLanguage));
        }
    }
}
