using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using System;

namespace Quests
{
    [CreateAssetMenu(menuName = "Gunsmith/Level")]
    public class Level : ScriptableObject
    {
        /// <summary>
        /// Each Prevalence point adds one more copy to the draw pool, weighting the random pick.
        /// </summary>
        [Serializable]
        public class ContractDetials
        {
            public Quest QuestPrefab;
            [Tooltip("The higher prevalence the more likely this contract will be generated")]
            public int Prevalence = 1;

            public ContractDetials()
            {

            }

            public ContractDetials(Quest quest, int prev)
            {
                QuestPrefab = quest;
                Prevalence = prev;
            }
        }

        [Serializable]
        public class GOInvoke
        {
            public Mail mMail;
            /// <summary>
            /// Matched for equality against the sub-level passed to TryInvokeOnSubLevel.
            /// </summary>
            public int RequireWaitForContracts;
            public string ObjectName = "InvocableGameObject";
            public string Argument = "";
        }

        public Quest ProgressionQuestPrefab;

        /// <summary>
        /// If the player survives that many contracts on this level, they receive mail about proceeding to the next one. 
        /// </summary>
        public int RequiredContracts;

        public List<Mail> ProgressionMail = new List<Mail>();
        public bool EnabledRandomContracts = true;
        public List<ContractDetials> ContractsPool = new List<ContractDetials>();
        public List<GOInvoke> InvokeOnSubLevel = new List<GOInvoke>();
        public List<Quest.Skill> Skills = new List<Quest.Skill>();

        /// <summary>
        /// Returns at most number distinct prefabs, drawn by weight without replacement.
        /// </summary>
        public List<Quest> GetQuests(int number)
        {
            List<Quest> generatedContracts = new List<Quest>();
            List<Quest> processedPool = new List<Quest>();

            foreach (ContractDetials d in ContractsPool)
            {
                // Prevalence 3 puts three copies in the pool; zero or negative leaves the contract
                // out.
                for (int i = 0; i < d.Prevalence; i++)
                {
                    processedPool.Add(d.QuestPrefab);
                }
            }

            if (processedPool.Count > 0)
            {
                while (generatedContracts.Count < number && processedPool.Count > 0)
                {
                    // Random.value can return 1, making rnd equal to Count and out of range.
                    int rnd = Mathf.FloorToInt(UnityEngine.Random.value * processedPool.Count);
                    // Duplicate picks are dropped but still removed, so the loop always ends.
                    if (generatedContracts.Contains(processedPool[rnd]) == false) generatedContracts.Add(processedPool[rnd]);
                    processedPool.RemoveAt(rnd);
                }

                //This is the backup for overfiltering quest pools. For example if the pool contains 5 contracts having multiple of the same causes
                //the pool to absolutely have more contracts, but to filter them out it's needed to use different variants of contracts.
                //Like other quests, we don't check this if there's no contracts.
                if (ContractsPool.Count > 0 && generatedContracts.Count == 0)
                {
                    Debug.LogError(string.Format("Failed to generate quests on level: {0}!", this));
                    // Falls back to the first entries of ContractsPool in list order, ignoring
                    // weights.
                    for (int i = 0; i < number && i < ContractsPool.Count; i++)
                    {
                        generatedContracts.Add(ContractsPool[i].QuestPrefab);
                    }
                }
            }

            return generatedContracts;
        }

        public void TryInvokeOnSubLevel(int progressSubLevel)
        {
            foreach (GOInvoke inv in InvokeOnSubLevel)
            {
                // Every entry matching the sub-level fires, so several may trigger at once.
                if (inv.RequireWaitForContracts == progressSubLevel)
                {
                    Debug.Log(string.Format("{0} invoke on sub level: {1}, is mail: {2}.", this, progressSubLevel, inv.mMail));
                    // Entries without mail use the named Invocable; those with mail only send a
                    // letter.
                    if(inv.mMail == null)
                    {
                        //This is depraced
                        Invocable.TRY_INVOKE(inv.ObjectName, inv.Argument);
                    }
                    else
                    {
                        Player.INSTANCE.ReceiveLetter(new PlayerLetter(inv.mMail));
                    }
                }
            }
        }

        public override string ToString()
        {
            return "Level: " + name + ", " + ID;
        }

        public string ID = "Level";
    }
}
