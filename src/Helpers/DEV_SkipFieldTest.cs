/*
 * On start, logs one line for each Gun found in the scene; it changes no game state.
 */
using UnityEngine;

namespace Helpers
{
	[System.Obsolete]
    class DEV_SkipFieldTest : MonoBehaviour
    {
        private void Start()
        {
            foreach (var gun in FindObjectsOfType<Gun>())
            {
                Debug.Log(string.Format("Faking field test for: {0}", gun));
            }
        }
    }
}
