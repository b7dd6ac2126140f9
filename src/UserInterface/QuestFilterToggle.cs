/*
 * A toggle that adds one skill to, or removes it from, QuestUI's available-jobs filter.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class QuestFilterToggle : MonoBehaviour
    {
        [SerializeField] private QuestUI questUI = null;
        [SerializeField] private Toggle toggle = null;
        [SerializeField] private Quest.Skill skill = Quest.Skill.none;

        private void Awake()
        {
            toggle.onValueChanged.RemoveAllListeners();
            toggle.onValueChanged.AddListener(SetFilter);
        }

        private void OnEnable()
        {
            // Turning a toggle that is on to off fires SetFilter, which flips the skill's
            // membership once more.
            toggle.isOn = false;
        }

        /// <summary>
        /// The bool is ignored, and each change flips the skill's membership in the filter.
        /// </summary>
        private void SetFilter(bool set)
        {
            questUI.UserSetFilterBySkill(skill);
        }
    }
}
