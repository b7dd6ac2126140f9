/*
 * Lathe knife that is shown only when its type is selected. SetKnife activates the matching knife,
 * deactivates the others and moves the given particles transform onto the matching knife's
 * particle point. The outline and collider are switched off on enable and on every SetKnife, and
 * every click handler returns false.
 */
using UnityEngine;
using I2.Loc;
using EPOOutline;

namespace Workspaces
{
    public class LatheKnife : MonoBehaviour, IClickable
    {
        [SerializeField]
        private LatheKnifeType knifeType;

        [SerializeField]
        private Outlinable knifeOutline;
        [SerializeField]
        private Collider knifeCollider;

        [SerializeField]
        private Transform particlesPosition;

        private void OnEnable()
        {
            EnableKnife(false);
        }

        /// <summary>
        /// The particles are re-parented only for the matching knife with a particle point, and are
        /// zeroed locally so they sit exactly at that point.
        /// </summary>
        public void SetKnife(LatheKnifeType type, Transform particles)
        {
            gameObject.SetActive(type == knifeType);
            EnableKnife(false);
            if (type == knifeType && particlesPosition != null)
            {
                particles.SetParent(particlesPosition);
                particles.localPosition = Vector3.zero;
                particles.localRotation = Quaternion.identity;
            }
        }

        /// <summary>
        /// Outline and collider are optional and are null-checked.
        /// </summary>
        private void EnableKnife(bool enable)
        {
            if (knifeOutline)
            {
                knifeOutline.enabled = enable;
            }
            if (knifeCollider)
            {
                knifeCollider.enabled = enable;
            }
        }

        /// <summary>
        /// Returns false for a click, as each IClickable handler here does for its own input.
        /// </summary>
        public bool OnClick()
        {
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

        public bool OnScan(bool cursorPointing = true)
        {
            return false;
        }
    }
}
