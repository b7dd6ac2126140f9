using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
/// <summary>
/// Scriptable Object containing a template for part. Configurations, Prefabs, Props, NPCs use those to determin how the weapon is supposed to assemble.
/// Also use those to determin weapon's custom configuration and their "save/restore" ability.
/// </summary>
[CreateAssetMenu(menuName = "Gunsmith/Template")]
public class Template : ScriptableObject, System.IComparable<Template>
{
    [HideInInspector]
    public List<Template> IdenticalTo = new List<Template>();
    /// <summary>
    /// Lowercase caches of the translated names; an empty searchGunName marks both as not yet
    /// filled.
    /// </summary>
    private string searchGunName = "";
    private string searchPartName = "";

    public TemplGun GunTemplate;
    public GameObject GunPrefab;

    public string PartID;
    [LocalizedString]
    public string LocKeyPartName;
    [LocalizedString]
    public string LocKeyDescr;

    public int Price = 5;

    public static List<Template> ALL_TEMPLATES { get; private set; }

    public Sprite UISprite;
    public string PartName { get { return LocalizationManager.GetTranslation(LocKeyPartName); } }
    public string Description { get { return LocalizationManager.GetTranslation(LocKeyDescr); } }
    public WorkshopSounds disassemblyPartSound = WorkshopSounds.disassemblyPart_Base;
    public WorkshopSounds assemblyPartSound = WorkshopSounds.assemblyPart_Base;
    [Range(0.5f, 0.95f)]
    public float soundDelay = 0.8f;
    public Mesh mMesh;
    public MaterialSet mMatSet;
    public Material BareMaterial;
    public Material mMaterial { get { return mMatSet.MatBase; } }
    public bool CanBePainted = true;
    public bool CanBeDisassembledOnTable = true;
    public bool VisibleInShop = true;
    [Header("Default substance, can be overriden by IOP")]
    public Substance mSubstance;
    public PtGroup mGroup;
    public bool CanReceiveSticker;
    public string GunName { get { return GunTemplate.GunName; } }
    /// <summary>
    /// Returns this template if it is shown in the shop, otherwise the first IdenticalTo entry that
    /// is, or null when none is.
    /// </summary>
    public Template ShopTemplate
    {
        get
        {
            if (VisibleInShop)
                return this;
            foreach (var it in IdenticalTo)
            {
                if (it.VisibleInShop)
                    return it;
            }
            return null;
        }
    }

    public MachineToCreatePart canCreateOnMachine;

    private void Awake()
    {
    }

    /// <summary>
    /// The match is case-sensitive against lowercased names, so s must already be lowercase; a part
    /// named "Stock" is cached as "stock" and matches "sto" but not "Sto".
    /// </summary>
    public bool ContainsPartialName(string s)
    {
        if (searchGunName == "")
        {
            searchGunName = GunName.ToLowerInvariant();
            searchPartName = PartName.ToLowerInvariant();
        }

        if (searchGunName.Contains(s))
            return true;
        if (searchPartName.Contains(s))
            return true;
        return false;
    }

    public override string ToString()
    {
        return "Template for: " + GunTemplate.GunID + " " + PartID;
    }
    /// <summary>
    /// ALL_TEMPLATES is rebuilt, and each gun gets a new per-gun list holding the template of every
    /// Configuration entry of the Gun component found on its prefab or the prefab's children. A gun
    /// without a Gun component still gets an empty list, and a gun listed twice in tGuns makes
    /// Dictionary.Add throw.
    /// </summary>
    public static void LOAD_ALL_TEMPLATES(List<TemplGun> tGuns, List<Template> additional)
    {
        ALL_TEMPLATES = new List<Template>();
        foreach (var g in tGuns)
        {
            templatesByGun.Add(g, new List<Template>());
            Gun gunComponent = g.Prefab.GetComponentInChildren<Gun>();
            if (gunComponent != null)
            {
                foreach (var p in gunComponent.Configuration)
                {
                    ALL_TEMPLATES.Add(p.mTemplate);
                    templatesByGun[g].Add(p.mTemplate);
                }
            }
        }
        foreach (var t in additional)
        {
            // Extra templates are kept only when their gun is in tGuns, because templatesByGun has
            // no entry for any other gun.
            if (tGuns.Contains(t.GunTemplate))
            {
                templatesByGun[t.GunTemplate].Add(t);
                ALL_TEMPLATES.Add(t);
            }
            else
            {
                Debug.Log(string.Format("Templates skipping: {0} as the gun its for is not loaded.", t));
            }
        }

    }
    static Dictionary<TemplGun, List<Template>> templatesByGun = new Dictionary<TemplGun, List<Template>>();


    /// <summary>
    /// When the gun is missing, TemplGun.GET_BY_ID logs its own error as well; otherwise the search
    /// returns the first template whose PartID matches exactly.
    /// </summary>
    public static Template GET_BY_ID(string gun, string part)
    {
        var g = TemplGun.GET_BY_ID(gun);
        if (g == null)
        {
            Debug.LogError("No TemplGun with gun name: " + gun + "!");
            return null;
        }
        foreach (var t in templatesByGun[g])
        {
            if (t.PartID == part)
                return t;
        }
        Debug.LogError("No template with part name: " + part + " in " + gun + "!");
        return null;
    }

    /// <summary>
    /// Returns the stored list itself, so changes made by the caller affect later lookups; a gun
    /// that was never loaded makes the indexer throw.
    /// </summary>
    public static List<Template> GET_BY_GUN(TemplGun gun)
    {
        return templatesByGun[gun];
    }

    public static List<Template> GET_BY_GUN_ID(string gun)
    {
        var g = TemplGun.GET_BY_ID(gun);
        if (g == null)
        {
            Debug.LogError("No TemplGun with gun name: " + gun + "!");
            return null;
        }
        return templatesByGun[g];
    }

    /// <summary>
    /// Clearing searchGunName alone is enough, since it is the flag that makes ContainsPartialName
    /// rebuild both cached names from the current translations.
    /// </summary>
    public static void RESET_SEARCH_NAMES(int langIndex)
    {
        foreach (var t in ALL_TEMPLATES)
        {
            t.searchGunName = "";
        }
    }

    /// <summary>
    /// Orders by GunID, then by PartID, using string.CompareTo, which compares text and not
    /// numbers: part "10" sorts before part "2" of the same gun.
    /// </summary>
    public int CompareTo(Template other)
    {
        if (GunTemplate.GunID == other.GunTemplate.GunID)
            return PartID.CompareTo(other.PartID);
        else
            return GunTemplate.GunID.CompareTo(other.GunTemplate.GunID);
    }
}
