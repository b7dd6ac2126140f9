/*
 * Yes or no confirmation window built on LocalizedMessage. Awake disables the component if a
 * button or the label is unassigned. Each Init call replaces both buttons' listeners, adds the
 * caller's callbacks and shows the window; either button hides it after its callback runs, and
 * without onYes the Yes button is disabled.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UserInterface
{
    public class ConfirmWindowUI : LocalizedMessage
    {
        public Button YesBt;
        public Button NoBt;

        private void Awake()
        {
            if (YesBt == null || NoBt == null || messageLabel == null)
            {
                Debug.LogError(this +" doesn't have dependencies!");
                enabled = false;
                return;
            }
        }
        
        public void Init(LocalizeConfig config, UnityAction onYes, UnityAction onNo = null)
        {
            Debug.Log(this + " setup for " + 
                      LocalizationManager.GetTranslation(config.messageLocalizationKey));
            
            NoBt.onClick.RemoveAllListeners();
            NoBt.onClick.AddListener(()=>gameObject.SetActive(false));
            if(onNo != null)
            {
                NoBt.onClick.AddListener(onNo);
            }
            YesBt.onClick.RemoveAllListeners();
            if (onYes != null)
            {
                YesBt.onClick.AddListener(onYes);
                YesBt.interactable = true;
            }
            else
            {
                YesBt.interactable = false; 
            }
            YesBt.onClick.AddListener(()=>gameObject.SetActive(false));
            // The message is set only when its translation is longer than 3 characters.
            if(LocalizationManager.GetTranslation(config.messageLocalizationKey).Length > 3)
                SetMessage(config);
            gameObject.SetActive(true);
        }
    }
}
