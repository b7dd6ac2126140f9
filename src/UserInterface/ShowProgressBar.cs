/*
 * Shows a cursor progress bar, or a tool icon with a progress fill, in response to ManageEvents
 * requests. Awake subscribes to either the icon events or the standard bar event, depending on
 * progressIcon. OnProgress handles every request: it tracks the request reason and an optional
 * keep condition. HideProgressBar either hides the bar fully or hides only the fill. Update polls
 * the keep condition, hiding fully when it fails and restoring a kept bar after a hide that left
 * the condition in place.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    internal class ShowProgressBar : MonoBehaviour
    {
        public bool DEBUG = true;
        private string lastBarRequest = "";
        private bool isHidden = true;

        [SerializeField]
        private GameObject progressBarParent;
        [SerializeField]
        private Image icon;
        [SerializeField]
        private Image progressBar;
        [SerializeField]
        private Transform cursorParent;
        [SerializeField]
        private CanvasGroup visibility;
        [SerializeField]
        private bool progressIcon;

        private Func<bool> keepProgressBar;

        private bool hideIcon;

        private void Awake()
        {
            // Missing references disable the component before any event subscription is made.
            if (progressBar == null || progressBarParent == null)
            {
                Debug.Log($"{this} doesn't have dependancies!");
                enabled = false;
                return;
            }

            if (progressIcon)
            {
                ManageEvents.ShowProgressIcon.AddListener(OnIconProgress);
                ManageEvents.ReserveToolIconCursor.AddListener(SetIconCursorForTool);
            }
            else
            {
                ManageEvents.ShowProgressBar.AddListener(OnStandardProgress);
            }

            ManageEvents.ResetCursorProgress.AddListener(ResetProgress);
            ManageEvents.EnableUiVisibility.AddListener(EnableVisibility);
            ManageEvents.ResetCursorReservations.AddListener(ResetProgressBar);

            ManageEvents.UIFeatureUpdatesEvent.AddListener(OnFeatureUpdates);
        }

        private void OnFeatureUpdates()
        {
            // Hides fully but keeps the keep condition, so Update restores the bar in the next
            // frame if the condition still holds.
            HideProgressBar(true, true);
        }

        private void OnDestroy()
        {
            ManageEvents.ShowProgressIcon.RemoveListener(OnIconProgress);
            ManageEvents.ReserveToolIconCursor.RemoveListener(SetIconCursorForTool);
            ManageEvents.ShowProgressBar.RemoveListener(OnStandardProgress);
            ManageEvents.ResetCursorProgress.RemoveListener(ResetProgress);
            ManageEvents.EnableUiVisibility.RemoveListener(EnableVisibility);
            ManageEvents.ResetCursorReservations.RemoveListener(ResetProgressBar);
            ManageEvents.UIFeatureUpdatesEvent.RemoveListener(OnFeatureUpdates);
        }

        private void Update()
        {
            if (keepProgressBar != null)
            {
                if (!keepProgressBar())
                {
                    if (DEBUG) { Debug.Log("Hiding progress bar, condition no longer supported."); }
                    HideProgressBar(true);
                }

                // After a full hide that kept the condition, this partial hide sets isHidden to
                // false and reactivates the parent, since the condition is still set.
                if (isHidden && !progressBarParent.activeSelf)
                {
                    HideProgressBar(false);
                }
            }
        }

        private void OnStandardProgress(float progressValue, string reason, Func<bool> keep)
        {
            // Standard bars hide fully on completion; icon requests pass false, so only the fill
            // hides.
            hideIcon = true;
            OnProgress(progressValue, reason, keep);
        }

        private void OnProgress(float progressValue, string reason, Func<bool> keep)
        {
            // Requests are ignored while the cursor is over UI.
            if (UiScan.IsCursorOnUI())
            {
                return;
            }

            if (DEBUG) { Debug.Log($"Show progress bar for: {reason} value: {progressValue}"); }

            progressBarParent.SetActive(true);
            progressBar.enabled = true;

            bool newBarRequest = false;

            // Only a change of reason replaces the keep condition; repeated reports with the same
            // reason keep the first one.
            if (lastBarRequest != reason)
            {
                newBarRequest = true;
                lastBarRequest = reason;
                keepProgressBar = keep;
            }

            // Reset progressbar
            if (progressValue < 0f)
            {
                HideProgressBar(hideIcon);
                return;
            }

            // Hide progressbar
            if (progressValue >= 1f)
            {
                progressBar.fillAmount = progressValue;
                HideProgressBar(hideIcon);
                return;
            }

            // Prevent increasing progressbar from a previous value.
            if (newBarRequest)
            {
                // A new reason starts at zero fill: a first report of 0.6 shows an empty bar, and
                // the next report of 0.6 fills it to 60%.
                progressBar.fillAmount = 0;
                return;
            }

            progressBar.fillAmount = progressValue;
        }

        private void OnIconProgress(float progressValue, string reason)
        {
            hideIcon = false;
            // Passes the current condition along, so icon progress never replaces it.
            OnProgress(progressValue, reason, keepProgressBar);
        }

        // Reserving cursor for getting things
        private void SetIconCursorForTool(CursorReservation reservation, string reason)
        {
            hideIcon = false;

            icon.sprite = reservation.mCursorSprite;
            progressBar.sprite = reservation.mCursorIcon;

            // The icon is offset from the cursor parent's position by the reservation hotspot.
            transform.position = cursorParent.position - (Vector3)reservation.mHotspot;
            // A zero report activates the bar and, for a new reason, installs KeepWhile as the
            // keep condition.
            OnProgress(0f, reason, reservation.KeepWhile);
        }

        private void HideProgressBar(bool fullHide, bool keep = false)
        {
            isHidden = fullHide;

            if (fullHide)
            {
                lastBarRequest = "";

                if (!keep)
                {
                    keepProgressBar = null;
                }

                progressBarParent.SetActive(false);
                return;
            }

            // A partial hide only removes the fill, and puts it back when a keep condition is set.
            progressBar.enabled = false;

            if (keepProgressBar != null)
            {
                progressBarParent.SetActive(true);
                progressBar.enabled = true;
            }
        }

        private void EnableVisibility(bool enabled, bool include)
        {
            // Only the first flag is read.
            visibility.alpha = enabled ? 1 : 0;
        }

        private void ResetProgress()
        {
            progressBar.fillAmount = 0f;
        }

        private void ResetProgressBar()
        {
            ResetProgress();
            HideProgressBar(true);
        }
    }
}
