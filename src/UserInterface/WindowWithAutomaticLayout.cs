/*
 * Sizes a window to its stacked content by hand: the height is the sum of the active elements and
 * the non-empty scroll views, plus the layout group's spacing and padding. Opening can hide the
 * window with alpha 0. The deferred Recalculate and Reload coroutines wait for end of frame before
 * measuring or re-toggling, then make the window visible again. A window marked StayVisible
 * ignores DisableIfNeeded.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    /// <summary>
    ///     This window allows to have easier access to the layout groups parent.
    ///     All elements inside a single group will be resized accordingly.
    /// </summary>
    public class WindowWithAutomaticLayout : MonoBehaviour
    {
        [SerializeField] private CanvasGroup visibility = null;
        [SerializeField] private GameObject window = null;
        [SerializeField] private RectTransform resizableWindow = null;
        [SerializeField] private RectTransform resizableWindowParent = null;
        [SerializeField] private ScrollResizer[] scrollsResizers = null;
        [SerializeField] private RectTransform[] uiElements = null;
        [SerializeField] private VerticalLayoutGroup windowLayoutGroup = null;
        [SerializeField] private bool overrideLayoutValues = true;

        private Coroutine currentCoroutine = null;

        public bool IsInCouroutine { get => currentCoroutine != null; }
        public bool StayVisible { get; private set; }

        //singleRefresh means the window is made to refresh
        public void OpenWindow(bool singleRefresh = true)
        {
            // Alpha is 0 when singleRefresh is true or the window was inactive; it stays at 1 only
            // when singleRefresh is false and the window is already active.
            visibility.alpha = singleRefresh || !gameObject.activeSelf ? 0 : 1; //don't show the window until it is resized
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
        }

        public void OpenWindowInstant()
        {
            visibility.alpha = 1;
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
        }

        public void OverrideVisibility()
        {
            StayVisible = true;
        }

        /// <summary>
        /// Once OverrideVisibility has been called, nothing here clears StayVisible, so the window
        /// keeps its state; otherwise it stays active only if it is windowToEnable itself.
        /// </summary>
        public void DisableIfNeeded(GameObject windowToEnable)
        {
            if (StayVisible)
            {
                return;
            }
            gameObject.SetActive(gameObject == windowToEnable);
        }

        public IEnumerator ReloadWindow()
        {
            // When another coroutine is tracked, this waits a single frame before going on; it
            // does not wait for that coroutine to end.
            if (currentCoroutine != null)
            {
                yield return null;
            }
            currentCoroutine = null;
            StartCoroutine(Reload());
        }

        private IEnumerator Reload()
        {
            // Toggles the window off and on twice, one end of frame apart, before making it
            // visible.
            yield return new WaitForEndOfFrame();
            window.SetActive(false);
            yield return new WaitForEndOfFrame();
            window.SetActive(true);
            yield return new WaitForEndOfFrame();
            window.SetActive(false);
            yield return new WaitForEndOfFrame();
            window.SetActive(true);
            visibility.alpha = 1;
            currentCoroutine = null;
        }

        public IEnumerator RecalculateWindowSize()
        {
            if (currentCoroutine != null)
            {
                yield return null;
            }
            currentCoroutine = null;
            currentCoroutine = StartCoroutine(Recalculate());
        }

        private IEnumerator Recalculate()
        {
            // Waits for two ends of frame before measuring, which gives layout updates time to
            // apply to the measured sizes.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            RecalculateWindow();
            currentCoroutine = null;
        }

        public void RecalculateWindow()
        {
            float windowSizeY = 0f;
            int spacingsMade = 0;
            int spacingsMadeInScrolls = 0;

            for (int i = 0; i < scrollsResizers.Length; i++)
            {
                // Only scroll views that report a positive height count toward the sum and the
                // spacing.
                float scrollHeight = scrollsResizers[i].UpdateScrollView().y;
                if (scrollHeight > 0f)
                {
                    windowSizeY += scrollHeight;
                    spacingsMadeInScrolls++;
                }
            }
            for (int i = 0; i < uiElements.Length; i++)
            {
                if (uiElements[i].gameObject.activeSelf)
                {
                    windowSizeY += uiElements[i].sizeDelta.y;
                    spacingsMade++;
                }
            }
            // Example: active elements of 100 and 40, one scroll of 200, spacing 10 and padding 5
            // and 5 give 340 + 10 × 2 + 10 = 370.
            if(uiElements.Length != 0 || scrollsResizers.Length != 0)
            {
                windowSizeY += windowLayoutGroup.spacing * (spacingsMade + spacingsMadeInScrolls - 1) +
                                windowLayoutGroup.padding.top + windowLayoutGroup.padding.bottom;
            }
            // Only the height changes; the width is kept from the current sizeDelta.
            Vector2 size = resizableWindow.sizeDelta;
            size.y = windowSizeY;
            resizableWindow.sizeDelta = size;
            if (resizableWindowParent != null)
            {
                resizableWindowParent.sizeDelta = size; //set this to calculate the hover area
            }

            visibility.alpha = 1;
        }

        public void SetLayoutValues(int paddingTop, int paddingBottom, int spacing)
        {
            // Ignored when overrideLayoutValues is off, which leaves the layout group's own values
            // in place.
            if (overrideLayoutValues)
            {
                windowLayoutGroup.padding.top = paddingTop;
                windowLayoutGroup.padding.bottom = paddingBottom;
                windowLayoutGroup.spacing = spacing;
            }
        }

        public void EnableWindowRaycast(bool enable)
        {
            visibility.blocksRaycasts = enable;
        }

    }
}
