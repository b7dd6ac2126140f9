/*
 * Base menu entry that holds its rect, a picked event, and the per-frame hover and press flags set
 * by MenuGroup.
 */
using UnityEngine;
using UnityEngine.Events;

namespace UserInterface
{
    internal class MenuItem : MonoBehaviour
    {
        public RectTransform mRect;
        public UnityEvent ItemPickedEvent;
        public bool PointerHover { get; set; }
        public bool PointerPress { get; set; }      
    }
}
