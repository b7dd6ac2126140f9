using UnityEngine;
#pragma warning disable 0108


namespace Misc {
    public class GizmoLine : MonoBehaviour {
        public float LinesLenght = 0.1f;   //  Length of debug lines (can't be 0)
        public Vector3 from;
        public Vector3 to;
        public Color shootingColor = Color.green;



        private void OnDrawGizmos() {   // Just to get the contact points
            //  DEBUG: Display sightline

            Gizmos.color = shootingColor;
            // Short marker along local up showing where this object is.
            Gizmos.DrawLine(transform.position, transform.position + transform.up * LinesLenght);

            // From and to are world positions and do not follow this transform.
            Gizmos.DrawLine(from, to);
        }

        public void SetPoints(Vector3 aFrom, Vector3 bTo,Color cColor) {
            from = aFrom;
            to = bTo;
            shootingColor = cColor;
        }

    }
}
