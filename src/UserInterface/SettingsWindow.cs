/*
 * Shows one settings page at a time: the main page or one of four sub-pages. Enabling the object
 * always returns to the main page, and Back hands control to the parent MainMenu found in Awake.
 * RestoreDefault resets the language and then every setting.
 */
using I2.Loc;
using UnityEngine;

namespace UserInterface
{
    public class SettingsWindow : MonoBehaviour
    {
        public GameObject mainWindow;
        public GameObject graphicSettingsWindow;
        public GameObject gameSettingsWindow;
        public GameObject controlSettingsWindow;
        public GameObject audioSettingsWindow;

        private MainMenu menu;

        private void Awake()
        {
            menu = GetComponentInParent<MainMenu>();
        }

        private void OnEnable()
        {
            OpenMainSettingsWindow();
        }

        private void OpenWindow(GameObject windowToOpen)
        {
            // Each page is compared with the target, so exactly one page is active when the target
            // is one of the five, and none when it is not.
            mainWindow.SetActive(mainWindow == windowToOpen);
            graphicSettingsWindow.SetActive(graphicSettingsWindow == windowToOpen);
            gameSettingsWindow.SetActive(gameSettingsWindow == windowToOpen);
            controlSettingsWindow.SetActive(controlSettingsWindow == windowToOpen);
            audioSettingsWindow.SetActive(audioSettingsWindow == windowToOpen);
        }

        public void OpenMainSettingsWindow()
        {
            OpenWindow(mainWindow);
        }

        public void OpenGraphicSettingsWindow()
        {
            OpenWindow(graphicSettingsWindow);
        }

        public void OpenGameSettingsWindow()
        {
            OpenWindow(gameSettingsWindow);
        }

        public void OpenControlSettingsWindow()
        {
            OpenWindow(controlSettingsWindow);
        }

        public void OpenAudioSettingsWindow()
        {
            OpenWindow(audioSettingsWindow);
        }

        public void RestoreDefault()
        {
            // The language is reset before the general reset of all settings.
            ResetLanguage();
            Settings.RESET_ALL();
        }

        public void ResetLanguage()
        {
            var allLanguages = LocalizationManager.GetAllLanguages();
            // The system language's enum name is looked up in the localization manager's language
            // list. Example: a French system gives "French"; if that name is not in the list, the
            // index is -1 and the first language is used.
            var languageIndex = allLanguages.IndexOf(Application.systemLanguage.ToString());
            if (languageIndex < 0)
            {
                languageIndex = 0;
            }
            LocalizationManager.CurrentLanguage = allLanguages[languageIndex];
        }

        public void Back()
        {
            menu.OpenMainWindow();
        }
    }
}
