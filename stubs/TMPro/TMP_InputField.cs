// Stand-in for TextMesh Pro's input field (TextMeshPro package; Unity can't run here): the text and its events,
// focus through selection; the UIInput hooks type into it as a user does.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] protected string m_Text = "";
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public SubmitEvent onSubmit = new SubmitEvent();
        public OnValidateInput onValidateInput;
        private bool focused;
        private int caret;

        public string text
        {
            get => m_Text;
            set => SetText(value, true);
        }

        public int caretPosition
        {
            get => Mathf.Clamp(caret, 0, m_Text.Length);
            set => caret = Mathf.Clamp(value, 0, m_Text.Length);
        }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        private void SetText(string value, bool sendCallback)
        {
            value ??= "";
            if (m_Text == value)
                return;
            m_Text = value;
            caret = Mathf.Min(caret, value.Length);
            if (sendCallback)
                onValueChanged.Invoke(m_Text);
        }

        public void ActivateInputField()
        {
            if (IsActive() && IsInteractable())
            {
                focused = true;
                caret = m_Text.Length;
            }
        }

        /// <summary>Losing focus ends the edit: onEndEdit reports the text.</summary>
        public void DeactivateInputField()
        {
            if (!focused)
                return;
            focused = false;
            onEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        public virtual void OnPointerClick(PointerEventData eventData) => ActivateInputField();

        public virtual void OnSubmit(BaseEventData eventData) => ActivateInputField();

        /// <summary>Typing after focus: the old text (selected on focus) is replaced, each accepted character reports a
        /// change after onValidateInput, and Enter submits and ends the edit. False when the field can't take focus.</summary>
        internal bool Type(string input)
        {
            Select();
            ActivateInputField();
            if (!focused)
                return false;
            string typed = null;
            foreach (char c in input)
            {
                string current = typed ?? "";
                char accepted = onValidateInput != null ? onValidateInput(current, current.Length, c) : c;
                if (accepted == '\0')
                    continue;
                typed = current + accepted;
                text = typed;
                caret = typed.Length;
            }
            onSubmit.Invoke(m_Text);
            DeactivateInputField();
            return true;
        }
    }
}
