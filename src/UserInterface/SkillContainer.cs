/*
 * Shows one required skill as an icon whose background color tells whether the player has it.
 * Hover enter and exit are forwarded to callbacks, with the skill's info text and this icon's
 * position.
 */
using System;
using Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class SkillContainer : MonoBehaviour
    {
        [SerializeField] private Image skillIcon = null;
        [SerializeField] private Image skillBg = null;
        [SerializeField] private Color skillPlayerHaveColor;
        [SerializeField] private Color skillPlayerDontHaveColor;
        [SerializeField] private ActionOnPointerHover mHover = null;
        public void Setup(SkillData skillData, bool playerHasSkill, Action<string, Vector3> onPointerEnter, Action onPointerExit)
        {
            skillIcon.sprite = skillData.skillIcon;
            skillBg.color = playerHasSkill ? skillPlayerHaveColor : skillPlayerDontHaveColor;
            
            // Position is read when the pointer enters, not at setup, so it follows where the icon
            // was laid out. Null callbacks are skipped.
            mHover.SetActions(() => onPointerEnter?.Invoke(skillData.skillInfo, transform.position), () => onPointerExit?.Invoke());
            
            gameObject.SetActive(true);
        }
    }
}
