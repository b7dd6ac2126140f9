/*
 * Shows a weapon's state in the HUD: a fire-mode icon picked from four assigned sprites, and the
 * ammunition count as plain text. Both public methods only write to their referenced UI elements,
 * so callers push new values whenever the weapon's state changes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace UserInterface
{
    public class AmmunitionTray : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI ammoAmount;
        [SerializeField] private Image fireSelectorStateIcon;
        [SerializeField] private Sprite safe, single, three, auto;

        public void UpdateFireSelectorState(FireMode fireMode)
        {
            // BoltAction and SemiAuto both map to the single-shot sprite, and a mode with no case
            // leaves the current icon unchanged.
            switch (fireMode)
            {
                case FireMode.Safe:
                    fireSelectorStateIcon.sprite = safe;
                    break;
                case FireMode.BoltAction:
                    fireSelectorStateIcon.sprite = single;
                    break;
                case FireMode.SemiAuto:
                    fireSelectorStateIcon.sprite = single;
                    break;
                case FireMode.Burst:
                    fireSelectorStateIcon.sprite = three;
                    break;
                case FireMode.FullAuto:
                    fireSelectorStateIcon.sprite = auto;
                    break;
                default:
                    break;
            }
        }

        public void UpdateAmmoAmount(int amount)
        {
            ammoAmount.text = amount.ToString();
        }
    }
}
