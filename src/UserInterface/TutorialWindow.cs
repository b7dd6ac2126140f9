/*
 * Steps through a UITutorial: ShowTutorial starts at step 0, NextTutorial advances (letting the
 * tutorial skip steps) and finishes when no step is returned, and CloseTutorial ends it early. For
 * each shown step, the next button is relabeled Next or Finish, the preview highlight is fitted
 * around the step's rect or collapsed to the center, and the message and rect are passed to the
 * message window. Finishing and closing early both close and disable the tutorial and report it
 * through LogOutputHandler, with true or false respectively.
 */
using Controllers;
using FMODUnity;
using I2.Loc;
using Loggly;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class TutorialWindow : MonoBehaviour
    {
        [SerializeField] private RectTransform previewRect = null;
        [SerializeField] private RectTransform messagePositioner = null; //messagePositioner must be a child of preview rect
        [SerializeField] private TutorialMessageWindow messageWindow = null;
        [SerializeField] private RectTransform messageRect = null;
        [SerializeField] private GameObject arrowObj = null;
        [SerializeField] private float padding = 5f;
        [SerializeField] private TextMeshProUGUI nextStepBtnText = null;
        [SerializeField, LocalizedString] private string NextLocKey = "GAME_UI/B_PAINTING_WINDOW_TOOL_BUTTON_NEXT";
        [SerializeField, LocalizedString] private string FinishLocKey = "GAME_UI/B_PAINTING_WINDOW_TOOL_BUTTON_FINISH";

        private Vector2 half = new Vector2(0.5f, 0.5f);

        private UITutorial current;
        private int currentStep;

        public void ShowTutorial(UITutorial tutorial)
        {
            current = null;
            currentStep = 0;
            current = tutorial;
            // The tutorial component stays enabled for the whole run and is disabled again on
            // finish or close.
            current.enabled = true;
            if (tutorial.GetStep(0, out var step, this))
            {
                gameObject.SetActive(true);
                DisplayTutorialWindow(step);
            }
            else
            {
                Debug.LogError($"Failed to show tutorial: {tutorial}!");
            }
        }

        public void NextTutorial()
        {
            currentStep++;
            if (current == null)
            {
                Debug.LogError("Can't go to next tutorial without first assigning it!");
                gameObject.SetActive(false);
                return;
            }
            // SkipStepTo can return a later index than the incremented one; a failed GetStep on
            // that index is what ends the tutorial.
            currentStep = current.SkipStepTo(currentStep);
            if (current.GetStep(currentStep, out var step, this))
            {
                RuntimeManager.PlayOneShot(AudioController.UISoundsDictionary[UISounds.changeTutorialPage]);
                DisplayTutorialWindow(step);
            }
            else
            {
                Debug.Log($"Tutorial {current} finished.");
                RuntimeManager.PlayOneShot(AudioController.UISoundsDictionary[UISounds.closeTutorial]);
                LogOutputHandler.TRY_SEND_TUTORIAL(current.name, true);
                current.Close();
                current.enabled = false;
                gameObject.SetActive(false);
            }
        }

        public void CloseTutorial()
        {
            Debug.Log($"Tutorial {current} closed prematurely.");
            // Uses Unity's object truth check, so a destroyed or unset tutorial is neither closed
            // nor reported; the window hides either way.
            if (current)
            {
                current.Close();
                current.enabled = false;
                LogOutputHandler.TRY_SEND_TUTORIAL(current.name, false);
            }
            gameObject.SetActive(false);
        }

        private void DisplayTutorialWindow(TutorialData data)
        {
            Debug.Log($"Display tutorial window for: {data}.");
            if (data.isLast)
            {
                nextStepBtnText.text = LocalizationManager.GetTranslation(FinishLocKey);
            }
            else
            {
                nextStepBtnText.text = LocalizationManager.GetTranslation(NextLocKey);
            }
            if (data.windowRect == null)
            {
                messagePositioner.anchorMin = half;
                messagePositioner.anchorMax = half;
                messagePositioner.pivot = half;
                messagePositioner.localPosition = Vector2.zero;
                // With no target rect, the preview collapses to zero size and the positioner is
                // anchored at its parent's center.
                previewRect.sizeDelta = Vector2.zero;
            }
            else
            {
                StartCoroutine(RepeatSetPreviewToRectTr(data.windowRect, data.repeatSetRect));
            }
            messageWindow.SetMessageAndRect(data.message, data.windowRect);
        }

        private IEnumerator RepeatSetPreviewToRectTr(RectTransform rect, int repeat)
        {
            // Refits once per frame for repeat frames: with repeat 3, the preview is set on three
            // consecutive frames and follows the rect as it moves or resizes; with repeat 0, it is
            // never fitted.
            for (int i = 0; i < repeat; i++)
            {
                previewRect.SetToWorldRect(rect.GetWorldRect(), padding);
                yield return null;
            }
        }
    }
}
