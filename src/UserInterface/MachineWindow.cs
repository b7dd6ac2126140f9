/*
 * Opens a machine's operation menu. ShowMachineWindow fills the header, reuses pooled selectors
 * for each operation and wires each operation to close the window. A coroutine then sizes the
 * scroll view one frame later, reveals the window and requests navigation. The window is kept
 * active but transparent until that sizing finishes, so the unsized layout is never seen.
 * EnableWindow toggles map pins opposite to the window, and LeaveMachine hides the window and
 * reports that the user left the table for the current quest.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Workspaces;

namespace UserInterface
{
    public class MachineWindow : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI machineName = null;
        [SerializeField] private Image machineIcon = null;
        [SerializeField] private GameObject operationSelectorPrefab = null;
        [SerializeField] private RectTransform operationSelectorsParent = null;
        [SerializeField] private RectTransform operationSelectorsScrollView = null;
        [SerializeField] private CanvasGroup visibility = null;
        [SerializeField] private GameObject partsWarning = null;

        private ComponentPool<MachineOperationSelector> selectorsPool = null;

        // max width in pixels
        private float maxSelectorsViewWidth = 3172f;

        public void ShowMachineWindow(MachineOperations machineData, 
            List<MachineOperationData> operationsData, bool showPartsCreationWarning)
        {
            // The object is made active but transparent so the layout can be built and the
            // coroutine started without the wrong size being visible, since coroutines need an
            // active object.
            visibility.alpha = 0f;
            gameObject.SetActive(true);

            machineName.text = machineData.MachineName;
            machineIcon.sprite = machineData.machineIcon;

            if (selectorsPool == null)
            {
                // The pool is created once, on first use, and reused on later openings.
                selectorsPool = new ComponentPool<MachineOperationSelector>(operationSelectorPrefab);
            }

            // Hides selectors left from a previous opening; GetObj below reactivates one for each
            // operation.
            selectorsPool.SetPooledActive(false);

            for (int i = 0; i < operationsData.Count; i++)
            {
                // Picking any operation closes the window.
                operationsData[i].operationAction +=
                    delegate
                    {
                        gameObject.SetActive(false);
                    };

                selectorsPool.GetObj(operationSelectorsParent).SetSelector(operationsData[i]);
            }

            partsWarning.SetActive(showPartsCreationWarning);

            StartCoroutine(SetSelectorsViewSize());
        }

        private IEnumerator SetSelectorsViewSize()
        {
            // wait until next frame
            yield return null;

            Canvas.ForceUpdateCanvases();
            Vector2 size = operationSelectorsScrollView.sizeDelta;
            // The width follows the content but is capped: content 1200 px wide gives 1200, and
            // content 4000 px wide gives 3172.
            size.x = Mathf.Clamp(operationSelectorsParent.sizeDelta.x, 0f, maxSelectorsViewWidth);
            operationSelectorsScrollView.sizeDelta = size;

            // re-enable the window now with the correct view size
            EnableWindow(true);
            RequestNavigation();
        }

        private void RequestNavigation()
        {
            NavigationRequest navigationRequest = new NavigationRequest();

            // The navigation request stays alive only while this window is active.
            navigationRequest.KeepAlive = delegate () { return gameObject.activeSelf; };
            navigationRequest.Priority = 2100;

            navigationRequest.KeyDescriptions.Add(KeyDisplayData.CANCEL);

            ManageEvents.RequestNavigation.Invoke(navigationRequest);
        }

        public void LeaveMachine()
        {
            EnableWindow(false);
            ManageEvents.OnUserLeftTable.Invoke(Quest.CURRENT_QUEST);
        }

        private void EnableWindow(bool enable)
        {
            // Pins are enabled exactly when the window is hidden and disabled while it is shown.
            ManageEvents.EnablePins.Invoke(!enable);

            // make sure the window can't be seen before the scroll view size is calculated
            gameObject.SetActive(enable);
            visibility.alpha = enable ? 1 : 0;
        }
    }
}
