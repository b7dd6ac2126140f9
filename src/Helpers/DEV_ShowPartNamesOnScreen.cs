/*
 * Puts a pooled TextMeshPro label at the screen position of each active part mesh of the current
 * gun, showing its template PartName. Generate rebuilds the labels and Hide clears them.
 */
using TMPro;
using UnityEngine;

namespace Helpers
{
    class DEV_ShowPartNamesOnScreen : MonoBehaviour
    {
        [SerializeField]
        private GameObject textPrefab;
        private ComponentPool<TextMeshProUGUI> textsPool;

        void Awake()
        {
            textsPool = new ComponentPool<TextMeshProUGUI>(textPrefab);
        }

        public void Generate()
        {
            // All pooled labels are turned off first, so parts that are no longer visible lose
            // their labels.
            textsPool.SetPooledActive(false);
            if (Quest.CURRENT_GUN)
            {
                foreach (var part in Quest.CURRENT_GUN.Configuration)
                {
                    var pMesh = part.mMesh;
                    if (pMesh.gameObject.activeInHierarchy)
                    {
                        var t = textsPool.GetObj(transform);
                        t.text = part.mTemplate.PartName;
                        // Positions are set once per Generate call; the labels do not follow the
                        // camera afterwards.
                        t.transform.position = Camera.main.WorldToScreenPoint(pMesh.transform.position);
                    }
                }
            }
            else
            {
                Debug.LogError("No current gun!");
            }
        }

        public void Hide()
        {
            textsPool.SetPooledActive(false);
        }
    }
}
