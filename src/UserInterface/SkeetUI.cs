/*
 * Presents the skeet range HUD and popups: timer, hint and score texts on top, an instruction
 * popup for moving to and standing at a position, and a result window. Instruction popups set the
 * matching hint once the player confirms or cancels them. The position hint follows the
 * controller's current phase index. Popup texts come from localization keys set in the inspector.
 */
using System;
using Controllers;
using I2.Loc;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using static I2.Loc.LocalizationManager;

namespace UserInterface
{
    public class SkeetUI : MonoBehaviour
    {
        private SkeetGameController skeetGameController;

        [Header("Text shown on top")] 
        public TextMeshProUGUI timerText;
        public TextMeshProUGUI skeetHint;
        public TextMeshProUGUI skeetScore;
        [Header("Skeet game mode selector")] 
        public SkeetGameSelector gameSelector;
        [Header("Popup with action instruction")]
        public GameObject skeetInfo;
        public TextMeshProUGUI skeetInfoDescription;
        public TextMeshProUGUI skeetInfoName;
        public Button confirmOkBtn;

        [Header("Localizations")]
        public string LocKeyGoToPositioName;
        public string LocKeyGoToPositionDescription;

        /// <summary>
        /// Resolved on each read, so the text follows the current language.
        /// </summary>
        public string goToPositionName => GetTranslation(LocKeyGoToPositioName);

        public string goToPositionDescription => GetTranslation(LocKeyGoToPositionDescription);

        [Header("Direction of the disc thrown assigned to position")]
        public List<SkeetPositionLoc> skeetPositionsLoc;
        /// <summary>
        /// One entry per position, indexed by the phase passed to PositionInfo.
        /// </summary>
        [Serializable]
        public class SkeetPositionLoc
        {
            public string LocKeyCompetitivePosName;
            public string LockKeyCompetitivePosDescription;

            public string PosName => GetTranslation(LocKeyCompetitivePosName);

            public string PosDescription => GetTranslation(LockKeyCompetitivePosDescription);

        }

        [Header("Result")]
        public GameObject resultWindow;
        public TextMeshProUGUI scoreDescription;

        /// <summary>
        /// Cancel source of the instruction popup, which triggers the same hint as the OK button.
        /// </summary>
        private ReseverUserCancel userCancel;

        void Start()
        {
            skeetGameController = SkeetGameController.INSTANCE;
            // skeetInfo must carry a ReseverUserCancel component, and Start must have run before
            // either popup method is called.
            userCancel = skeetInfo.GetComponent<ReseverUserCancel>();
        }

        public void GoToPositionInfo(int phase)
        {
            // Both modes show the same go-to-position texts; any other mode leaves the popup texts
            // as they were.
            if (skeetGameController.skeetMode == SkeetMode.CompetitiveSkeet)
            {
                skeetInfoName.text = goToPositionName;
                skeetInfoDescription.text = goToPositionDescription;

            } else if (skeetGameController.skeetMode == SkeetMode.TrapSkeet)
            {
                skeetInfoName.text = goToPositionName;
                skeetInfoDescription.text = goToPositionDescription;
            }

            // Clearing the button first means a click runs only the handler added below.
            confirmOkBtn.onClick.RemoveAllListeners();
           
            userCancel.UserCancelEvent.AddListener(delegate { HintInfo(SkeetMainPhase.GoToPosition); });
            confirmOkBtn.onClick.AddListener(delegate { HintInfo(SkeetMainPhase.GoToPosition); });

            skeetInfo.SetActive(true);
        }

        public void PositionInfo(int phase)
        {
            // phase must be a valid index into skeetPositionsLoc.
            skeetInfoName.text = skeetPositionsLoc[phase].PosName;
            skeetInfoDescription.text = skeetPositionsLoc[phase].PosDescription;

            confirmOkBtn.onClick.RemoveAllListeners();

            userCancel.UserCancelEvent.AddListener(delegate { HintInfo(SkeetMainPhase.SetPlayerAtPosition); });
            confirmOkBtn.onClick.AddListener(delegate { HintInfo(SkeetMainPhase.SetPlayerAtPosition); });

            skeetInfo.SetActive(true);
        }

        public void HintInfo(SkeetMainPhase phase)
        {

            if (phase == SkeetMainPhase.GoToPosition)
            {
                // The index is zero-based, so an actualPhaseIndex of 0 shows Position 1.
                skeetHint.text = string.Format("Go to <b> Position {0} </b>",(skeetGameController.actualPhaseIndex+1));
            }
            else if (phase == SkeetMainPhase.SetPlayerAtPosition)
            {
                skeetHint.text = "Press <b> G </b> to throw discs";
            }
            else if (phase == SkeetMainPhase.LeavingSkeetArea)
            {
                skeetHint.text = "Back or exit skeet game";
            }
            else
            {
                // Any other phase hides the hint and skips re-enabling it.
                skeetHint.enabled = false;
                return;
            }

            skeetHint.enabled = true;
        } 

        public void UpdateCompetitiveScore(int actualScore, int maxScore)
        {
            // Example: 3 and 25 give "Score: 3 / 25".
            skeetScore.text = string.Format("Score: {0} / {1}", actualScore, maxScore);
        }

        public void SkeetUIActive(bool active)
        {
            // The score text is cleared on every call, whether showing or hiding, so a new round
            // starts blank.
            skeetScore.text = "";
            timerText.gameObject.SetActive(active);
            skeetHint.gameObject.SetActive(active);
            skeetScore.gameObject.SetActive(active);
        }

        public void ShowResult(string scoreModeDesc)
        {
            scoreDescription.text = scoreModeDesc;
            resultWindow.SetActive(true);
        }
    }
}
