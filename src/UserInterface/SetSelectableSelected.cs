/*
 * When the flag is set, selects the given Selectable each time this object is enabled, and also
 * calls its OnSelect directly with no event data.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class SetSelectableSelected : MonoBehaviour
    {
        public bool selectAlwaysFirstSelected = false;
        public Selectable firstSelected;

        private void OnEnable()
        {
            if (selectAlwaysFirstSelected)
            {
                firstSelected.Select();
                firstSelected.OnSelect(null);
            }
        }
    }
}
