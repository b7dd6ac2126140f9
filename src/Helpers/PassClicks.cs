/*
 * Forwards every click, grab, press and scan call on this collider's object to another IClickable,
 * and returns that target's result. When no target is set beforehand, it is taken from
 * GetComponentInParent, and an error is logged if none is found.
 */
using UnityEngine;

namespace Helpers
{
    [RequireComponent(typeof(Collider))]
    class PassClicks : MonoBehaviour, IClickable
    {
        public IClickable PassClicksTo;

        private void Awake() {
            if (PassClicksTo == null)
                PassClicksTo = GetComponentInParent<IClickable>();

            if(PassClicksTo == null) {
                Debug.LogError($"{this} doesn't have dependencies!");
            }
        }

        public bool OnClick() {
            return PassClicksTo.OnClick();
        }

        public bool OnGrab() {
            return PassClicksTo.OnGrab();
        }

        public bool OnPress(int id) {
            return PassClicksTo.OnPress(id);
        }

        public bool OnScan(bool cursorPointing = true)
        {
            return PassClicksTo.OnScan(cursorPointing);
        }
    }
}
