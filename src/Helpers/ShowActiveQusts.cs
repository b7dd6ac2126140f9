/*
 * Rewrites its TextMeshPro text every frame: a header, then one dashed line for each entry in
 * Quest.ACTIVE_QUESTS, using each quest's ToString.
 */
using System.Text;
using TMPro;
using UnityEngine;

namespace Helpers
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    class ShowActiveQusts : MonoBehaviour
    {
        TextMeshProUGUI mTMPro;

        private void Awake() {
            mTMPro = GetComponent<TextMeshProUGUI>();
        }

        // Update is called once per frame
        void Update()
        {
            StringBuilder s = new StringBuilder("Active quests:\n");

            foreach (var q in Quest.ACTIVE_QUESTS) {
                s.AppendLine($"- {q}");
            }

            mTMPro.text = s.ToString();
        }
    }
}
