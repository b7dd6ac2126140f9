using UnityEngine;

namespace Helpers
{
    /// <summary>
    /// Drives one bool parameter of this object's Animator (doors, gates, targets), so callers only
    /// say open or closed. ParamName may be set from code before the first call.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class SetAnimatorParam : MonoBehaviour
    {
        public string ParamName;

        private Animator animator;

        // Fetched on first use, since callers may set the bool from their own Awake before this one.
        private Animator Anim => animator ? animator : animator = GetComponent<Animator>();

        public void SetBool(bool value) => Anim.SetBool(ParamName, value);

        public bool GetBool() => Anim.GetBool(ParamName);
    }
}
