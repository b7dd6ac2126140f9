/*
 * Fills one result row per skeet phase and the overall result text, then shows itself. Its retry
 * and end methods pass control to the skeet game controller and close the window.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace UserInterface
{
    public class SkeetResultWindow : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI result;
        [SerializeField] SkeetResultDisplay[] displays;

        public void ShowResultWindow(SkeetScores scores)
        {
            // Phase i goes to displays[i], so the array needs at least as many entries as there
            // are phases. Rows beyond the phase count are not touched.
            for (int i = 0; i < scores.phases.Count; i++)
            {
                displays[i].SetRoundDisplay(scores.phases[i], i);
            }
            result.text = scores.Result;
            gameObject.SetActive(true);
        }

        /// <summary>
        /// The controller is called before the window is hidden.
        /// </summary>
        public void RetryCompetitiveSkeet()
        {
            Controllers.SkeetGameController.INSTANCE.RetryCompetitiveSkeet();
            gameObject.SetActive(false);
        }

        public void EndCompetitiveSkeet()
        {
            Controllers.SkeetGameController.INSTANCE.EndGame();
            gameObject.SetActive(false);
        }
    }
}
