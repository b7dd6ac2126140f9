/*
 * Builds the configuration chooser for the current quest's gun. ShowConfigurationWindow fills one
 * pooled button per template configuration, gives each a state and previews the mounted one. A
 * button pick runs SelectConfig, which refreshes the name, description, stat differences and mount
 * button. The mounted config, the last selected config, its state and the owned flag live in
 * fields set while showing and read by later clicks. ConfirmSelectedConfig hands the mounted and
 * selected configs to the assembly table.
 */
using System.Collections;
using System.Collections.Generic;
using static TemplGun;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Workspaces;

namespace UserInterface
{
    public class GunConfigurationWindow : WindowWithAutomaticLayout
    {
        [SerializeField]
        private TextMeshProUGUI gunConfigName = null;

        [SerializeField]
        private TextMeshProUGUI gunConfigDescription = null;

        [SerializeField]
        private Button btnMount = null;

        [SerializeField]
        private I2.Loc.Localize btnMountText = null;

        [SerializeField]
        private GameObject configButton = null;
        [SerializeField]
        private RectTransform configButtonsContainer = null;

        [SerializeField]
        private GunStatisticsWindow statisticsWindow = null;

        public void ShowConfigurationWindow()
	{
            OpenWindow(true);
            Quest quest = Quest.CURRENT_QUEST;

            // The pool is created on the first showing and reused afterwards; all its buttons are
            // turned off before refilling.
            if (selectionButtons == null)
            {
                selectionButtons = new ComponentPool<GunConfigurationSelectionButton>(configButton);
            }
            selectionButtons.SetPooledActive(false);

            currentGun = null;
            currentGun = quest.mGun;

            isGunOwned = quest.IsOwnedGun;

            TemplGun template = currentGun.mTemplate;

            currentConfig = null;
            currentConfig = template.Configurations[currentGun.CurrentConfig];
            for (int i = 0; i < template.Configurations.Count; i++)
            {
                GunConfigurationSelectionButton obj = selectionButtons.GetObj(configButtonsContainer);
                // An owned gun marks every config Available, while a quest gun marks only
                // DesiredSubConfigIndex Required and leaves the rest Blocked. The mounted index
                // then overrides either to Current. Example: a quest gun with desired 2 and
                // current 0 gets Current, Blocked, Required.
                ConfigState state = ConfigState.Blocked;
                
                if (isGunOwned)
                {
                    state = ConfigState.Available;
                }
                else if (i == quest.DesiredSubConfigIndex)
                {
                    state = ConfigState.Required;
                }
                if (i == currentGun.CurrentConfig)
                {
                    state = ConfigState.Current;

                    // The preview starts on the mounted config; SelectConfig deselects the pooled
                    // buttons here, and SetConfigButton then outlines this one as Current.
                    SelectConfig(currentConfig, state);
                }
                
                obj.SetConfigButton(template.Configurations[i], state, SelectConfig, isGunOwned);
            }

            statisticsWindow.ShowGunStatistics(currentGun, false, true);
            statisticsWindow.ShowStatisticsForConfig();

            // The window layout is reloaded only after the statistics window reports that its
            // coroutine has finished.
            StartCoroutine(WaitForStats());
        }

        private IEnumerator WaitForStats()
        {
            while (statisticsWindow.IsInCouroutine)
            {
                yield return null;
            }

            StartCoroutine(ReloadWindow());
        }

        private void UpdateConfigWindow(ConfigForGun config)
        {
            selectedConfig = null;
            selectedConfig = config;

            gunConfigName.text = config.Name;
            gunConfigDescription.text = config.Description;

            statisticsWindow.UpdateStatistics(config);
            
            // The mount button shows for any owned gun, or for an Available or Required pick; a
            // quest gun's Current or Blocked pick hides it.
            btnMount.gameObject.SetActive(isGunOwned || currentConfigState == ConfigState.Available || currentConfigState == ConfigState.Required);
            // The label reads OK only when an owned gun's mounted config is picked; every other
            // visible case asks to mount.
            btnMountText.SetTerm(isGunOwned && currentConfigState == ConfigState.Current ? "GAME_UI/B_OK" : "GAME_UI/B_CONFIG_WINDOW_MOUNT");
        }

        private ComponentPool<GunConfigurationSelectionButton> selectionButtons = default(ComponentPool<GunConfigurationSelectionButton>);
        private ConfigForGun selectedConfig = null;
        private ConfigForGun currentConfig = null;
        private ConfigState currentConfigState = ConfigState.Available;
        private Gun currentGun = null;
        private bool isGunOwned = false;

        /// <summary>
        /// The state is stored first because UpdateConfigWindow reads currentConfigState to set the
        /// mount button.
        /// </summary>
        private void SelectConfig(ConfigForGun config, ConfigState state)
        {
            currentConfigState = state;

            for (int i = 0; i < selectionButtons.Pooled.Count; i++)
            {
                selectionButtons.Pooled[i].Deselect();
            }
            UpdateConfigWindow(config);
        }

        public void ConfirmSelectedConfig()
        {
            // currentConfig stays the config mounted at showing time, while selectedConfig is the
            // last one picked.
            AssemblyTable.INSTANCE.GunConfigChosen(currentConfig, selectedConfig);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// A quest gun leaves the workspace outright, while an owned gun exits through the assembly
        /// table's configuration manager.
        /// </summary>
        public void LeaveConfiguration()
        {
            if (!Quest.CURRENT_QUEST.IsOwnedGun)
            {
                Player.CURRENT_WORKSPACE.Leave(null);
                return;
            }

            AssemblyTable.INSTANCE.QuitConfirationManager();
        }
    }
}
