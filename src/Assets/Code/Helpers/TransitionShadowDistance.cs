/*
 * While the player is inside boxCollider, blends the global shadow distance between two values
 * according to the player's z offset from this object, across a two-unit band. Two frames after
 * start, the negative-side value is replaced by the quality settings' shadow distance.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Code.Helpers {
internal class TransitionShadowDistance : MonoBehaviour {
    [SerializeField] private float maxPositiveZShadowDistance = 100;
    [SerializeField] private float maxNegativeZShadowDistance = 400;
    [SerializeField] private BoxCollider boxCollider;
    
    void Start() {
        StartCoroutine(WaitAndSetMaxNegZShadDist());
    }

    IEnumerator WaitAndSetMaxNegZShadDist() {
        yield return null; yield return null;
        maxNegativeZShadowDistance = QualitySettings.shadowDistance;
    }

    void Update() {	// smoothen the shadow changes
            if (boxCollider.bounds.Contains(Player.INSTANCE.transform.position)) {
                float toSmooth = this.transform.position.z - Player.INSTANCE.transform.position.z;
                
                // For example, this object at z 10 and the player at z 9.5 give 0.5, which maps to
                // (0.5+1)/2 = 0.75. With 400 and 100 the distance becomes 400 + 0.75·(100−400) =
                // 175.
                toSmooth = Mathf.Clamp(toSmooth, -1f, 1);
                toSmooth = (toSmooth + 1f) / 2f;                    // set between 0 and 1

                QualitySettings.shadowDistance = Mathf.Lerp(maxNegativeZShadowDistance, maxPositiveZShadowDistance, toSmooth);
            Debug.Log(toSmooth);
        }
        }
}
}
