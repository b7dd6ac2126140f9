/*
 * Offsets a child transform so that it mirrors the vector from a renderer's bounds centre to the
 * parent's position, in the parent's local space.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Serialization;

namespace Helpers
{
    public class OriginToBounds : MonoBehaviour {
        public bool forceLocatorPosition;
        public Transform Child;

        public Transform Set(Transform t, Renderer r) {
            // Example: with t at world (0,0,0), unrotated and unscaled, and bounds centred at
            // (1,0,0), Child ends at local (-1,0,0).
            Child.localPosition = t.InverseTransformVector(t.position - r.bounds.center);
            return Child;
        }

        public Transform Set(Transform t, List<Renderer> renderers) {
        
            // Bounds start from the first renderer's bounds, so a default box at the origin is
            // never encapsulated. With an empty list the centre stays at zero.
            var bounds = new Bounds();
            var isFirst = true;
            foreach (var r in renderers) {
                if (isFirst) {
                    bounds = r.bounds;
                    isFirst = false;
                    continue;
                }
                bounds.Encapsulate(r.bounds);
            }

            Child.localPosition = t.InverseTransformVector(t.position - bounds.center);
            return Child;
        }

    }
}
