/*
 * Lets a board in the shooting area show an outline while scanned, show a localized description
 * window with a use hint, and raise an inspector-set event when clicked. Scan and click calls only
 * set flags; Update turns the highlight flag into the outline state and clears both flags, so the
 * outline lasts while scans keep arriving and a click fires the event at most once per frame.
 */
using EPOOutline;
using UnityEngine;
using UserInterface;
using UnityEngine.Events;

namespace Shooting
{
    public class DestructionBoardActivator : MonoBehaviour, IClickable, IPointOfInterest
    {
        [SerializeField] private Outlinable mOutline;
        public UnityEvent onClick;
        [SerializeField] string onCursorOverHint;

        [LocalizedString]
        [SerializeField] string destructionPostNameLocalizationKey;
        [LocalizedString]
        [SerializeField] string destructionPostDescriptionLocalizationKey;

        public string DestructionPostName => I2.Loc.LocalizationManager.GetTranslation(destructionPostNameLocalizationKey);
        public string DestructionPostDescription => I2.Loc.LocalizationManager.GetTranslation(destructionPostDescriptionLocalizationKey);

        [SerializeField] private Sprite shootingRangePostIcon;
        [SerializeField] private Sprite shootingRangePostImage;

        DescriptionWindow destructionWindow;

        bool highlighted;
        bool isClick;
        void Awake()
        {
            // Name and description are translated once here, so the window holds the text of the
            // language active at Awake.
            destructionWindow = new DescriptionWindow(DestructionPostName, DestructionPostDescription, shootingRangePostIcon, shootingRangePostImage);
        }

        private void Update()
        {
            if (mOutline)
            {
                if (highlighted)
                {
                    highlighted = false;
                    mOutline.enabled = true;
                }
                else
                {
                    mOutline.enabled = false;
                }
            }
            // Clearing this every frame lets OnClick run the event again on the next frame.
            isClick = false;
        }

        public bool OnClick()
        {
            if (isClick)
                return false;

            isClick = true;
            onClick?.Invoke();

            return false;
        }

        public bool OnScan(bool cursorPointing = true)
        {
            highlighted = true;
            // With cursorPointing false the board is only outlined; the window, cursor and hint
            // appear only when the cursor points at it, which is also the only case returning
            // true.
            if (cursorPointing)
            {
                ManageEvents.ShowWindowDescription.Invoke(destructionWindow);
                ManageEvents.SetCursorActive.Invoke();
                ManageEvents.ShowCursorHints.Invoke(new System.Collections.Generic.List<KeyDisplayData>()
                {
                    new KeyDisplayData(RedefinableID.Use, new LocalizeConfig(onCursorOverHint))
                });

                return true;
            }
            return false;
        }

        public bool OnGrab()
        {
            return false;
        }

        public bool OnPress(int id)
        {
            return false;
        }

        public Sprite GetPointSprite()
        {
            return shootingRangePostIcon;
        }

        public Transform GetPointTransformOverride()
        {
            return transform;
        }
    }
}
