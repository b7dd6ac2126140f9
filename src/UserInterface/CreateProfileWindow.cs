/*
 * Lets the player type a name for a new save profile. Characters that are invalid in file names
 * are dropped as they are typed, and the full name is checked again on confirm. If it passes, the
 * save manager creates the profile and the callback given to ShowWindow runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using System.IO;

namespace UserInterface
{
    public class CreateProfileWindow : UIInteractiveEmentsNavigationPanel
    {
        [SerializeField]
        TMP_InputField profileNameInput;

        [SerializeField]
        int minNameLenght = 5;

        System.Action onCreateProfile;

        /// <summary>
        /// The invalid set starts as the operating system's invalid file-name characters. In Awake
        /// it is extended with space, period and comma, so names never contain them.
        /// </summary>
        List<char> invalidProfileChars = new List<char>(Path.GetInvalidFileNameChars());

        public override void Awake()
        {
            base.Awake();

            profileNameInput.onSubmit.AddListener((value) =>
            {
                ConfirmProfileAndStartGame();
            });

            // In TextMeshPro, returning '\0' from onValidateInput rejects the typed character,
            // which is how ValidateName filters keystrokes.
            profileNameInput.onValidateInput += delegate (string input, int charIndex, char addedChar) { return ValidateName(addedChar); };
            invalidProfileChars.Add(' ', '.', ',');
            Debug.Log(invalidProfileChars.ToStringElements());
        }

        public void ShowWindow(System.Action onCreate)
        {
            profileNameInput.text = SteamManager.PLAYER_VALID_FILE_NAME;
            onCreateProfile = onCreate;
            gameObject.SetActive(true);
        }

        public void ConfirmProfileAndStartGame()
        {
            // The checks run in order: existing name, then length, then characters. The first one
            // that fails shows its localized message and stops, so the callback runs only for a
            // name that passes all three.
            if(SaveLoadManager.INSTANCE.ProfileNameExists(profileNameInput.text))
            {
                ManageEvents.ShowMenuInformationWindow.Invoke(new LocalizeConfig("MAIN_MENU_UI/L_PROFILE_NAME_EXIST"), null);
                return;
            }

            // With the default minimum of 5, "abcd" is rejected and "abcde" passes this check.
            if (profileNameInput.text.Length < minNameLenght)
            {
                ManageEvents.ShowMenuInformationWindow.Invoke(new LocalizeConfig("MAIN_MENU_UI/L_PROFILE_NAME_TO_SHORT"), null);
                return;
            }

            // Text assigned in code, as in ShowWindow, is checked here character by character as
            // well as by the typing filter.
            for (int i = 0; i < profileNameInput.text.Length; i++)
            {
                if (invalidProfileChars.Contains(profileNameInput.text[i]))
                {
                    ManageEvents.ShowMenuInformationWindow.Invoke(new LocalizeConfig("MAIN_MENU_UI/L_PROFILE_NAME_INVALID"), null);
                    return;
                }
            }

            SaveLoadManager.INSTANCE.CreateProfile(profileNameInput.text);
            onCreateProfile?.Invoke();
        }

        char ValidateName(char charToValidate)
        {
            if (invalidProfileChars.Contains(charToValidate))
            {
                charToValidate = '\0';
            }

            return charToValidate;
        }
    }
}
