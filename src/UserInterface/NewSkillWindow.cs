/*
 * Displays a newly gained skill's icon, name and description from the skill data table. Whenever
 * the window is enabled, it also refreshes the localized leave prompt and plays a UI sound.
 */
using FMODUnity;
using Helpers;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class NewSkillWindow : MonoBehaviour
    {
        [SerializeField] private Image skillIcon = null;
        [SerializeField] private TextMeshProUGUI skillName = null;
        [SerializeField] private TextMeshProUGUI skillDescription = null;
        [SerializeField] private TextMeshProUGUI leave = null;

        public void ShowNewSkill(Quest.Skill skill)
        {
            Debug.Log(string.Format("Show new skill window for: {0}.", skill));

            SkillData skillData;
            // The window opens only when data exists for the skill; otherwise its state is left
            // unchanged.
            if (SkillsData.GET_SKILL_DATA(skill, out skillData))
            {
                skillName.text = skillData.skillName;
                skillDescription.text = skillData.skillDesc;
                skillIcon.sprite = skillData.skillIcon;
                gameObject.SetActive(true);
            }
        }

        private void OnEnable()
        {
            // Set in OnEnable so the prompt text is refreshed on each opening.
            leave.text = LocalizationManager.GetTranslation("GAME_UI/L_NEW_SKILL_WINDOW_PRESS_TO_ESC", true, 0, true, true);
            RuntimeManager.PlayOneShot("event:/UI/Other/closeTutorial", new Vector3());
        }
    }
}
