/*
 * Sets Cursor.lockState every frame and keeps the system cursor hidden. The first matching case
 * wins. If the main menu object is active outside the mainMenu type, the cursor is freed. A UI
 * feature update event locks it for one frame. First-person control or the shooting mini game
 * locks it when a workspace is current and otherwise confines it. Anything else locks it.
 */
using UnityEngine;

namespace UserInterface
{
    internal class CursorLocking : MonoBehaviour
    {
        public bool Logging;
        public CursorLockMode FreeMode;
        public GameObject MainMenuObj;
        private bool uiFeatureJustUpdated;

        private void Awake()
        {
            ManageEvents.UIFeatureUpdatesEvent.AddListener(OnUIFeatureUpdates);
            Cursor.lockState = CursorLockMode.Confined;
        }

        private void Update()
        {
            if (MainMenuObj.activeInHierarchy && Player.INSTANCE.currentMenuType != MenuType.mainMenu)
			{
                Cursor.lockState = CursorLockMode.None;
            }
            else if (uiFeatureJustUpdated)
			{
                // The flag is consumed here, so the forced lock lasts one frame.
                uiFeatureJustUpdated = false;
                Cursor.lockState = CursorLockMode.Locked;
			}
            else if (this.fppCtr)
            {
                if ((bool)Player.CURRENT_WORKSPACE)
                    Cursor.lockState = CursorLockMode.Locked;
                else
					Cursor.lockState = CursorLockMode.Confined;
            }
			else
			{
                Cursor.lockState = CursorLockMode.Locked;
			}
            Cursor.visible = false;
        }

        private void OnUIFeatureUpdates()
        {
            this.uiFeatureJustUpdated = true;
        }

        private bool fppCtr => Player.FPP_CONTROL_ENABLED || Shooting.ShootingRange.IS_IN_MINI_GAME;
    }
}
