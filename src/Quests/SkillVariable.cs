/*
 * On Start, and whenever SetTo is called, switches a GameObject on or off if the player has a
 * given skill. Without that skill the object is left as it is.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quests
{
    public class SkillVariable : MonoBehaviour
    {
        public Quest.Skill mSkill;
        public bool ToBeEnabled = true;
        public GameObject mObj;
        // Start is called before the first frame update
        void Start()
        {
            SetTo(Player.INSTANCE.Skills);
        }

        public void SetTo(List<Quest.Skill> skills)
        {
            if (skills.Contains(mSkill)) {
                mObj.SetActive(ToBeEnabled);
            }

        }
    }
}
