/*
 * Development helper: on start it instantiates QuestPrefabToStartWith and, if the clone has a
 * Quest component, passes that quest to Internetz.INSTANCE.PlayerTookQuest one second later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Helpers {
internal class DEV_AutostartQuest : MonoBehaviour {
        public GameObject QuestPrefabToStartWith = null;

        // Use this for initialization
        private void Start() {
            Quest q = null;
            if (QuestPrefabToStartWith) {
                q = Instantiate(QuestPrefabToStartWith).GetComponent<Quest>();
            }
            if (q) {
                StartCoroutine(WaitAndStartQuest(q));
            }
        }

        private IEnumerator WaitAndStartQuest(Quest q) {
            // WaitForSeconds counts scaled time, so a time scale of zero holds the quest back.
            yield return new WaitForSeconds(1);
            Internetz.INSTANCE.PlayerTookQuest(q);
        }
}
}
