/*
 * Modal message window with two modes: a yes/no confirmation and an information message with a
 * single OK button. Each Show method switches which button group is visible and rewires the
 * buttons it uses with the caller's callback plus a close action. It then sets the localized
 * message through I2 Localization and activates the window.
 */
using UnityEngine;
using UnityEngine.Events;
using I2.Loc;

namespace UserInterface
{
    public class ConfirmWindow : MonoBehaviour
    {
        [SerializeField] private Localize messageLabel;
        [SerializeField] private LocalizationParamsManager messageParams;

        [SerializeField] private GameObject confirmButtons;
        [SerializeField] private GameObject informationButtons;

        [SerializeField] private UnityEngine.UI.Button btnYes;
        [SerializeField] private UnityEngine.UI.Button btnNo;
        [SerializeField] private UnityEngine.UI.Button btnOk;

        public void ShowConfirmMessage(LocalizeConfig messageConfig, UnityAction onYesClick, UnityAction onNoClick = null)
        {
            Debug.Log($"Request confirmation window - yes no confirmation");
            EnableButtons(true);
            SetButton(btnYes, onYesClick);
            SetButton(btnNo, onNoClick);
            SetMessage(messageConfig);

            gameObject.SetActive(true);
        }

        public void ShowInformationMessage(LocalizeConfig messageConfig, UnityAction onOkClick = null)
        {
            Debug.Log($"Request confirmation window - information only");
            EnableButtons(false);
            SetButton(btnOk, onOkClick);
            SetMessage(messageConfig);

            gameObject.SetActive(true);
        }

        /// <summary>
        /// Exactly one of the two button groups is active after this call.
        /// </summary>
        private void EnableButtons(bool confirm)
        {
            confirmButtons.SetActive(confirm);
            informationButtons.SetActive(!confirm);
        }

        private void SetButton(UnityEngine.UI.Button btn, UnityAction onClick)
        {
            // Clearing first stops callbacks from an earlier showing from firing again. The
            // caller's callback is added before the close listener, so it runs first. A null
            // callback leaves the button only closing the window.
            btn.onClick.RemoveAllListeners();
            if (onClick != null)
                btn.onClick.AddListener(onClick);
            btn.onClick.AddListener(() => gameObject.SetActive(false));
        }

        private void SetMessage(LocalizeConfig messageConfig)
        {
            messageLabel.SetTerm(messageConfig.messageLocalizationKey);

            // Each parameter is applied by name after the term is set. An empty list applies only
            // the term.
            for (int i = 0; i < messageConfig.localizationParams.Count; i++)
            {
                messageParams.SetParameterValue(messageConfig.localizationParams[i].Name, 
                    messageConfig.localizationParams[i].Value, true);
            }
        }
    }
}
