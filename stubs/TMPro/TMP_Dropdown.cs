// Stand-in for TextMesh Pro's dropdown (TextMeshPro package; Unity can't run here): options and the chosen value,
// whose change fires onValueChanged; the list is never opened here (UIInput.Choose picks an option as a user does).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable, IPointerClickHandler, ISubmitHandler
    {
        /// <summary>One row of the opened list.</summary>
        public class DropdownItem : MonoBehaviour
        {
            public TMP_Text text;
            public RectTransform rectTransform;
            public Toggle toggle;
        }

        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;

            public string text { get => m_Text; set => m_Text = value; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        public RectTransform template;
        public TMP_Text captionText;
        public DropdownEvent onValueChanged = new DropdownEvent();

        public List<OptionData> options
        {
            get => m_Options;
            set => m_Options = value;
        }

        public int value
        {
            get => m_Value;
            set => SetValue(value, true);
        }

        public bool IsExpanded => false;

        public void SetValueWithoutNotify(int input) => SetValue(input, false);

        private void SetValue(int input, bool sendCallback)
        {
            if (input == m_Value || m_Options.Count == 0)
                return;
            m_Value = Mathf.Clamp(input, 0, m_Options.Count - 1);
            RefreshShownValue();
            if (sendCallback)
                onValueChanged.Invoke(m_Value);
        }

        private void RefreshShownValue()
        {
            if (captionText != null)
                captionText.text = m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value].text ?? "" : "";
        }

        /// <summary>Opens the list in Unity; here there is no list to show.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
        }
    }
}
