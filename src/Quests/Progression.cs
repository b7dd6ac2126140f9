/*
 * Grants skills the first time the player does each kind of work in a taken quest. OnQuestTaken
 * picks watchers by quest id. Coroutine watchers wait for a condition, then for the player to
 * leave the workspace, and then raise ShowNewSkillWindow with their skill. CNC and lathe quests
 * instead use one-shot jobFinished listeners. OnQuestFinished stops the tracked coroutines, and
 * GET_SKILLS is a static table of the skills each quest teaches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Workspaces;

namespace Quests
{
    class Progression : MonoBehaviour
    {
        [SerializeField] bool DEBUG;

        /// <summary>
        /// Handles of the coroutines started for the current quest, kept so OnQuestFinished can
        /// stop them. The listener-based watchers are not in this list.
        /// </summary>
        List<Coroutine> runningRoutines = new List<Coroutine>();
        /// <summary>
        /// Set by OnWoodworkingFinished and polled by WaitForMachine. It is reset each time a quest
        /// is taken.
        /// </summary>
        bool machineWorkFinished;



        /// <summary>
        /// Builds a new list on each call, so a caller can change it freely. A quest id not listed
        /// here gives an empty list.
        /// </summary>
        public static List<Quest.Skill> GET_SKILLS(QuestID id)
        {
            switch (id)
            {
                case QuestID.Customization:
                    List<Quest.Skill> requiredSkillsCustomization = new List<Quest.Skill>();
                    requiredSkillsCustomization.Add(Quest.Skill.Configuration);
                    requiredSkillsCustomization.Add(Quest.Skill.Maintenance);
                    requiredSkillsCustomization.Add(Quest.Skill.Customization);

                    return requiredSkillsCustomization;

                case QuestID.RustRemoval:
                    List<Quest.Skill> requiredSkillsRust = new List<Quest.Skill>();
                    requiredSkillsRust.Add(Quest.Skill.Metalworking);
                    requiredSkillsRust.Add(Quest.Skill.Oxidation);

                    return requiredSkillsRust;

                case QuestID.WoodFinishing:
                    List<Quest.Skill> requiredSkillsWood = new List<Quest.Skill>();
                    requiredSkillsWood.Add(Quest.Skill.Woodworking);
                    requiredSkillsWood.Add(Quest.Skill.WoodFinishing);

                    return requiredSkillsWood;
                case QuestID.CNC:
                    List<Quest.Skill> requiredSkillsCNC = new List<Quest.Skill>();
                    requiredSkillsCNC.Add(Quest.Skill.Milling);

                    return requiredSkillsCNC;
                case QuestID.Lathe:
                    List<Quest.Skill> requiredSkillsLathe = new List<Quest.Skill>();
                    requiredSkillsLathe.Add(Quest.Skill.Latheworking);

                    return requiredSkillsLathe;
                default:
                    return new List<Quest.Skill>();
            }
        }



        private void Start()
        {
            // Internetz.INSTANCE must already exist when Start runs.
            Internetz.INSTANCE.OnQuestTaken.AddListener(OnQuestTaken);
            Internetz.INSTANCE.OnQuestFinished.AddListener(OnQuestFinished);
        }

        private void OnQuestTaken(Quest q)
        {
            if (DEBUG) Debug.Log($"Progression: On quest taken, quest id: {q.mQuestID}.");

            machineWorkFinished = false;

            // Customization starts three watchers, one for each skill that GET_SKILLS lists for
            // it.
            if (q.mQuestID == QuestID.Customization)
            {
                runningRoutines.Add(StartCoroutine(WaitForGunworkTable(AssemblyTable.INSTANCE,
                                                                       Quest.Skill.Configuration)));
                runningRoutines.Add(StartCoroutine(WaitForGunworkTable(CustomizationTable.INSTANCE,
                                                                       Quest.Skill.Customization)));
                runningRoutines.Add(StartCoroutine(WaitForPartStatus(Phase.Procurement, 
                                                                     IsPartDirty, 
                                                                     Cleaning.INSTANCE, 
                                                                     Quest.Skill.Maintenance)));
            }
            else if (q.mQuestID == QuestID.RustRemoval)
            {
                runningRoutines.Add(StartCoroutine(WaitForPartStatus(Phase.Procurement, 
                                                                     IsPartRusted, 
                                                                     Sandblasting.INSTANCE, 
                                                                     Quest.Skill.Metalworking)));
                runningRoutines.Add(StartCoroutine(WaitForPartStatus(Phase.Procurement, 
                                                                     IsPartRustyOrBare, 
                                                                     OxidationBath.INSTANCE, 
                                                                     Quest.Skill.Oxidation)));
            }
            else if (q.mQuestID == QuestID.WoodFinishing)
            {
                // This listener sets machineWorkFinished, which the WaitForMachine coroutine
                // started next polls every frame.
                WoodworkingOps.INSTANCE.jobFinished.AddListener(OnWoodworkingFinished);
                runningRoutines.Add(StartCoroutine(WaitForMachine(WoodworkingOps.INSTANCE.mWorkspace,
                                                                     Quest.Skill.Woodworking)));
                runningRoutines.Add(StartCoroutine(WaitForPartStatus(Phase.Procurement, 
                                                                     IsAnyWoodBad, 
                                                                     WoodFinishTable.INSTANCE, 
                                                                     Quest.Skill.WoodFinishing)));
            }
            else if (q.mQuestID == QuestID.CNC)
            {
                // No coroutine here: the listener shows the skill window itself and removes itself
                // after the first finished job.
                CNCOps.INSTANCE.jobFinished.AddListener(OnCNCFinished);
            }
            else if (q.mQuestID == QuestID.Lathe)
            {
                LatheOps.INSTANCE.jobFinished.AddListener(OnLatheFinished);
            }
        }

        bool IsPartDirty(Part p)
        {
            // Broken parts never count as needing work, so a broken dirty part does not hold the
            // watcher back.
            return p.IsDirty && !p.IsBroken;
        }

        bool IsPartRusted(Part p)
        {
            return p.IsRusty && !p.IsBroken;
        }

        bool IsPartRustyOrBare(Part p)
        {
            return (p.IsRusty || p.IsBare) && !p.IsBroken;
        }

        bool IsAnyWoodBad(Part p)
        {
            // Any wood part that is not good counts, broken or not.
            return p.mTemplate.mSubstance == Substance.wood && !p.IsGood;
        }

        private void OnQuestFinished(Quest q)
        {
            foreach (Coroutine c in runningRoutines)
            {
                // Null handles are skipped.
                if (c != null)
                    StopCoroutine(c);
            }
            runningRoutines.Clear();
        }

        /// <summary>
        /// Works in two stages: wait until a gun is on the table, then wait until it is gone, and
        /// only then show the skill.
        /// </summary>
        IEnumerator WaitForGunworkTable(GunworkWorkspace w, Quest.Skill s)
        {
            while (w.CurrentlyWorkedOnGun == null)
                yield return null;

            if (DEBUG) Debug.Log($"Progression: Player put gun on {w}: {AssemblyTable.INSTANCE.CurrentlyWorkedOnGun}.");

            while (w.CurrentlyWorkedOnGun)
                yield return null;

            if (DEBUG) Debug.Log($"Progression: Player left {w}, gun: {AssemblyTable.INSTANCE.CurrentlyWorkedOnGun}.");

            ManageEvents.ShowNewSkillWindow.Invoke(s);
        }

        /// <summary>
        /// Works in three stages: wait for the phase, then wait until no part of the current gun
        /// meets the condition, then wait for the player to leave the workspace. If no part meets
        /// the condition when the phase begins, the second stage ends after one frame.
        /// </summary>
        IEnumerator WaitForPartStatus(Phase phase, Func<Part,bool> condition, Workspace workspace, Quest.Skill s)
        {
            if (DEBUG) Debug.Log($"Progression: Wait for part status: {phase}, {s}, {workspace}.");
            while (Quest.CURRENT_PHASE != phase)
                yield return null;

            if (DEBUG) Debug.Log($"Progression: {phase}.");

            bool waiting = true;
            while (waiting)
            {
                // The flag is rebuilt each frame, so the loop ends on the first frame in which
                // every part fails the condition.
                waiting = false;
                foreach (Part p in Quest.CURRENT_GUN.Configuration)
                {
                    if (condition(p))
                    {
                        waiting = true;
                        if (DEBUG) Debug.Log($"Progression: wait for: {p}.");
                    }
                }

                yield return null;
            }

            if (DEBUG) Debug.Log($"Progression: wait until leaving: {workspace}.");

            while (Player.CURRENT_WORKSPACE == workspace)
                yield return null;

            ManageEvents.ShowNewSkillWindow.Invoke(s);
        }

        /// <summary>
        /// Polls machineWorkFinished rather than listening, so a job that finished earlier in the
        /// same quest is still counted.
        /// </summary>
        IEnumerator WaitForMachine(Workspace workspace, Quest.Skill s)
        {
            if (DEBUG) Debug.Log($"Progression: Wait for machine: {workspace}, {s}.");

            while (!machineWorkFinished)
                yield return null;

            if (DEBUG) Debug.Log($"Progression: Wait for leaving: {workspace}, {s}.");

            while (Player.CURRENT_WORKSPACE == workspace)
                yield return null;

            ManageEvents.ShowNewSkillWindow.Invoke(s);
        }

        void OnWoodworkingFinished()
        {
            // Removing itself makes the listener one-shot for the quest.
            WoodworkingOps.INSTANCE.jobFinished.RemoveListener(OnWoodworkingFinished);
            machineWorkFinished = true;
        }

        void OnCNCFinished()
        {
            CNCOps.INSTANCE.jobFinished.RemoveListener(OnCNCFinished);
            ManageEvents.ShowNewSkillWindow.Invoke(Quest.Skill.Milling);
        }

        void OnLatheFinished()
        {
            LatheOps.INSTANCE.jobFinished.RemoveListener(OnLatheFinished);
            ManageEvents.ShowNewSkillWindow.Invoke(Quest.Skill.Latheworking);
        }
    }
}
