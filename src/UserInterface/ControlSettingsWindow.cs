/*
 * Builds the key-binding list each time the window opens. One row is pooled for each direction
 * (positive and negative) of every keyboard axis in RedefinableKeys. Consecutive rows are linked
 * for up and down navigation, and each row opens the key-change window. IsKeyUsed and IsAxisUsed
 * search the built rows, so they reflect only what was bound when the window was last enabled.
 */
using UnityEngine;
using Controllers;

namespace UserInterface
{
    public class ControlSettingsWindow: SettingsSection
    {
        public InputKeyChangeWindow changeWindow;
        public GameObject bottomBar;

        protected override void OnEnable()
        {
            // The old rows are cleared before rebuilding, so reopening the window does not add
            // duplicate rows.
            ClearSettingsPool();
            selectionInfo.gameObject.SetActive(false);
            settingsSelections.Clear();

            for (int i = 0; i < RedefinableKeys.INSTANCE.KeyboardAxes.Count; i++)
            {
                SetInputKey(RedefinableKeys.INSTANCE.KeyboardAxes[i].Positive1, RedefinableKeys.INSTANCE.KeyboardAxes[i].Positive2);
                SetInputKey(RedefinableKeys.INSTANCE.KeyboardAxes[i].Negative1, RedefinableKeys.INSTANCE.KeyboardAxes[i].Negative2);
            }

            changeWindow.gameObject.SetActive(false);
            // base.OnEnable runs last, after settingsSelections is filled.
            base.OnEnable();
        }

        void SetInputKey(InputAxis.InputMethod defaultInput, InputAxis.InputMethod alternativeInput)
        {
            // A row is made only if at least one of the two inputs is an axis or a key other than
            // None. For example, W with an empty alternative gives a row, while two None keys give
            // none.
            if (defaultInput.IsAxis || alternativeInput.IsAxis || (defaultInput.IsKey && (defaultInput.Key != KeyCode.None) || (alternativeInput.IsKey && (alternativeInput.Key != KeyCode.None))))
            {
                SettingsSelection selection = GenerateSettingSelection();
                selection.SetSelection(this, defaultInput, alternativeInput, ShowInputKeyChangeWindow);

                if (settingsSelections.Count > 0)
                {
                    // The new row is linked to the current last row in both directions before it
                    // is added, so the list forms a chain with nothing above the first row or
                    // below the last.
                    settingsSelections[settingsSelections.Count - 1].SetNavigation(settingsSelections[settingsSelections.Count - 1], selection, UnityEngine.EventSystems.MoveDirection.Down);
                    selection.SetNavigation(selection, settingsSelections[settingsSelections.Count - 1], UnityEngine.EventSystems.MoveDirection.Up);
                }

                settingsSelections.Add(selection);
            }
        }

        void ShowInputKeyChangeWindow(InputKeySelector keySelector)
        {
            // The bottom bar is hidden while the change window is open. Closing it runs this
            // callback, which shows the bar again and resets the row's chosen input.
            changeWindow.ShowChangeWindow(keySelector, () => 
            {
                bottomBar.SetActive(true);
                keySelector.ResetChosenInput();
            });

            bottomBar.SetActive(false);
        }

        public bool IsKeyUsed(KeyCode key, out InputAxis.InputMethod method)
        {
            // The first row that reports the key wins, and its input method is returned through
            // method.
            for (int i = 0; i < settingsSelections.Count; i++)
            {
                if (settingsSelections[i].IsKeyUsed(key, out method))
                {
                    return true;
                }
            }
            // When no row matches, method is null and the result is false.
            method = null;
            return false;
        }

        public bool IsAxisUsed(string axisName, float axisValue, out InputAxis.InputMethod method)
        {
            for (int i = 0; i < settingsSelections.Count; i++)
            {
                if (settingsSelections[i].IsAxisUsed(axisName, axisValue, out method))
                {
                    return true;
                }
            }
            method = null;
            return false;
        }
    }
}
