/*
 * Fills each fixed profile selector with the profile at the same index from the save manager, or
 * with null past the end of the list. It forwards the add and select callbacks to every selector
 * and then shows the window.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UserInterface
{
    public class SelectProfileWindow : UIInteractiveEmentsNavigationPanel
    {
        [SerializeField] private List<ProfileSelector> profileSelectors = new List<ProfileSelector>();

        private System.Action addProfile;
        
        public void ShowProfiles(System.Action addProfile, System.Action<string> selectProfile)
        {
            List<ProfileData> currProfiles = SaveLoadManager.INSTANCE.profiles;

            for (int i = 0; i < profileSelectors.Count; i++)
            {
                // An index beyond the profile count leaves that selector empty, so it offers
                // creation instead.
                profileSelectors[i].SetProfileSelector(currProfiles.Count > i ? currProfiles[i] : null, addProfile, selectProfile);
            }

            gameObject.SetActive(true);
        }
    }
}
