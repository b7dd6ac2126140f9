/*
 * Draws three axis lines of length LinesLenght from this object in the Scene view: blue forward,
 * red right and green up, or all three in ColorOverride when IsOverriding is set.
 */
using UnityEngine;

namespace Misc {
    #pragma warning disable 0108
    public class GizmoTransform : MonoBehaviour {
        public Color ColorOverride = Color.gray;
        public bool IsOverriding = false;

        public float
        LinesLenght = 0.1f       // Length of debug lines (can't be 0)
        ;
    public GizmoTransform() {

        }

        private void OnDrawGizmos() {
            Gizmos.color=Color.blue;
            // Each axis sets its own color first and then checks the override, so the one flag
            // recolors all three lines.
            if (IsOverriding) {
                Gizmos.color = ColorOverride;
            }
            Gizmos.DrawLine(transform.position, transform.position + transform.forward * LinesLenght);
            Gizmos.color = Color.red;
            if (IsOverriding) {
                Gizmos.color = ColorOverride;
            }
            Gizmos.DrawLine(transform.position, transform.position + transform.right * LinesLenght);
            Gizmos.color = Color.green;
            if (IsOverriding) {
                Gizmos.color = ColorOverride;
            }
            Gizmos.DrawLine(transform.position, transform.position + transform.up * LinesLenght);
        }
    }
}
