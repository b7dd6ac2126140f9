/*
 * Configures the leave and finish buttons shown while working at a workspace. With a finish
 * action, it shows the gun layout with finish and leave-for-now buttons; without one, it shows the
 * parts layout with a single leave button. Global events can also hide the panel's content or
 * toggle the finish button.
 */
using FMODUnity;
using System;
using UnityEngine;
using UnityEngine.UI;
using Workspaces;

namespace UserInterface
{
    public class WorkspaceFinishingButtons : MonoBehaviour
    {
        [SerializeField] private GameObject workspaceWithGun = null;
        [SerializeField] private GameObject workspaceWithParts = null;

        [SerializeField] private Button btnFinish = null;
        [SerializeField] private Button btnLeaveForNow = null;
        [SerializeField] private Button btnLeave = null;

        [SerializeField] private CanvasGroup visibility = null;

        private void Awake()
        {
            ManageEvents.SetWorkspacesButtonsVisibility.AddListener(SetButtonsVisibility);
            ManageEvents.EnableFinishWorkButton.AddListener(enable => btnFinish.gameObject.SetActive(enable));
        }

        public void SetButtons(bool finishActive, Action leave, Action finish)
        {
            // With neither action, the panel hides and nothing else changes.
            if (leave == null && finish == null)
            {
                gameObject.SetActive(false);
                return;
            }
            workspaceWithGun.SetActive(finish != null);
            workspaceWithParts.SetActive(finish == null);
            
            if (finish != null)
            {
                SetButton(btnFinish, finish);
                SetButton(btnLeaveForNow, leave);
                btnFinish.gameObject.SetActive(finishActive);
            }
            else
            {
                SetButton(btnLeave, leave);
            }
            
            SetButtonsVisibility(true);
            
            gameObject.SetActive(true);
        }

        private void SetButton(Button btn, Action action)
        {
            // Old listeners are removed first, so reusing the buttons never stacks handlers from
            // earlier calls.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() => action());
        }

        private void SetButtonsVisibility(bool visible)
        {
            visibility.interactable = visible;
            // Hides by alpha and interactability only; the object stays active.
            visibility.alpha = visible ? 1 : 0;
        }
    }
}
