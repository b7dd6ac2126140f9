/*
 * One entry in the profile selection list. It shows a profile name, or a plus sign on an
 * empty-colored background when no profile is given. Activating it passes the profile name to the
 * select callback, or calls the create callback when the entry is empty.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class ProfileSelector : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI profileName;
        [SerializeField] private Image selectorBG;
        [SerializeField] private Image plusSign;
        [SerializeField] private Color colorWithProfile;
        [SerializeField] private Color emptyColor;

        private ProfileData currentProfile;

        private System.Action createProfile;
        private System.Action<string> selectProfile;

        /// <summary>
        /// Set one of the existing profile selectors with profile data
        /// </summary>
        public void SetProfileSelector(ProfileData data, System.Action create, System.Action<string> select)
        {
            // Reset so that a reused selector given null data falls back to the empty state. The
            // old name text is kept but hidden.
            currentProfile = null;

            createProfile = null;
            createProfile = create;

            selectProfile = null;
            selectProfile = select;

            if (data != null)
            {
                currentProfile = data;
                profileName.text = currentProfile.profileName;
            }

            // The plus sign and the name label are mutually exclusive, and the background color
            // follows the same test.
            plusSign.enabled = currentProfile == null;
            profileName.enabled = currentProfile != null;
            selectorBG.color = currentProfile == null ? emptyColor : colorWithProfile;
        }

        public void SelectProfileAndStartGame()
        {
            if (currentProfile == null)
            {
                createProfile?.Invoke();
            }
            else
            {
                selectProfile?.Invoke(currentProfile.profileName);
            }
        }
    }
}
