/*
 * Gun templates are registered by GunID in a static table. Each carries its prefab, damaged prefab
 * variants, tags, localized texts, stats, animation data and selectable configurations.
 * Configurations are found either by their ID or by list index, and each one can remove parts,
 * swap part meshes and sum statistic modifiers. AnimGunData, TestingData and TestBlockingPart hold
 * per-gun test settings, where a test reports which parts block it based on the gun animator's
 * fire mode.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using I2.Loc;

/// <summary>
/// Scriptable Object containing a template for gun. Configurations, Prefabs, Props, NPCs use those to determin how the weapon is supposed to assemble.
/// Also use those to determin weapon's custom configuration and their "save/restore" ability.
/// </summary>
[CreateAssetMenu(menuName = "Gunsmith/Template For Gun")]
public class TemplGun : ScriptableObject
{
    public List<TagOfGun> Tags = new List<TagOfGun>();
    public List<Attachment> CompatibleAttachments = new List<Attachment>();
    public string GunID;
    [LocalizedString]
    public string LocKeyGunName;
    [LocalizedString]
    public string LocKeyGunDesc;
    [LocalizedString]
    public string LocKeyDetailInfo;
    public Dictionary<int, Material> MatPatterns { get; set; }
    public Sprite UISprite;
    public Sprite gunIcon;
    public Sprite gunRender;
    public GameObject Prefab;
    public List<DamageToPrefab> PrefabsDamaged = new List<DamageToPrefab>();
    public AnimGunData GunAnimationData;
    public Stats GunStats;
    public List<ConfigForGun> Configurations = new List<ConfigForGun>();
    /// <summary>
    /// New templates start with Reload and Cock in their test list.
    /// </summary>
    public List<OperationsForTests> Testing = new List<OperationsForTests>() { OperationsForTests.Reload, OperationsForTests.Cock };
    public List<Sprite> AvailableSkins = new List<Sprite>();

    /// <summary>
    /// Exposes the registered templates as the table's value collection; the table is null until
    /// LOAD_ALL_GUNS runs, so reading this earlier throws.
    /// </summary>
    public static ICollection<TemplGun> ALL_GUNS { get { return ALL_GUNS_.Values; } }
    private static Dictionary<string, TemplGun> ALL_GUNS_ { get; set; }

    public string GunName { get { return LocalizationManager.GetTranslation(LocKeyGunName); } }
    public string GunDescription { get { return LocalizationManager.GetTranslation(LocKeyGunDesc); } }
    public string DetailedInformation { get { return LocalizationManager.GetTranslation(LocKeyDetailInfo); } }
    /// <summary>
    /// Looks up by exact GunID; a miss logs an error and returns null, and a call made before
    /// LOAD_ALL_GUNS throws on the null table.
    /// </summary>
    public static TemplGun GET_BY_ID(string gunID)
    {
        if (ALL_GUNS_.ContainsKey(gunID))
            return ALL_GUNS_[gunID];
        Debug.LogError("No gun template with ID: " + gunID);
        return null;
    }
    /// <summary>
    /// The name is lowercased and looked up in the same GunID-keyed table, so it finds a gun only
    /// when its GunID equals that lowercase text: "X1" finds GunID "x1".
    /// </summary>
    public static TemplGun GET_BY_NAME(string gunName)
    {
        string temp = gunName.ToLowerInvariant();
        if (ALL_GUNS_.ContainsKey(temp))
            return ALL_GUNS_[temp];
        Debug.LogError("No gun template with name: " + gunName);
        return null;
    }

    /// <summary>
    /// Each call starts a new table; a repeated GunID logs an error, and the first template with
    /// that ID stays registered.
    /// </summary>
    public static void LOAD_ALL_GUNS(List<TemplGun> templates, IEnumerable<Attachment> attachments)
    {
        ALL_GUNS_ = new Dictionary<string, TemplGun>();
        foreach (var t in templates)
        {
            if (ALL_GUNS_.ContainsKey(t.GunID))
            {
                Debug.LogError("Duplicate gun name for: " + t.GunID);
            }
            else
            {
                ALL_GUNS_.Add(t.GunID, t);
            }
            var gun = t.Prefab.GetComponent<Gun>();
        }
    }

    /// <summary>
    /// Searches by the ConfigForGun.ID field, not by list position, and returns the first match, or
    /// null when none matches.
    /// </summary>
    public ConfigForGun GetConfigByID(int configID)
    {
        for (int i = 0; i < Configurations.Count; ++i)
        {
            if (Configurations[i].ID == configID)
            {
                return Configurations[i];
            }
        }

        return null;
    }

    public bool HasAnyTag(TagOfGun t)
    {
        if (Tags.Contains(t))
            return true;
        return false;
    }

    /// <summary>
    /// A null or empty list counts as satisfied; otherwise every listed tag must be present in
    /// Tags.
    /// </summary>
    public bool HasEveryTag(List<TagOfGun> tags)
    {
        if (tags == null)
            return true;
        foreach (var t in tags)
        {
            if (!Tags.Contains(t))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Takes a list index, not a config ID: with two configurations, -1 gives "any", 1 gives the
    /// second name and 2 gives "invalid".
    /// </summary>
    public string GetConfigName(int i)
    {
        if (i < 0)
            return "any";
        if (i >= Configurations.Count)
            return "invalid";
        return Configurations[i].Name;
    }

    /// <summary>
    /// Also takes a list index: below Count it outputs that configuration's sprite and returns
    /// true, otherwise it outputs the gun's own UISprite and returns false; a negative index
    /// reaches the list indexer, which throws.
    /// </summary>
    public bool GetSprite(int subconfigID, out Sprite s)
    {
        if (subconfigID < Configurations.Count)
        {
            s = Configurations[subconfigID].UISprite;
            return true;
        }
        s = UISprite;
        return false;
    }

    /// <summary>
    /// Serialized configuration entry whose ID is stored apart from its position in Configurations;
    /// GetConfigByID uses the ID, while GetConfigName and GetSprite use the position.
    /// </summary>
    [System.Serializable]
    public class ConfigForGun
    {
        public int ID;
        [LocalizedString]
        public string configNameLocKey;
        [LocalizedString]
        public string configDescriptionLocKey;
        public float gunConfigBaseValue;
        public Sprite UISprite;
        public GunStatistics[] statisticsModificators;
        public string Name { get { return LocalizationManager.GetTranslation(configNameLocKey); } }
        public string Description { get { return LocalizationManager.GetTranslation(configDescriptionLocKey); } }
        public List<Template> RemoveParts = new List<Template>();
        public List<ReplacePartMesh> ReplaceMeshes = new List<ReplacePartMesh>();

        public override string ToString()
        {
            return string.Format("Config for Gun: {0}, ID: {1}, Removes: {2}, Replaces: {3}", Name, ID, RemoveParts.Count, ReplaceMeshes.Count);
        }

        public bool HasStatisticsModificator(GunStatisticsType type)
        {
            for (int i = 0; i < statisticsModificators.Length; i++)
            {
                if (statisticsModificators[i].statisticType == type)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Adds up every modifier of the requested type and returns 0 when there is none; two
        /// entries of that type with 0.1 and -0.05 give 0.05.
        /// </summary>
        public float GetStatisticsModificator(GunStatisticsType type)
        {
            float value = 0f;
            for (int i = 0; i < statisticsModificators.Length; i++)
            {
                if (statisticsModificators[i].statisticType == type)
                {
                    value += statisticsModificators[i].value;
                }
            }
            return value;
        }

    }

    /// <summary>
    /// Serialized swap rule pairing one or more original templates with the template to use
    /// instead, plus three flags carried along with it.
    /// </summary>
    [System.Serializable]
    public class ReplacePartMesh
    {
        public bool templateHasPort = true;
        public bool ModifyOnMachine;
        public bool IsReceiverModification;
        public List<Template> originalTemplate;
        public Template swapForTemplate;

        public override string ToString()
        {
            string origTemp = "";
            // Builds the original list as PartIDs, each followed by a space.
            originalTemplate.ForEach(x => origTemp += x.PartID + " ");
            return string.Format("Replace Part Mesh from:{0}, to: {1}, mom: {2}, irm: {3}", origTemp, swapForTemplate, ModifyOnMachine, IsReceiverModification);
        }
    }

    /// <summary>
    /// Alternative prefab for one damage type, chosen by DeliveryService.GetGunPrefab when that
    /// damage is requested.
    /// </summary>
    [System.Serializable]
    public class DamageToPrefab
    {
        public int ID;
        public ExtraProperty DamageType = ExtraProperty.BarrelMuzzleCrownDinged;
        public GameObject Prefab;
    }
}

/// <summary>
/// Bare configuration of guns to assign in time of the spawn
/// </summary>
[System.Serializable]
public class AnimGunData
{
    [Header("In Animator set transition's contingent on FireMode param to correspond to order in FireModes:")]
    public List<FireMode> FireModes = new List<FireMode>() { FireMode.Safe, FireMode.SemiAuto };
    public FireMode BlockFireSelectorIfCocked = FireMode.SemiAuto;
    public bool BlockReloadIfSafety;
    public bool separateFireModeFromSafety;
    public TestingData testReload;
    public TestingData testFire;
    public TestingData testSelector;
    public TestingData testCock;
    public TestingData testSafety;
    public Vector3 OnTableOrigin;
    public string MuzzleLocatorName = "LocatorMuzzle";
    
    public float PutDownZoom = 25f;
}
[System.Serializable]
public class TestingData
{
    public string testPartNameLocKey;
    public bool overrideOutline;
    public List<Template> partsToTest = new List<Template>();
    public List<TestBlockingPart> blockingParts = new List<TestBlockingPart>();
    /// <summary>
    /// Always hands back a fresh name list. Each blocking part that currently blocks adds its
    /// translated loc-key name, or the template's PartName when the key is empty. The result is
    /// true only if a name was added.
    /// </summary>
    public bool IsBlocked(Controllers.GunAnimator gunAnimator, out List<string> blockingPartsNames)
    {
        blockingPartsNames = new List<string>();
        if (blockingParts.Count == 0)
            return false;

        for (int i = 0; i < blockingParts.Count; i++)
        {
            if (blockingParts[i].IsPartBlocking(gunAnimator))
            {
                string partName;
                if (blockingParts[i].blockingPartNameLocKey != "")
                {
                    partName = LocalizationManager.GetTranslation(blockingParts[i].blockingPartNameLocKey);
                }
                else
                {
                    partName = blockingParts[i].blockingPart.PartName;
                }

                blockingPartsNames.Add(partName);
            }
        }

        return blockingPartsNames.Count > 0;
    }
}
[System.Serializable]
public class TestBlockingPart
{
    public Template blockingPart;
    public TestingConditionType testingCondition;
    public string blockingPartNameLocKey;
    /// <summary>
    /// Only the FireSelector condition is evaluated; any other condition never blocks.
    /// </summary>
    public bool IsPartBlocking(Controllers.GunAnimator gunAnimator)
    {
        // Blocks exactly when the animator's current fire mode is Safe.
        if (testingCondition == TestingConditionType.FireSelector && gunAnimator.mFireMode == FireMode.Safe)
            return true;
        else
            return false;
    }
}
