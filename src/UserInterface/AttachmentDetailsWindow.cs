/*
 * Shows the name, image and parameter rows of one Attachment in a window that hides itself unless
 * told to stay open. Callers invoke ShowAttachmentData while the window should show. The rows are
 * rebuilt when the passed attachment differs from currentAttachment. When stayVisible is false,
 * Update uses currentAttachment as a latch: after calls stop, it clears the field in one frame and
 * deactivates the window in the next.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace UserInterface
{
    public class AttachmentDetailsWindow : WindowWithAutomaticLayout
    {
        [SerializeField] private TextMeshProUGUI attachmentName;
        [SerializeField] private Image attachmentImage;
        [SerializeField] private GameObject parameterInfo;
        [SerializeField] private RectTransform attachmentParametersContainer;

        private ComponentPool<AttachmentParameterDisplay> parametersInfoPool;
        private Attachment currentAttachment;
        private bool staysVisible;

        /// <summary>
        /// Passing stayVisible as true turns off Update's auto-hide until a later call passes
        /// false.
        /// </summary>
        public void ShowAttachmentData(Attachment attachment, bool stayVisible)
        {
            staysVisible = stayVisible;

            // The comparison is by reference. Because Update clears the field every frame while
            // not staying visible, repeated calls in that mode rebuild the rows each time.
            if (currentAttachment != attachment)
            {
                currentAttachment = attachment;
                UpdateAttachmentData(attachment);
            }

            if (!gameObject.activeSelf)
            {
                // The coroutine is started only after the window is opened, because Unity cannot
                // start a coroutine on an inactive GameObject.
                OpenWindow(true);
                StartCoroutine(RecalculateWindowSize());
            }
        }

        private void UpdateAttachmentData(Attachment attachment)
        {
            attachmentName.text = attachment.attachmentName;
            attachmentImage.sprite = attachment.mUISprite;

            // The pool is created from the parameterInfo template on first use. Deactivating all
            // pooled rows hides those of the previous attachment before one row per parameter is
            // taken for the new one.
            if (parametersInfoPool == null)
                parametersInfoPool = new ComponentPool<AttachmentParameterDisplay>(parameterInfo);
            parametersInfoPool.SetPooledActive(false);

            for (int i = 0; i < attachment.parameters.Length; i++)
            {
                parametersInfoPool.GetObj(attachmentParametersContainer).SetParameterValue(attachment.parameters[i]);
            }
        }

        private void Update()
        {
            // If ShowAttachmentData stopped being called, the first frame clears the attachment
            // and the second hides the window.
            if (!staysVisible)
            {
                if (currentAttachment != null)
                    currentAttachment = null;
                else
                    gameObject.SetActive(false);
            }
        }
    }
}
