/*
 * A Contract asset adds one quest prefab to, or takes it out of, the ContractsPool lists of the
 * levels named in its Prevalences. Apply updates or appends a pool entry for each level, using
 * that level's weight, and Remove deletes the matching entry. Both walk Prevalences in order, and
 * when an entry cannot be used they log an error and go on with the next one.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

namespace Quests
{
    // A contract that looks like a single asset, but applies to all levels.
    [CreateAssetMenu(menuName ="Gunsmith/Contract")]
    public class Contract : ScriptableObject
    {
        /// <summary>
        /// Pairs one level with the weight that Apply writes into that level's pool entry; the
        /// default weight is 1.
        /// </summary>
        [System.Serializable]
        public class LevelPrevalence
        {
            public Level mLevel;
            public int Prevalence = 1;
        }
    
        public Quest                    QuestPrefab;
        public List<LevelPrevalence>    Prevalences = new List<LevelPrevalence>();
        
        [SerializeField] private bool   DEBUG;
        
        public void Apply()
        {
            if (DEBUG) Debug.Log($"Apply: {this}.");

            // An entry needs both a level and a QuestPrefab; otherwise only an error is logged and
            // that level's pool is left as it is.
            foreach (var mPrevalence in Prevalences)
            {
                bool valueFound = false;
                if (mPrevalence.mLevel && QuestPrefab)
                {
                    // Only the first pool entry whose QuestPrefab matches is updated, because the
                    // break ends the search, so a second matching entry keeps its old weight.
                    foreach (var questPool in mPrevalence.mLevel.ContractsPool)
                    {
                        if (questPool.QuestPrefab == QuestPrefab)
                        {
                            questPool.Prevalence = mPrevalence.Prevalence;
                            valueFound = true;
                            
                            if (DEBUG)                            
                                Debug.Log($"{this} Found assignment in {mPrevalence.mLevel}.");
                            
                            break;
                        }
                    }
                    
                    // No match means the prefab is not yet in this level's pool, so a new
                    // ContractDetials with this weight is appended; a second Apply then finds and
                    // updates that entry instead of adding another.
                    if (!valueFound)
                    {
                        if (DEBUG)            
                            Debug.Log($"{this} didn't find assignment in {mPrevalence.mLevel}, creating.");
                        
                        mPrevalence.mLevel.ContractsPool.Add(new Level.ContractDetials(QuestPrefab, mPrevalence.Prevalence));
                    }
                }
                else
                {
                    Debug.LogError($"{this} is invalid!");
                }
            }
        }

        public void Remove()
        {            
            if (DEBUG) Debug.Log($"Remove: {this}.");
            
            foreach (var mPrevalence in Prevalences)
            {
                // Unlike Apply, only the level is checked here. The first pool entry with a
                // matching QuestPrefab is removed, and a level without a match is left untouched.
                if (mPrevalence.mLevel)
                {
                    Level.ContractDetials targetPool = null;
                    foreach (var questPool in mPrevalence.mLevel.ContractsPool)
                    {
                        if (questPool.QuestPrefab == QuestPrefab)
                        {
                            questPool.Prevalence = mPrevalence.Prevalence;
                            targetPool = questPool;
                            break;
                        }
                    }

                    if (targetPool != null)
                    {
                        if (DEBUG) Debug.Log($"{this} found assignment in {mPrevalence.mLevel}, removing.");
                            
                        mPrevalence.mLevel.ContractsPool.Remove(targetPool);
                    }
                }
                else
                {
                    Debug.LogError(string.Format("{0} is invalid!", this.ToString()));
                }
            }
        }

        public override string ToString()
        {
            return "Contract: " + this.name;
        }
    }
}
