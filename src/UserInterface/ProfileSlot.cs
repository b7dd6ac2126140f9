/*
 * One slot in the profile management window. It shows a profile name or an empty slot with a plus
 * sign. The current profile gets its own background and black text. Activating an empty slot calls
 * the create callback, and activating a filled slot calls the select callback with the name.
 * Removal first asks for confirmation through a menu confirm window.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class ProfileSlot : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI profileName;
        [SerializeField] private Image slotBG;
        [SerializeField] private Image plusSign;
        [SerializeField] private GameObject btnRemove;

        [SerializeField] private Color colorEmpty;
        [SerializeField] private Color colorWithProfile;
        [SerializeField] private Color colorCurrentProfile;

        private ProfileData currentProfile;

        private System.Action createProfile;
        private System.Action<string> selectProfile;
        private System.Action<string> removeProfile;

        /// <summary>
        /// Set one of the existing profile slots with profile data
        /// </summary>
        public void SetSlot(ProfileData data, System.Action create, System.Action<string> select, System.Action<string> remove)
        {
            // Reset so that a slot refilled with null data shows the empty state instead of the
            // previous profile.
            currentProfile = null;

            createProfile = null;
            createProfile = create;

            selectProfile = null;
            selectProfile = select;

            removeProfile = null;
            removeProfile = remove;

            bool isCurrentProfile = false;

            if (data != null)
            {
                currentProfile = data;

                isCurrentProfile = SaveLoadManager.INSTANCE.IsCurrentProfile(currentProfile.profileName);
                profileName.text = currentProfile.profileName;
                profileName.color = isCurrentProfile ? Color.black : Color.white;
            }            

            // The background has three states: empty, filled, or the current profile.
            slotBG.color = data != null ? 
                isCurrentProfile ? colorCurrentProfile : colorWithProfile : colorEmpty;

            plusSign.enabled = data == null;
            // The remove button appears for any profile that is not current, and for the current
            // profile only when it is the sole entry in the profiles list.
            btnRemove.SetActive(data != null && (!isCurrentProfile || (isCurrentProfile && SaveLoadManager.INSTANCE.profiles.Count == 1)));
            profileName.enabled = data != null;
        }

        public void SelectProfile()
        {
            if (currentProfile == null)
            {
                createProfile?.Invoke();
            }
            else
            {
                selectProfile?.Invoke(currentProfile.profileName);
                // Gives immediate feedback. The owner's select callback may redraw every slot
                // anyway.
                slotBG.color = colorCurrentProfile;
            }
        }

        public void RemoveProfile()
        {
            LocalizeConfig headline = new LocalizeConfig("MAIN_MENU_UI/L_CONFIRM_REMOVE_PROFILE");
            // The profile name is inserted into the confirmation headline as the PROFILE
            // parameter.
            headline.localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue() { Name = "PROFILE", Value = currentProfile.profileName});

            // The removal callback runs only from the confirm action. The name is read from
            // currentProfile at the moment of confirmation.
            ManageEvents.ShowMenuConfirmWindow.Invoke(headline, () => { removeProfile?.Invoke(currentProfile.profileName); }, null);
        }
    }
}
