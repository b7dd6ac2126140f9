/*
 * A row in the available jobs list. Setup fills in the quest text and reward, one skill icon per
 * required skill, and the accept button. Update highlights the row while the mouse is over it,
 * using a separate color for progression quests.
 */
using System;
using System.Collections.Generic;
using Helpers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UserInterface
{
    [RequireComponent(typeof(RectTransform), typeof(Image))]
    public class QuestListing : QuestListingDisplay
    {
        public Color imgColorHighlighted = Color.yellow;
        public Color imgColorProgressionHL = Color.yellow;
        public Button BtAccept;
        public GameObject LineObj;
        public GameObject skillDisplay;
        public RectTransform ParentOfSkills;

        /// <summary>
        /// Created on the first Setup rather than in Awake, and reused across later Setups.
        /// </summary>
        private ComponentPool<SkillContainer> skillDisplays;
        private RectTransform mRect;
        private Image mImage;
        private Color imgColorNormal;
        private bool isProgressionQuest;

        private void Awake()
        {
            mRect = GetComponent<RectTransform>();
            mImage = GetComponent<Image>();
            // The inspector color, restored whenever the mouse is outside the row.
            imgColorNormal = mImage.color;
        }
        
        public void Setup(Quest quest, List<SkillData> skillsData, UnityEngine.Events.UnityAction onClick, Action<string, Vector3> onSkillEnter, Action onSkillExit, bool playerHasSkills, bool showLine)
        {
            SetQuestData(quest, $"${quest.Reward}");
            
            if (skillDisplays == null)
            {
                skillDisplays = new ComponentPool<SkillContainer>(skillDisplay);
            }
            
            // Clears the icons left from a previous Setup before new ones are taken from the pool.
            skillDisplays.SetPooledActive(false);
            
            for (int i = 0; i < skillsData.Count; i++)
            {
                skillDisplays.GetObj(ParentOfSkills).Setup(skillsData[i], playerHasSkills, onSkillEnter, onSkillExit);
            }

            LineObj.SetActive(showLine);

            // Accept is clickable only when the player has every required skill.
            BtAccept.interactable = playerHasSkills;
            
            // Replacing the listener keeps one accept action per reused row.
            BtAccept.onClick.RemoveAllListeners();
            BtAccept.onClick.AddListener(onClick);

            isProgressionQuest = (quest.mQuestID != Quests.QuestID.Normal);
        }

        private void Update()
        {
            // Each frame, the mouse position is taken relative to the row's position and tested
            // against its rect.
            if (mRect.rect.Contains(Input.mousePosition - transform.position))
            {
                mImage.color = isProgressionQuest ? imgColorProgressionHL : imgColorHighlighted;
            }
            else
            {
                mImage.color = imgColorNormal;
            }
        }
    }
}
