/*
 * Base shop operation holding display text and an animation trigger. It is never eligible and only
 * warns when finished.
 */
using UnityEngine;

namespace Workspaces {
    public class ShopOperation : MonoBehaviour {
        public string Title = "Shop Operation";
        public string Description = "Detailed description";
        public Sprite mSprite;
        public string AnimTriggerName = "Trigger";

        public int AnimTriggerHash {
            get;
            private set;
        }

        /// <summary>
        /// The trigger name is hashed here, so overrides must call base.Awake for AnimTriggerHash
        /// to be set.
        /// </summary>
        protected virtual void Awake() {
            AnimTriggerHash = Animator.StringToHash(AnimTriggerName);
        }

        public virtual void FinishOperation(InfoOnPart i) {
            Debug.LogWarning($"Finish not implemented for {this}!");
        }

        public virtual bool Eligible(InfoOnPart i) {
            return false;
        }
    }
}
