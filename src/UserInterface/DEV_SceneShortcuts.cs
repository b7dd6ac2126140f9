/*
 * Developer buttons that load scenes through the persistent scene switcher. They can start the
 * workshop, with the tutorial forced on or off, or open the shooting range.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace UserInterface
{
    internal class DEV_SceneShortcuts : MonoBehaviour
    {
        public List<GameObject> GunPrefabsForSR;
        public TMP_InputField nameIF;

        public void UserStartGame()
        {
            // Starting is refused while the player still has the name "Player". The prompt is
            // written into the input field without firing its change events.
            if (Player.INSTANCE.Name == "Player")
            {
                Debug.LogError($"Tried to start game without renaming Player!");
                nameIF.SetTextWithoutNotify("Change Name!");
            }
            else
            {
                PersistingSceneSwitcher.INSTANCE.LoadWorkshop();
            }
        }

        public void UserLoadTutorial()
        {
            // The static tutorial flag is set before loading, so the loaded scene reads the chosen
            // value.
            Settings.TUTORIAL_ENABLED = true;
            PersistingSceneSwitcher.INSTANCE.LoadWorkshop();
        }

        public void UserSkipTutorial()
        {
            Settings.TUTORIAL_ENABLED = false;
            PersistingSceneSwitcher.INSTANCE.LoadWorkshop();
        }

        public void UserTestShootingRange()
        {
            // SpawnTestGuns runs before the scene load is requested and logs each prefab in
            // GunPrefabsForSR.
            SpawnTestGuns();
            PersistingSceneSwitcher.INSTANCE.LoadShootingRange();
        }


        void SpawnTestGuns()
        {
            Debug.Log($"Spawning guns for testing shooting range. Guns to spawn: {GunPrefabsForSR.Count}");

            foreach (GameObject GunPrefab in GunPrefabsForSR)
	        {
                Debug.LogWarning($"Not implemented! Spawn gun: {GunPrefab}");
            }
        }
    }
}
