/*
 * When IsTurnedOn is set, draws in the Scene view the volume a camera would see from this object's
 * pose. It takes clip planes, aspect and projection type from the first Camera found. A
 * PanableCamera on the same object pulls the shape back by its orbit distance, and a Workspace
 * under the parent with InitialZoom above 5 replaces the field of view.
 */
using UnityEngine;
#pragma warning disable 0108


namespace Misc {
    public class CameraFrustumGizmo : MonoBehaviour {
        public bool IsTurnedOn = false;
        public Color GizmoColor = Color.cyan;
        public float FarClipPlane = 2f;

        public virtual void OnDrawGizmos() {
            if (!IsTurnedOn) {
                return;
            }
            Controllers.PanableCamera orbitCam = GetComponent<Controllers.PanableCamera>();
            float dist = 0;
            if(orbitCam) {
                dist = orbitCam.OrbitDist;
            }

            Camera cam = FindObjectOfType<Camera>();
            if (cam == null) {
                return;
            }
            float zoom = cam.fieldOfView;
            if (this.transform.parent) {
                Workspaces.Workspace ws = this.transform.parent.GetComponentInChildren<Workspaces.Workspace>();
                if (ws && ws.InitialZoom > 5) {
                    zoom = ws.InitialZoom;
                }
            }

            var oldMatrix = Gizmos.matrix;
            // Drawing with a matrix built from this transform lets positions be given in local
            // space along forward z; scale is ignored.
            Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
            Gizmos.color = GizmoColor;
            if (cam.orthographic) {
                float spread = FarClipPlane - cam.nearClipPlane;
                float center = (FarClipPlane + cam.nearClipPlane) * 0.5f;
                // For example, near 0.3 and FarClipPlane 2 with dist 0 give depth 1.7 centred at
                // 1.15, a box from 0.3 to 2.
                Gizmos.DrawWireCube(new Vector3(0, 0, center - dist), new Vector3(cam.orthographicSize * 2 * cam.aspect, cam.orthographicSize * 2, spread - dist));
            } else {
                Gizmos.DrawFrustum(new Vector3(0, 0, cam.nearClipPlane - dist), zoom, FarClipPlane - dist, cam.nearClipPlane, cam.aspect);
            }
            // Restores the previous gizmo matrix so later gizmo drawing is unaffected.
            Gizmos.matrix = oldMatrix;
        }
    }
}
