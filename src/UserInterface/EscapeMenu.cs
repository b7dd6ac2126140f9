/*
 * Handles escape menu actions: saving, optional save on quit, the exploded mode setting, a stats
 * reset and adding money. It also feeds a developer error panel. While enabled, it listens to
 * Unity's log and keeps the last three errors or exceptions. When Settings.IS_DEVELOPER is set,
 * F11 toggles the menu, and while the menu is open the panel is refreshed every frame with the
 * player's blocked-transition text followed by those errors.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace UserInterface
{
    internal class EscapeMenu : MonoBehaviour
    {
        public GameObject ParentOfESCMenu;
        [SerializeField]
		private Text LastErrorText;
        private List<string> lastErrors;

        public void OnEnable()
        {
            // Logs are collected only while the component is enabled. Awake runs before the first
            // OnEnable, so lastErrors exists before any message arrives.
            Application.logMessageReceived += this.HandleLog;
        }

        public void OnDisable()
        {
            Application.logMessageReceived -= this.HandleLog;
        }

		private void Awake()
		{
            lastErrors = new List<string>(3);
		}

		public void HandleLog(string logString, string stackTrace, LogType type)
        {
            if (type == LogType.Exception || type == LogType.Error)
            {
                // Caps the list at three by dropping the oldest before adding, so a fourth error
                // evicts the first.
                if (this.lastErrors.Count > 2)
                {
                    this.lastErrors.RemoveAt(0);
                }
                this.lastErrors.Add(logString);
                if(LastErrorText)
                    this.LastErrorText.text = lastErrors.ToStringElements();
            }
        }

        public void UserRequestQuit(bool saveGame)
        {
            Debug.Log($"User requested application quit, with save game: {saveGame}");
            if (saveGame)
                SaveLoadManager.INSTANCE.ManualSave();
        }

        public void UserRequestManualSave()
        {
            SaveLoadManager.INSTANCE.ManualSave();
        }
        public void UserChangeExploadedEnabled(bool exploadedEnabled)
		{
            Settings.IS_EXPLOADED_MODE_ENABLED = exploadedEnabled;
		}
        
        public void UserRequestResetSteamStatsAndAchievs()
        {
            SteamManager.RESET_STATS(true);
        }

        public void AddMoney()
        {
            Player.INSTANCE.Money += 1000;
        }

        private void OnRequest() => this.ParentOfESCMenu.SetActive(!this.ParentOfESCMenu.activeSelf);

        private void Update()
        {
			if (Settings.IS_DEVELOPER)
			{
                if (Input.GetKeyDown(KeyCode.F11))
                    OnRequest();
                if (ParentOfESCMenu.activeSelf && LastErrorText)
                    this.LastErrorText.text = Player.INSTANCE.blockedTransitionsVerbose + "\n" + lastErrors.ToStringElements();
            }
        }
    }
}
