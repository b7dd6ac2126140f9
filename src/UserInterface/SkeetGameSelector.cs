/*
 * Shows the name, description and image of one skeet game mode from a list filled in the
 * inspector. Whenever the selector is enabled, it returns to the first mode and resets the skeet
 * game.
 */
using System;
using I2.Loc;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using UnityEngine;
using static I2.Loc.LocalizationManager;

namespace UserInterface
{
    public class SkeetGameSelector : MonoBehaviour
    {
        public TextMeshProUGUI gameName;
        public TextMeshProUGUI gameDescription;
        public Image gameImage;

        public List<SkeetGame> skeetGamesModes;
        private string gameMode;

        private Controllers.SkeetGameController SkeetController;

        void OnEnable()
        {
            if (SkeetController == null)
            {
                // The controller singleton is fetched once and kept for later enables.
                SkeetController = Controllers.SkeetGameController.INSTANCE;
            }

            GameModeSelector(0);
            SkeetController.ResetGame();
        }

        /// <summary>
        /// mode is an index into skeetGamesModes, and a value outside the list throws. Name and
        /// description are translation keys resolved through the localization manager.
        /// </summary>
        public void GameModeSelector(int mode)
        {

            gameName.text = GetTranslation(skeetGamesModes[mode].configModeName);
            gameDescription.text = GetTranslation(skeetGamesModes[mode].configModeDescription);
            gameImage.sprite = skeetGamesModes[mode].ModeImage;
            gameMode = skeetGamesModes[mode].ModeName;
        }

        public void GameModeSelect()
        {

        }

        [Serializable]
        public class SkeetGame
        {
            public string ModeName;
            public string configModeName;
            public string configModeDescription;
            public Sprite ModeImage;
        }
    }
}
