/*
 * Binds the developer toggle to its setting and lets a button delete all PlayerPrefs. Either
 * reference may be left unassigned, and it is then skipped.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    internal class SettingsUI : MonoBehaviour
    {
        public Toggle IsDeveloperToggle;
        
        public Button ClearPreferencesBt;
        
        private void Start()
        {
            if (IsDeveloperToggle)
            {
                SetToggle(IsDeveloperToggle, Settings.IS_DEVELOPER_);
            }
            
            if (ClearPreferencesBt)
            {
                ClearPreferencesBt.onClick.AddListener(() =>
                {
                    PlayerPrefs.DeleteAll();
                });
            }
        }

        /// <summary>
        /// A two-way binding: the toggle writes its changes into the wrapper, and wrapper changes
        /// set the toggle without notifying, so no change loops back into SetValue.
        /// </summary>
        private void SetToggle(Toggle t, Settings.BoolWrapper w)
        {
            t.SetIsOnWithoutNotify(w.GetValue());

            t.onValueChanged.AddListener(w.SetValue);
            w.Subscribe(t.SetIsOnWithoutNotify, false);
        }
    }
}
