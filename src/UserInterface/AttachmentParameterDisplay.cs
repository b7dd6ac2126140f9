/*
 * One pooled scroll row in the attachment details list, showing a parameter's name and value as
 * text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace UserInterface
{
    public class AttachmentParameterDisplay : ScrollContentItem
    {
        [SerializeField] private TextMeshProUGUI parameterName;
        [SerializeField] private TextMeshProUGUI parameterValue;

        public void SetParameterValue(AttachmentParameter parameter)
        {
            parameterName.text = parameter.ParameterName;
            parameterValue.text = parameter.ParameterValue;
        }
    }
}
