/*
 * Sets up one button in the gun configuration list. SetConfigButton writes the config name and
 * sprite, and shows a mounted or required label by state. It then rewires the click to report
 * config and state to the caller before outlining itself, and disables the button when the config
 * is blocked. The outline from Select and Deselect is the only selection marker: the owning window
 * deselects every pooled button during the callback, and the click's second listener then
 * re-selects this one.
 */
using static TemplGun;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UserInterface
{
    public class GunConfigurationSelectionButton : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI configName = null;

        [SerializeField]
        private TextMeshProUGUI configState = null;

        [SerializeField]
        private Image buttonOutline = null;

        [SerializeField]
        private Button button = null;

        [SerializeField]
        private Color colorMounted = default(Color);

        [SerializeField]
        private Color colorWanted = default(Color);

        [SerializeField]
        private TMP_FontAsset fontMounted = null;

        [SerializeField]
        private TMP_FontAsset fontWanted = null;

        [SerializeField]
        private Image clientIcon = null;
        [SerializeField]
        private Image gunImage = null;
        [SerializeField]
        private Image configBlocked = null;

        private System.Action onConfigSelected = null;

        public void SetConfigButton(ConfigForGun config, ConfigState state, System.Action<ConfigForGun, ConfigState> onConfigSelected, bool isGunOwned)
        {
            configName.text = config.Name;
            gunImage.sprite = config.UISprite;

            // Both are hidden up front, so any state not handled by the switch, such as Blocked,
            // shows neither label nor client icon.
            configState.enabled = false;
            clientIcon.enabled = false;
            switch (state)
            {
                case ConfigState.Available:
                    {
                        configState.enabled = false;
                        clientIcon.enabled = false;
                        break;
                    }
                case ConfigState.Current:
                    {
                        configState.enabled = true;
                        configState.text = I2.Loc.LocalizationManager.GetTranslation("GAME_UI/L_CONFIG_MOUNTED");
                        configState.font = fontMounted;
                        configState.color = colorMounted;
                        clientIcon.enabled = false;
                        break;
                    }
                case ConfigState.Required:
                    {
                        configState.enabled = true;
                        configState.text = I2.Loc.LocalizationManager.GetTranslation("GAME_UI/L_CONFIG_REQUIRED");
                        configState.font = fontWanted;
                        configState.color = colorWanted;
                        clientIcon.enabled = true;
                        break;
                    }
            }

            // Pooled buttons are reused for other configs, so old listeners must go; otherwise a
            // click would also report a previous config.
            button.onClick.RemoveAllListeners();
            // The lambda captures this call's config and state, and the caller's callback receives
            // them on click.
            button.onClick.AddListener(() => onConfigSelected(config, state));
            button.onClick.AddListener(Select);

            // Only the mounted config starts outlined; every other state starts without the
            // outline.
            if (state == ConfigState.Current)
            {
                Select();
            }
            else
            {
                Deselect();
            }

            CheckConfigMachineBlocked(config, isGunOwned);
        }

        /// <summary>
        /// Blocks the button only for an owned gun whose config has at least one replace mesh
        /// flagged ModifyOnMachine; for example, two meshes with only the second flagged still
        /// block. For a gun that is not owned, the button stays interactable and the blocked marker
        /// stays hidden.
        /// </summary>
        private void CheckConfigMachineBlocked(ConfigForGun config, bool isGunOwned)
        {
            bool blockedBySlot = false;

            if (isGunOwned)
            {
                for (int i = 0; i < config.ReplaceMeshes.Count; i++)
                {
                    if (config.ReplaceMeshes[i].ModifyOnMachine)
                    {
                        blockedBySlot = true;
                    }
                }
            }

            button.interactable = !blockedBySlot;
            configBlocked.enabled = blockedBySlot;
        }

        public void Select()
        {
            buttonOutline.enabled = true;
        }

        public void Deselect()
        {
            buttonOutline.enabled = false;
        }
    }
}
