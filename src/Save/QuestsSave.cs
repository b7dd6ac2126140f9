/*
 * Save-game snapshots for a quest and its gun. SaveGunContainer copies a Quest's progress, client,
 * budget, requirements and case pose into plain fields. It turns Template references into part-ID
 * strings and splits the PartStatuses dictionary into parallel key and value lists. When asked, it
 * also captures the case placement and a SaveGun, which records the gun's configuration, test
 * results and firing-mechanism state. Both classes and PartsQuality keep parameterless
 * constructors for deserialization.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

namespace Save
{
	/// <summary>
	/// Covers whole quest, can intepret into Save Gun Container.
	/// </summary>
	[System.Serializable]
    public class SaveGunContainer
    {
        /// <summary>
        /// One initial-quality rule: which part IDs may be affected and how many of them are.
        /// </summary>
        [System.Serializable]
        public class PartsQuality
        {
            public List<string> affectedPartsID;
            public int affectedPartsAmount;

            /// <summary>
            /// Parameterless constructor used when deserializing.
            /// </summary>
            public PartsQuality() { }

            public PartsQuality(List<string> partsID, int partsAmount)
            {
                affectedPartsID = partsID;
                affectedPartsAmount = partsAmount;
            }

            /// <summary>
            /// Converts a runtime container by replacing each template with its PartID, in the same
            /// order.
            /// </summary>
            public PartsQuality(PartsQualContainer q)
            {
                affectedPartsID = new List<string>();
                foreach (var template in q.PartsCanBeAffected)
                {
                    affectedPartsID.Add(template.PartID);
                }
                affectedPartsAmount = q.NumberOfPartsAffected;
            }
        }

        #region Quest
        /// <summary>
        /// The fields below are filled by the Quest constructor.
        /// </summary>
        [SerializeField] public Phase phase;
        [SerializeField] public Phase phaseToDisplay;
        [SerializeField] public List<Phase> requiredPhases;
        [SerializeField] public List<QuestPhaseStatus> questPhasesStatus;

        [SerializeField] public bool wasActiveAtSave;
        [SerializeField] public bool isPaused;
        [SerializeField] public bool isGunOwned;
        [SerializeField] public bool isGunSold;
        [SerializeField] public bool requiresCompleteDisassembly;

        [SerializeField] public Quests.Diary diary;

        [SerializeField] public string questObjectName;

        [SerializeField] public string localizationKeyTitle;
        [SerializeField] public string localizationKeyDescription;
        [SerializeField] public string localizationKeyCongratsMail;


        [SerializeField] public string QuestGiverName;
        [SerializeField] public string QuestGiverSurname;
        [SerializeField] public string QuestGiverMail;

        [SerializeField] public string gunBuyer;

        // Temp QuestID and QuestNumber
        [SerializeField] public Quests.QuestID questID;
        [SerializeField] public int questNumber;

        [SerializeField] public int partsBudget;
        [SerializeField] public int partsBudgetUsed;
        [SerializeField] public int reward;
        [SerializeField] public int moneySpent;
        [SerializeField] public float xpReward;
        [SerializeField] public List<AttachmentFeature> requiredAttachments;
        [SerializeField] public List<SubstanceFeature> requiredSubstances;
        [SerializeField] public PaintingFeature requiredPainting;

        /// <summary>
        /// Keys and values line up by index; both come from the same dictionary, whose Keys and
        /// Values enumerate in matching order.
        /// </summary>
        [SerializeField] public List<string> partStatusesKeys;
        [SerializeField] public List<ClientsPartStatus> partStatusesValues;

        /// <summary>
        /// All four stay null when the quest had no PartsInitialQuality.
        /// </summary>
        [SerializeField] public PartsQuality partsInitialQualityDamaged;
        [SerializeField] public PartsQuality partsInitialQualityRusted;
        [SerializeField] public PartsQuality partsInitialQualityDirty;
        [SerializeField] public PartsQuality partsInitialQualityMissing;

        [SerializeField] public string localizationKeyGunName;

        [SerializeField] public string gunID;
        [SerializeField] public ExtraProperty gunSpecialDamage;
        [SerializeField] public int subConfigIndex;
        [SerializeField] public int desiredSubConfigIndex;
        [SerializeField] public Surface desiredSurface;

        [SerializeField] public List<Quest.Skill> requiredSkills;
        [SerializeField] public bool requireWorkshopTest;
        [SerializeField] public float requirePoints;
        [SerializeField] public float pointsFromShooting;

        /// <summary>
        /// World pose of the case plus the local poses of its packed gun and root; they are set
        /// only when the gun is saved.
        /// </summary>
        [SerializeField] public Vector3 casePosition;
        [SerializeField] public Quaternion caseRotation;

        [SerializeField] public Quaternion packGunLocalRot;
        [SerializeField] public Quaternion packRootLocalRot;
        [SerializeField] public Vector3 packGunLocalPos;
        [SerializeField] public Vector3 packRootLocalPos;
        [SerializeField] public bool caseIsOpen;
        #endregion

        /// <summary>
        /// Null when the container was built with saveQuestGun false or when building SaveGun
        /// threw.
        /// </summary>
        [SerializeField] public SaveGun gun;

        public SaveGunContainer()
        {
        }

        public SaveGunContainer(Quest quest, bool saveQuestGun = true)
        {
            Debug.Log($"Saving quest: {quest}, is saving gun: {saveQuestGun}");
            phase = quest.CurrentPhase;
            phaseToDisplay = quest.PhaseToDisplay;
            requiredPhases = quest.RequiredPhases;
            questPhasesStatus = quest.QuestPhasesStatus;
            // True only for the quest that is current at save time.
            wasActiveAtSave = Quest.CURRENT_QUEST == quest;
            isPaused = quest.IsPaused;
            isGunOwned = quest.IsOwnedGun;
            isGunSold = quest.IsGunSold;
            requiresCompleteDisassembly = quest.requiresCompleteDisassembly;
            diary = quest.mDiary;
            questObjectName = quest.name;
            localizationKeyTitle = quest.localizationKeyTitle;
            localizationKeyDescription = quest.localizationKeyDescription;
            localizationKeyCongratsMail = quest.localizationKeyCongratsMail;


            QuestGiverName = quest.QuestClient.Name;
            QuestGiverSurname = quest.QuestClient.Surname;
            QuestGiverMail = quest.QuestClient.Email;

            gunBuyer = quest.GunBuyer;

            // Temp QuestID and QuestNumber
            questID = quest.mQuestID;
            questNumber = quest.QuestID;

            partsBudget = quest.PartsBudget;
            partsBudgetUsed = quest.PartsBudgetUsed;
            reward = quest.Reward;
            moneySpent = quest.MoneySpent;
            xpReward = quest.XPReward;
            requiredAttachments = quest.RequiredAttachments;
            requiredSubstances = quest.RequiredSubstances;
            requiredPainting = quest.RequiredPainting;

            // Part statuses are saved only together with initial quality; without it, both key and
            // value lists stay null.
            if (quest.PartsInitialQuality != null)
            {
                partStatusesKeys = GetTemplatesPartsID(quest.PartStatuses.Keys.ToList());
                partStatusesValues = quest.PartStatuses.Values.ToList();
                partsInitialQualityDamaged = new PartsQuality(GetTemplatesPartsID(quest.PartsInitialQuality.DamagedParts.PartsCanBeAffected), quest.PartsInitialQuality.DamagedParts.NumberOfPartsAffected);
                partsInitialQualityRusted = new PartsQuality(GetTemplatesPartsID(quest.PartsInitialQuality.RustedParts.PartsCanBeAffected), quest.PartsInitialQuality.RustedParts.NumberOfPartsAffected);
                partsInitialQualityDirty = new PartsQuality(GetTemplatesPartsID(quest.PartsInitialQuality.DirtyParts.PartsCanBeAffected), quest.PartsInitialQuality.DirtyParts.NumberOfPartsAffected);
                partsInitialQualityMissing = new PartsQuality(GetTemplatesPartsID(quest.PartsInitialQuality.MissingParts.PartsCanBeAffected), quest.PartsInitialQuality.MissingParts.NumberOfPartsAffected);
            }


            localizationKeyGunName = quest.localizationKeyGunName;

            gunID = quest.GunID;
            subConfigIndex = quest.SubConfigIndex;
            desiredSubConfigIndex = quest.DesiredSubConfigIndex;
            desiredSurface = quest.DesiredSurface;

            requiredSkills = quest.RequiredSkills;
            requireWorkshopTest = quest.RequireWorkshopTesting;
            requirePoints = quest.RequirePoints;
            pointsFromShooting = quest.PointsFromShooting;

            if (saveQuestGun)
            {
                // Separate try blocks mean a failure reading the case does not prevent saving the
                // gun. An exception logs the error, and any fields not yet assigned keep their
                // defaults.
                try
                {
                    casePosition = quest.mCase.transform.position;
                    caseRotation = quest.mCase.transform.rotation;
                    packGunLocalRot = quest.mCase.PackGunLocalRot;
                    packRootLocalRot = quest.mCase.PackRootLocalRot;
                    packGunLocalPos = quest.mCase.PackGunLocalPos;
                    packRootLocalPos = quest.mCase.PackRootLocalPos;
                    caseIsOpen = quest.mCase.CaseOpen;
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e);
                }

                try
                {
                    gun = new SaveGun(quest.mGun);
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e);
                }
            }
            
        }

        /// <summary>
        /// Maps templates to their PartIDs in order; the list passed in must not be null.
        /// </summary>
        public List<string> GetTemplatesPartsID(List<Template> parts)
        {
            List<string> partsID = new List<string>();

            foreach (var part in parts)
            {
                partsID.Add(part.PartID);
            }

            return partsID;
        }
    }

    /// <summary>
    /// Should cover gun to restore it's state.
    /// </summary>
    [System.Serializable]
    public class SaveGun
    {
        /// <summary>
        /// One SavePart per part in the gun's configuration, in configuration order.
        /// </summary>
        [SerializeField] public List<SavePart> gunParts;
        /// <summary>
        /// One flag per entry of gun.Testing, in that order.
        /// </summary>
        [SerializeField] public List<bool> testStatuses = new List<bool>();
        [SerializeField] public int gunConfigurationIndex;
        [SerializeField] public int selectedSubconfigIndex;
        [SerializeField] public List<AtTemplate> currentAttachments;
        [SerializeField] public int ammunitionAmount;
        [SerializeField] public FireMode fireMode;
        [SerializeField] public bool safety;
        [SerializeField] public bool isHammerCocked;
        [SerializeField] public bool isBulletInChamber;

        public SaveGun()
        {}

        public SaveGun(Gun gun)
        {
            gunConfigurationIndex = gun.Subconfig;
            // -1 means no subconfiguration swap is pending.
            selectedSubconfigIndex = gun.SubconfigToSwapTo != null ? gun.SubconfigToSwapTo.ID : -1;
            currentAttachments = gun.AtConfiguration;
            gunParts = new List<SavePart>();
            foreach (var part in gun.Configuration)
            {
                gunParts.Add(new SavePart(part));
            }
            foreach (var test in gun.Testing)
            {
                testStatuses.Add(test.IsTested);
            }
            // Captures ammunition, fire mode, safety, hammer and chamber state from the gun's
            // animation controller.
            ammunitionAmount = gun.mAnimCtrl.GetAmmo;
            fireMode = gun.mAnimCtrl.mFireMode;
            safety = gun.mAnimCtrl.Safety;
            isHammerCocked = gun.mAnimCtrl.HammerCocked;
            isBulletInChamber = gun.mAnimCtrl.BulletInChamber;
        }
    }

}
