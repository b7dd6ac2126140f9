/*
 * Highlights an object one frame at a time: Highlight raises a flag that Update uses and then
 * clears, so the outline stays on only while Highlight keeps being called every frame. OnDisable
 * turns it off.
 */
using EPOOutline;
using UnityEngine;

namespace Helpers
{
    [RequireComponent(typeof(Outlinable))]
    public class LimitedHighlight : MonoBehaviour
    {
        private bool isHighlighted;
        private Outlinable mOutlinable;

        private void Awake()
        {
            mOutlinable = GetComponent<Outlinable>();
        }

        private void Update()
        {
            // If Highlight is called after this Update in the same frame, the outline shows on the
            // next frame.
            mOutlinable.enabled = isHighlighted;
            isHighlighted = false;
        }

        private void OnDisable()
        {
            mOutlinable.enabled = false;
        }

        public void Highlight()
        {
            isHighlighted = true;
        }

        public void Highlight(Color c)
        {
            isHighlighted = true;
            // The colour remains set after the highlight ends and is used the next time.
            mOutlinable.OutlineColor = c;
        }
    }
}
