/*
 * A profile management panel that fills its fixed list of slots from the save manager's profiles.
 * It does this on each enable and after every select or remove. Profiles beyond the number of
 * slots are not shown. Unused slots stay empty and open the creation window, which refreshes the
 * list once a profile is created.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UserInterface
{
    public class ProfilesWindow : UIInteractiveEmentsNavigationPanel
    {
        [SerializeField] private List<ProfileSlot> slots = new List<ProfileSlot>();
        [SerializeField] private ProfileSelectCreateWindow profileCreateWindow;

        private MainMenu menu;

        public override void Awake()
        {
            base.Awake();
            menu = GetComponentInParent<MainMenu>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            RefreshProfiles();
        }

        private void RefreshProfiles()
        {
            List<ProfileData> currProfiles = SaveLoadManager.INSTANCE.profiles;
            for (int i = 0; i < slots.Count; i++)
            {
                slots[i].SetSlot(currProfiles.Count > i ? currProfiles[i] : null, 
                    () => { profileCreateWindow.OpenCreateWindow(RefreshProfiles); }, SelectProfile, RemoveProfile);
            }
        }

        private void SelectProfile(string profileName)
        {
            SaveLoadManager.INSTANCE.SetProfile(profileName);
            RefreshProfiles();
        }

        private void RemoveProfile(string profileName)
        {
            SaveLoadManager.INSTANCE.RemoveProfile(profileName);
            RefreshProfiles();
        }

        public void Back()
        {
            menu.OpenMainWindow();
        }
    }
}
