/*
 * Obsolete-marked component that requires a UI Text and caches it in Awake; its Update body is
 * empty.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Loggly {
    [RequireComponent(typeof(Text))]
    [System.Obsolete]
    class QRrefText : MonoBehaviour {
        private Text mText;

        void Awake() {
            mText = GetComponent<Text>();
        }

        void Update() {

        }
    }
}
