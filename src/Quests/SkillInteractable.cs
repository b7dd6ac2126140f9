/*
 * Sets a Selectable's interactable state on Start when the player already has a given skill. SetTo
 * can be called again later with a new skill list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Quests
{
    public class SkillInteractable : MonoBehaviour
    {
        public Quest.Skill mSkill;
        public bool toBeInteractable = true;
        public Selectable mSelectable;
        // Start is called before the first frame update
        void Start()
        {
            SetTo(Player.INSTANCE.Skills);
        }

        public void SetTo(List<Quest.Skill> skills)
        {
            // Without the skill, the interactable state is left as it is.
            if (skills.Contains(mSkill))
            {
                mSelectable.interactable = toBeInteractable;
            }

        }
    }
}
