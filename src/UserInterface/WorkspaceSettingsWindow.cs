/*
 * Builds one pooled settings entry per WorkspaceSettings item and shows the list; a null or empty
 * list hides this object instead. The overloads without a list only show, hide or flip the
 * separate settingsWindow object.
 */
using System.Collections.Generic;
using UnityEngine;
using Workspaces;

namespace UserInterface
{
    public class WorkspaceSettingsWindow : MonoBehaviour
    {
        [SerializeField] private GameObject settingsWindow = null;
        [SerializeField] private GameObject settingEntryPrefab = null;
        [SerializeField] private RectTransform settingsContainer = null;

        private ComponentPool<WorspaceSettingsDisplay> settingDisplaysPool;
        private List<WorkspaceSettings> currentWorkspaceSettings = new List<WorkspaceSettings>();

        public void ShowSettings(List<WorkspaceSettings> settings)
        {
            if (settings == null || settings.Count == 0)
            {
                gameObject.SetActive(false);
                return;
            }
            if (settingDisplaysPool == null)
            {
                // Created lazily on first use; later calls deactivate all pooled entries before
                // requesting one per setting.
                settingDisplaysPool = new ComponentPool<WorspaceSettingsDisplay>(settingEntryPrefab);
            }
            settingDisplaysPool.SetPooledActive(false);

            currentWorkspaceSettings.Clear();
            // The caller's items are copied into this component's own list before the entries are
            // built.
            currentWorkspaceSettings.AddRange(settings);
            gameObject.SetActive(true);
            for (int i = 0; i < currentWorkspaceSettings.Count; i++)
            {
                settingDisplaysPool.GetObj(settingsContainer).ShowSetting(currentWorkspaceSettings[i]);
            }
        }
        public void ShowSettings()
        {
            // Flips the current active state, so calling it twice restores it.
            settingsWindow.SetActive(!settingsWindow.activeSelf);
        }
        public void ShowSettings(bool show)
        {
            settingsWindow.SetActive(show);
        }
    }
}
