/*
 * Holds outline colours set in the inspector and serves them through a static lookup by outline
 * type. The lookup uses the first instance to wake in the scene. Later instances are never
 * registered and log nothing.
 */
using UnityEngine;

namespace Helpers
{
    public class OutlineColors : MonoBehaviour
    {
        public static OutlineColors INSTANCE = null;


        [SerializeField] Color colorNeutral;
        [SerializeField] Color colorActive;
        [SerializeField] Color colorPartBlocked;
        [SerializeField] Color colorPartActive;
        [SerializeField] Color colorPartFix;
        [SerializeField] Color colorPartDamaged;

        private void Awake() {
            if (INSTANCE == null)
                INSTANCE = this;
        }

        /// <summary>
        /// Returns black when no instance has woken yet, logging an error only in play mode so that
        /// edit-time calls stay quiet. Returns white for any outline type not handled by the
        /// switch.
        /// </summary>
        public static Color GET_COLOR(EPOOutline.Outlinable.OutlineType type) {
            if (INSTANCE == null) {
                if(Application.isPlaying)
                    Debug.LogError($"No Outlince colors!");

                return Color.black;
            }

            switch (type) {
                case EPOOutline.Outlinable.OutlineType.outlineNeutral:
                    return INSTANCE.colorNeutral;
                case EPOOutline.Outlinable.OutlineType.outlineActive:
                    return INSTANCE.colorActive;
                case EPOOutline.Outlinable.OutlineType.outlinePartBlocked:
                    return INSTANCE.colorPartBlocked;
                case EPOOutline.Outlinable.OutlineType.outlinePartActive:
                    return INSTANCE.colorPartActive;
                case EPOOutline.Outlinable.OutlineType.outlinePartFix:
                    return INSTANCE.colorPartFix;
                case EPOOutline.Outlinable.OutlineType.outlinePartDamaged:
                    return INSTANCE.colorPartDamaged;
            }

            return Color.white;
        }
    }
}
