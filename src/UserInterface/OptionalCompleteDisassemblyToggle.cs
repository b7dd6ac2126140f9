/*
 * Keeps a toggle in step with the current quest and forwards user changes to the gun on the
 * assembly table. A quest that requires complete disassembly forces the toggle on and locks it;
 * any other quest unlocks it and resets it to off.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Workspaces;

namespace UserInterface
{
    [RequireComponent(typeof(Toggle))]
    class OptionalCompleteDisassemblyToggle : MonoBehaviour
    {
        Toggle mToggle;

        void Awake()
        {
            mToggle = GetComponent<Toggle>();
            mToggle.onValueChanged.AddListener(OnToggle);

            ManageEvents.QuestChangedEvent.AddListener(OnQuestChanged);
            // Syncs once at start for the quest that is already current.
            OnQuestChanged(Quest.CURRENT_QUEST);
        }

        void OnDestroy()
        {
            ManageEvents.QuestChangedEvent.RemoveListener(OnQuestChanged);
        }

        void OnQuestChanged(Quest q)
        {
            // With no quest, the toggle is left as it is.
            if (q)
            {
                if (q.requiresCompleteDisassembly)
                {
                    // SetIsOnWithoutNotify keeps quest-driven changes from reaching OnToggle, so
                    // only user clicks change the gun.
                    mToggle.SetIsOnWithoutNotify(true);
                    mToggle.interactable = false;
                }
                else
                {
                    mToggle.interactable = true;
                    mToggle.SetIsOnWithoutNotify(false);
                }
            }
        }

        void OnToggle(bool b)
        {
            // Ignored when no gun is on the table; otherwise the parts list is redrawn for the
            // current phase to reflect the choice.
            if (AssemblyTable.INSTANCE.CurrentlyWorkedOnGun)
            {
                AssemblyTable.INSTANCE.CurrentlyWorkedOnGun.SetOptionalCompleteDisassembly(b);
                AssemblyTable.INSTANCE.ShowPartsList(Quest.CURRENT_PHASE, false);
            }
        }
    }
}
