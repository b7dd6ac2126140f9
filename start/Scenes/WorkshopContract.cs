// The Workshop scene's parts of a contract's life cycle that the other jobs leave out: the window that ends a contract
// when its packed case is back at the shipping area (EndQuestWindow: title, reward, parts costs, the diary's phases,
// the skills learnt, closed with Cancel), the new skill window (NewSkillWindow, closed with Escape), the skills' data
// (SkillsData), the progression that teaches skills on a level's progression contract (Quests.Progression, with the
// Player scene's objects as it outlives the workshop), and the parts summary that ends stripping hiding the table's
// Finish/Leave buttons while it is open.
using System;
using System.Collections.Generic;
using Helpers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UserInterface;
using Object = UnityEngine.Object;

namespace Start
{
    public static partial class Scenes
    {
        static partial void BuildWorkshopContract()
        {
            GameUI gameUI = Object.FindObjectOfType<GameUI>();
            // The summary shown once a gun is stripped gives the table's buttons, hidden since the last part came off, back when closed.
            Make.Get<PartsSummaryWindow>(gameUI, "partsSummaryWindow").gameObject.AddComponent<DisableWorkspaceButtonsOnEnable>();
            // Made once, beside Internetz whose events it listens to (it never lets go of them).
            Type progression = typeof(Player).Assembly.GetType("Quests.Progression");
            if (!Object.FindObjectOfType(progression))
                Make.Go("Progression", Internetz.INSTANCE.transform, progression);

            // The skills, each a name, a description and an icon.
            List<SkillData> skills = new List<SkillData>();
            foreach (Quest.Skill skill in Enum.GetValues(typeof(Quest.Skill)))
            {
                string key = skill.ToString().ToUpperInvariant();
                skills.Add(Make.Set(new SkillData { skill = skill, skillIcon = GameData.BlankSprite }, "locKeySkillName", "UI_PC/L_PC_SKILL_" + key,
                    "locKeySkillInfo", "Skills/" + key + "_INFO", "locKeySkillDesc", "Skills/" + key + "_DESC"));
            }
            Make.Set(Make.Go<SkillsData>("SkillsData"), "skills", skills);
            // The job board's rows show a contract's skills as icons, green when the player has the skill; pointed at, its description.
            QuestUI jobs = Object.FindObjectOfType<QuestUI>(true);
            SkillContainer container = jobs.SkillPrefab.GetComponent<SkillContainer>();
            if (container.transform.childCount == 0)
            {
                Make.Set(container, "skillIcon", Make.UI<Image>("Icon", container.transform), "skillBg", container.gameObject.AddComponent<Image>(),
                    "skillPlayerHaveColor", Color.green, "skillPlayerDontHaveColor", Color.red, "mHover", container.gameObject.AddComponent<ActionOnPointerHover>());
                Make.Set(jobs.skillDescriptionWindow, "descriptionText", Make.Text("Description", jobs.skillDescriptionWindow.transform), "displayRect", jobs.skillDescriptionWindow.transform);
            }

            NewSkillWindow newSkill = Make.Get<NewSkillWindow>(gameUI, "newSkillWindow");
            Make.Text("Title", newSkill.transform, "GAME_UI/L_NEW_SKILL");
            Make.Set(newSkill, "skillIcon", Make.UI<Image>("Icon", newSkill.transform), "skillName", Make.Text("Name", newSkill.transform),
                "skillDescription", Make.Text("Description", newSkill.transform), "leave", Make.Text("Leave", newSkill.transform));
            newSkill.gameObject.AddComponent(typeof(Player).Assembly.GetType("UserInterface.ReserveUserEscape"));

            // The end window: the contract's title, reward and parts costs, the gun's image, the diary's phases, the skills learnt and the
            // key that closes it (and leaves the shipping table).
            EndQuestWindow end = Make.Get<EndQuestWindow>(gameUI, "endQuestWindow");
            Transform t = end.transform;
            GameObject entry = UIPrefab("DiaryEntry", typeof(TextDisplay));
            entry.GetComponent<TextDisplay>().questTask = Make.Text("Phase", entry.transform);
            SkillIcon icon = UIPrefab("SkillIcon", typeof(SkillIcon)).GetComponent<SkillIcon>();
            Make.Set(icon, "text", Make.Text("Name", icon.transform), "image", Make.UI<Image>("Icon", icon.transform));
            TextMeshProUGUI title = Make.Text("Title", t), description = Make.Text("Description", t);
            TextMeshProUGUI reward = Make.Text("Reward", Make.Text("RewardLabel", t, "GAME_UI/L_END_QUEST_REWARD").transform);
            TextMeshProUGUI costs = Make.Text("Costs", Make.Text("CostsLabel", t, "GAME_UI/L_END_QUEST_COSTS").transform);
            Transform images = Make.UI("GunImages", t).transform;
            Make.Text("DiaryLabel", t, "GAME_UI/L_END_QUEST_DIARY");
            GridLayoutGroup diary = Make.UI<GridLayoutGroup>("Diary", t);
            Make.Text("SkillsLabel", t, "GAME_UI/L_END_QUEST_SKILLS");
            Transform skillIcons = Make.UI("Skills", t).transform;
            NavigationKeyDisplay esc = Object.Instantiate(Make.Get<GameObject>(Make.Get<GameNavigationWindow>(gameUI, "gameNavigation"), "navigationKeyDisplay"), t).GetComponent<NavigationKeyDisplay>();
            Make.Set(end, "questName", title, "questDescription", description, "questReward", reward, "questCosts", costs, "moneyEarned", Make.Text("Earned", t),
                "gunImages", GameData.Guns.ConvertAll(g => Make.UI<Image>(g.GunID, images)).ToArray(), "listEntryPrefab", entry, "listEntriesLayout", diary,
                "visibility", end.GetComponent<CanvasGroup>(), "listEntriesWindow", diary.transform, "resizableWindow", t, "escKeyDisplay", esc,
                "skillIconPrefab", icon, "skillIconsParent", skillIcons);
            end.gameObject.AddComponent(typeof(Player).Assembly.GetType("UserInterface.ReseverUserCancel"));
        }
    }
}
