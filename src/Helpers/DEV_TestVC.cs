/*
 * Paints vertex colours under the mouse. Each frame it raycasts from this camera through the
 * cursor and, if the hit collider has a MeshFilter, sets SetColor on every vertex within MaxDist
 * world units of the hit point. A mesh with no vertex colours first gets a new array filled with
 * StartColor.
 */
using UnityEngine;

namespace Helpers
{
    [RequireComponent(typeof(Camera))]
    class DEV_TestVC : MonoBehaviour
    {
        public float MaxDist = 0.3f;

        public Color SetColor, StartColor;

        void Update()
        {
            RaycastHit raycastHit;
            if (Physics.Raycast(GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), out raycastHit))
            {
                var rendererr = raycastHit.collider.GetComponent<MeshFilter>();
                if (rendererr)
                {
                    // MeshFilter.mesh returns this object's own mesh instance, so painting leaves
                    // the shared mesh asset unchanged.
                    var mesh = rendererr.mesh;
                    var colors = mesh.colors32;
                    if (colors.Length < 1)
                    {
                        Debug.Log("No colors");
                        colors = new Color32[mesh.vertexCount];
                        for (int i = 0; i < mesh.vertexCount; i++)
                        {
                            colors[i] = StartColor;
                        }
                    }
                    for (int i = 0; i < mesh.vertexCount; i++)
                    {
                        // Each vertex is converted to world space first, so MaxDist is measured in
                        // world units, not mesh-local ones.
                        if (Vector3.Distance(rendererr.transform.TransformPoint(mesh.vertices[i]), raycastHit.point) < MaxDist)
                        {
                            Debug.Log(string.Format("Hit to vertice {0}", i));
                            colors[i] = SetColor;
                        }
                    }
                    // The array is written back in full because colors32 returns a copy.
                    mesh.colors32 = colors;
                }
            }
        }
    }
}
