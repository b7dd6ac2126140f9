using Controllers;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace UserInterface
{
    /// <summary>
    /// Summary window shown at quest end. It starts fully transparent and only becomes visible
    /// after ResizeWindow has measured the laid-out children, so the player never sees the unsized
    /// frame.
    /// </summary>
    public class EndQuestWindow : MonoBehaviour
    {
        // Fields
        // Quest name field
        [SerializeField]
        private TextMeshProUGUI questName;
        // Quest description field
        [SerializeField]
        private TextMeshProUGUI questDescription;
        // Quest reward field
        [SerializeField]
        private TextMeshProUGUI questReward;
        // Quest start costs field
        [SerializeField]
        private TextMeshProUGUI questCosts;
        // Quest start balance field
        [SerializeField]
        private TextMeshProUGUI moneyEarned;

        [SerializeField]
        private Image[] gunImages;

        // List entry prefab field
        [SerializeField]
        private GameObject listEntryPrefab;
        // Grid layout group component
        [SerializeField]
        private GridLayoutGroup listEntriesLayout;
        // Cancas group for window's visibility 
        [SerializeField]
        private CanvasGroup visibility;
        // Rect transform for entries container children
        [SerializeField]
        private RectTransform listEntriesWindow;
        // Rect transform for background of the window that will be resized
        [SerializeField]
        private RectTransform resizableWindow;

        // Display of postgame leave buttons
        [SerializeField]
        private NavigationKeyDisplay escKeyDisplay;

        // Icon prefab
        [SerializeField]
        private SkillIcon skillIconPrefab;

        // Skills parent object
        [SerializeField]
        private Transform skillIconsParent;

        // Component pool of list entries
        private ComponentPool<TextDisplay> listEntryDisplaysPool;

        // Component pool of skill icons
        private ComponentPool<SkillIcon> skillIconsPool;

        // Amount of list entries
        private int entries;

        // Values, that list container window will scale with
        private int minEntriesWindowWidth = 820;
        /// <summary>
        /// The window width is this base plus one offset for each full row of diary entries,
        /// counted by the grid's constraintCount.
        /// </summary>
        private int resizableWindowBaseWidth = 2500;
        private int resizableWindowOffset = 264;

        // Action, that will be performed on window close
        private System.Action onDisableWindow;

        public void ShowQuestEndWindow(Quest quest, System.Action onDisable)
        {
            // Hide until resize
            visibility.alpha = 0f;
            // For game restart
            onDisableWindow = onDisable;
            // The sound is added after the caller's action, so on close the caller's action runs
            // first and then the sound plays.
            onDisableWindow += () => FMODUnity.RuntimeManager.PlayOneShot(AudioController.UISoundsDictionary[UISounds.closeTutorial]);

            // The object is activated before the texts and pools are filled. ResizeWindow is a
            // coroutine, so it can only start on an active object.
            gameObject.SetActive(true);
            // Basic quest info fields
            questName.text = quest.Title;
            questReward.text = quest.Reward.ToString();
            questCosts.text = string.Format("{0}/{1}", quest.PartsBudgetUsed, quest.PartsBudget);

            // Only one gun image is ever enabled. It is the one whose GameObject name equals the
            // template's GunID.
            ShowGunImage(quest.mGun.mTemplate);

            // Skills earned

            #region Skills

            entries = 0;

            // Component pool for list entries
            if (listEntryDisplaysPool == null)
            {
                // The pools are built lazily on the first show and reused afterwards. Every entry
                // from the previous show is disabled before new ones are taken.
                listEntryDisplaysPool = new ComponentPool<TextDisplay>(listEntryPrefab);
            }
            // Disable all pooled entries
            listEntryDisplaysPool.SetPooledActive(false);

            // Component pool for skill icons
            if (skillIconsPool == null)
            {
                skillIconsPool = new ComponentPool<SkillIcon>(skillIconPrefab.gameObject);
            }
            // Disable all pooled icons
            skillIconsPool.SetPooledActive(false);

            // Display earned skills
            foreach (Quest.Skill skill in Quests.Progression.GET_SKILLS(quest.mQuestID))
            {
                Helpers.SkillData skillData;
                // Skills without data are skipped silently, so the icon count can be lower than
                // the number of skills earned.
                if (Helpers.SkillsData.GET_SKILL_DATA(skill, out skillData))
                {
                    // Show icon
                    skillIconsPool.GetObj(skillIconsParent).Setup(skillData.skillName, skillData.skillIcon);
                }
            }

            // Diary container
            List<string> diaryStrings = quest.mDiary.DiaryContent();
            // Display diary contents
            for (int i = 0; i < diaryStrings.Count; i++)
            {
                TextDisplay textDisplay = listEntryDisplaysPool.GetObj(listEntriesWindow);
                // Increment amount of entries
                entries++;
                textDisplay.SetDisplay(diaryStrings[i]);
            }

            #endregion

            // Navigation
            escKeyDisplay.SetNavigationKey(new KeyDisplayData(RedefinableID.Cancel, (LocalizeConfig)null), false);

            // windows resize and self show
            StartCoroutine(ResizeWindow());
        }

        /// <summary>
        /// All gun images are cleared first, so nothing from a previous quest stays visible when no
        /// name matches.
        /// </summary>
        private void ShowGunImage(TemplGun questGunTemplate)
        {
            // This only logs. With a null render, the matched image is still enabled but shows no
            // sprite.
            if (questGunTemplate.gunRender == null)
            {
                Debug.LogError("No end quest image for: " + questGunTemplate.GunName + "!");
            }

            Image gunImage = null;
            for (int i = 0; i < gunImages.Length; i++)
            {
                gunImages[i].sprite = null;
                gunImages[i].enabled = false;
                if (gunImages[i].name == questGunTemplate.GunID)
                {
                    gunImage = gunImages[i];
                }
            }

            if (gunImage != null)
            {
                gunImage.sprite = questGunTemplate.gunRender;
                gunImage.enabled = true;
            }
            else
            {
                Debug.LogError("No end quest image for: " + questGunTemplate.GunName + "!");
            }
        }

        // Resize container so all children fit in
        private IEnumerator ResizeWindow()
        {
            // Wait until UI elements fit in their parents
            yield return new WaitForEndOfFrame();

            // Calculate width of the black background and the LIST ENTRIES header container
            Vector2 windowSize = listEntriesWindow.sizeDelta;
            windowSize.x = Mathf.Max(listEntriesLayout.minWidth, minEntriesWindowWidth);
            listEntriesWindow.sizeDelta = windowSize;

            // Calculate entire width of the window
            Vector2 resizableWindowSize = resizableWindow.sizeDelta;
            // The division is rounded down, so only complete rows add width. For example, 7
            // entries with constraintCount 3 gives 2500 + 2 * 264 = 3028. A constraintCount of 0
            // would make the float division infinite.
            resizableWindowSize.x = resizableWindowBaseWidth + Mathf.FloorToInt((float)entries / (float)listEntriesLayout.constraintCount) * resizableWindowOffset;
            resizableWindow.sizeDelta = resizableWindowSize;

            // Show window after all size changes
            visibility.alpha = 1f;
        }

        /// <summary>
        /// Disabling the object by any means runs the close action and plays the sound. A window
        /// that was never shown does nothing here.
        /// </summary>
        private void OnDisable()
        {
            // Return to main menu if finished story quest
            onDisableWindow?.Invoke();
        }  
    }
}
