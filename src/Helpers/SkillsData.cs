/*
 * Maps each Quest.Skill to an icon and a localised name, info and description, through a static
 * lookup on the first instance to wake. GET_SKILL_DATA returns false with null data when no
 * instance exists. The instance logs an error and returns false when the skill has no entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Helpers
{
    public class SkillsData : MonoBehaviour
    {
        [SerializeField] List<SkillData> skills;
        public static SkillsData INSTANCE;

        private void Awake() {
            if (INSTANCE == null) INSTANCE = this;
        }

        /// <summary>
        /// A linear search that returns the first entry with a matching skill, so later duplicates
        /// are never reached.
        /// </summary>
        bool GetSkillData(Quest.Skill skill, out SkillData data) {
            for (int i = 0; i < skills.Count; i++) {
                if (skills[i].skill == skill) {
                    data = skills[i];
                    return true;
                }
            }
            Debug.LogError($"Get skill data failed! No data for: {skill}!");
            data = null;
            return false;
        }

        public static bool GET_SKILL_DATA(Quest.Skill skill, out SkillData data) {
            if (INSTANCE) {
                return INSTANCE.GetSkillData(skill, out data);
            }
            data = null;
            return false;
        }
    }

    [System.Serializable]
    public class SkillData
    {
        [SerializeField] string locKeySkillName;
        [SerializeField] string locKeySkillInfo;
        [SerializeField] string locKeySkillDesc;

        public Quest.Skill skill;
        public Sprite skillIcon;

        /// <summary>
        /// Translations are looked up on every read, so they follow the current language.
        /// </summary>
        public string skillName => I2.Loc.LocalizationManager.GetTranslation(locKeySkillName);
        public string skillInfo => I2.Loc.LocalizationManager.GetTranslation(locKeySkillInfo);
        public string skillDesc => I2.Loc.LocalizationManager.GetTranslation(locKeySkillDesc);
    }
}
