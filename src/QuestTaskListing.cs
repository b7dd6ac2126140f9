/*
 * Shows one quest phase as a labelled row, with a checkbox and a tick that marks completion.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuestTaskListing : MonoBehaviour
{
    [SerializeField]
    private GameObject checkboxContainer;
    [SerializeField]
    private Image taskCheckImage;
    [SerializeField]
    private TextMeshProUGUI taskLabel;

    public void SetQuestTask (string taskName, QuestPhaseStatus status, bool enableForFinished = false)
    {
        taskLabel.text = taskName;
        // The box shows for required phases, and for done phases only when enableForFinished is
        // set. A done optional phase without that flag shows no box.
        checkboxContainer.SetActive((status.Status == PhaseStatus.Required) || (status.IsDone && enableForFinished));
        taskCheckImage.enabled = status.IsDone;
    }
}
