/*
 * Represents a gun attachment and keeps static registries of attachment prefabs by template and by
 * group, with localized name and description lookups. AddToLists puts an instance in both
 * registries, and the GET_ lookups only find what has been added that way. Each frame Update draws
 * the outline: an active outline for one frame after OnScan or OnPress sets the highlight flag, a
 * neutral outline while the player is at the customization table, otherwise none. OnScan shows
 * cursor hints and the attachment window during the customization phase. OnPress either calls the
 * table's OnArrival or clears the attachment from its parent port.
 */
using Cinemachine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Attachment : MonoBehaviour, IClickable
{
    [LocalizedString]
    public string attachmentNameLocKey;

    [LocalizedString]
    public string attachmentDescriptionLocKey;

    public string attachmentName
    {
        get
        {
            return I2.Loc.LocalizationManager.GetTranslation(attachmentNameLocKey);
        }
    }

    public string attachmentDescription
    {
        get
        {
            return I2.Loc.LocalizationManager.GetTranslation(attachmentDescriptionLocKey);
        }
    }

    /// <summary>
    /// Keyed by port template; the Dictionary.Add in AddToLists throws if a second attachment
    /// registers the same template.
    /// </summary>
    public static Dictionary<AtTemplate, Attachment> ALL_ATTACHMENTS = new Dictionary<AtTemplate, Attachment>();
    /// <summary>
    /// A group can hold many attachments, kept in the order AddToLists registered them.
    /// </summary>
    private static Dictionary<AttGroup, List<Attachment>> ATTACHMENTS_BY_GROUP = new Dictionary<AttGroup, List<Attachment>>();

    public AtTemplate PortTemplate;
    public AttGroup mGroup;
    public Attachment mPrefabReference;
    public GunStatistics[] statisticsModificators;
    public AttachmentParameter[] parameters;
    //Customization UI
    public Sprite mUISprite;
    //Optics:
    public bool IsOptics;
    public Vector3 OpticsEyeOffset;
    public Camera ScopeCamera;
    public Transform ScopeCameraTransform;
    public AttachmentParticles attachmentParticles;
    public CinemachineVirtualCamera CVCam;

    public bool IsAvailableInShop;
    public int Price = 30;
    /// <summary>
    /// Press tracker queried by OnPress with each pressed id.
    /// </summary>
    Press mOnBeingPressed = new Press(0.33f);
    /// <summary>
    /// One-frame flag: OnScan or OnPress sets it, and the next Update consumes and clears it.
    /// </summary>
    bool highlight;
    EPOOutline.Outlinable mOutline;

    /// <summary>
    /// Returns the attachment registered for the template, or null when none is registered.
    /// </summary>
    public static Attachment GET_PREFAB(AtTemplate t)
    {
        foreach (var pair in ALL_ATTACHMENTS)
        {
            if (pair.Key == t)
            {
                return pair.Value;
            }
        }
        return null;
    }

    /// <summary>
    /// Hands back the group's live registry list, not a copy, so a caller that changes it changes
    /// the registry; an unknown group logs a warning and yields a new empty list.
    /// </summary>
    public static List<Attachment> GET_PREFABS(AttGroup g)
    {
        if (ATTACHMENTS_BY_GROUP.ContainsKey(g))
            return ATTACHMENTS_BY_GROUP[g];
        Debug.LogWarning(string.Format("No attachments for: {0}", g));
        return new List<Attachment>();
    }

    /// <summary>
    /// Case-insensitive substring search over localized names, so the results depend on the current
    /// language. Example: "RED" becomes "red" and matches a name "Red Dot Sight". Null or empty
    /// names are skipped, and an empty query matches every non-empty name.
    /// </summary>
    public static List<Attachment> GET_PREFABS(string s)
    {
        s = s.ToLowerInvariant();
        List<Attachment> l = new List<Attachment>();
        foreach (var pair in ALL_ATTACHMENTS)
        {
            if (pair.Value.attachmentName != null)
            {
                string attachmentLocalizedNameLower = pair.Value.attachmentName;
                attachmentLocalizedNameLower = attachmentLocalizedNameLower.ToLowerInvariant();
                if (attachmentLocalizedNameLower.Length >= 1 && attachmentLocalizedNameLower.Contains(s))
                {
                    l.Add(pair.Value);
                }
            }
        }
        Debug.Log(string.Format("Get atts containing: {0} in name. Found count = {1}.", s, l.Count));
        return l;
    }

    /// <summary>
    /// When no optics transform is assigned, scopes take the first child camera and reflex sights
    /// take the child OpticRotation. A missing prefab reference disables the component and returns
    /// before the outline is fetched, so Update never runs in that state.
    /// </summary>
    protected virtual void Awake()
    {

        if (mGroup == AttGroup.Scope && ScopeCameraTransform == null)
        {
            Camera c = GetComponentInChildren<Camera>();
            if (c)
            {
                ScopeCameraTransform = c.transform;
            }
            else
            {
                Debug.LogError("Can't find scope camera in children");
            }
        }
        if (mGroup == AttGroup.Reflex && ScopeCameraTransform == null)
        {
            OpticRotation optic = GetComponentInChildren<OpticRotation>();
            if (optic)
            {
                ScopeCameraTransform = optic.transform;
            }
            else
            {
                Debug.LogError("Can't find reflex dot in children");
            }
        }
        if (!mPrefabReference)
        {
            Debug.LogError(string.Format("{0} doesn't have dependencies!", this));
            enabled = false;
            return;
        }
        if (PortTemplate == AtTemplate.None)
            Debug.LogError(string.Format("{0} has none assigned to PortDesignation!", this));
        mOutline = GetComponent<EPOOutline.Outlinable>();
    }
    public void AddToLists()
    {
        if (!ATTACHMENTS_BY_GROUP.ContainsKey(mGroup))
            ATTACHMENTS_BY_GROUP.Add(mGroup, new List<Attachment>());
        ATTACHMENTS_BY_GROUP[mGroup].Add(this);
        ALL_ATTACHMENTS.Add(PortTemplate, this);
    }
    /// <summary>
    /// The highlight branch wins over the workspace branch, and because the flag is cleared here, a
    /// scan has to set it again every frame to keep the active outline.
    /// </summary>
    protected virtual void Update()
    {
        if (highlight)
        {
            highlight = false;
            mOutline.SetOutlineType(EPOOutline.Outlinable.OutlineType.outlinePartActive);
            mOutline.enabled = true;
        }
        else if (Player.CURRENT_WORKSPACE && Player.CURRENT_WORKSPACE == Workspaces.CustomizationTable.INSTANCE)
        {
            mOutline.SetOutlineType(EPOOutline.Outlinable.OutlineType.outlineNeutral);
            mOutline.enabled = true;
        }
        else
        {
            mOutline.enabled = false;
        }
    }
    /// <summary>
    /// Matches against the lowercased name of the template enum; s itself is not lowercased, so a
    /// query containing capitals never matches.
    /// </summary>
    public bool ContainsPartialName(string s)
    {
        if (PortTemplate.ToString().ToLowerInvariant().Contains(s))
            return true;
        return false;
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
    /// Sums every entry of the type, so duplicates add up: entries of 0.1 and 0.2 give 0.3, and a
    /// type with no entry gives 0.
    /// </summary>
    public float GetStatisticsModificator(GunStatisticsType type)
    {
        float totalValue = 0;
        for (int i = 0; i < statisticsModificators.Length; ++i)
        {
            if (statisticsModificators[i].statisticType == type)
                totalValue += statisticsModificators[i].value;
        }
        return totalValue;
    }
    #region IClickable
    /// <summary>
    /// Returns false outside the customization phase or when the cursor is not pointing. At the
    /// table, while the worked-on gun's root part is still on the table, it only shows the pickup
    /// hint. Otherwise it takes the table's gun, or away from the table the combat player's gun. It
    /// returns true without hints when the workshop scene is loaded or no gun is held. With a gun
    /// it shows rotate and remove hints and flags the highlight.
    /// </summary>
    public bool OnScan(bool cursorPointing = true)
    {
        if (Quest.CURRENT_PHASE != Phase.Customization)
        {
            return false;
        }
        if (cursorPointing)
        {
            Gun ourGun = null;
            //We are at cust table and config isn't almost whole on the table
            if (Player.INSTANCE.CurrentWorkspace != null && Player.INSTANCE.CurrentWorkspace == Workspaces.CustomizationTable.INSTANCE)
            {
                if (Workspaces.CustomizationTable.INSTANCE.CurrentlyWorkedOnGun.mRootPart.mStatus == StatusOfPart.OnTable)
                {
                    ManageEvents.ShowCursorHints.Invoke(new List<UserInterface.KeyDisplayData>() { new UserInterface.KeyDisplayData(RedefinableID.Use, new LocalizeConfig("GAME_UI/L_CURSOR_HINT_HOLD_TO_PICKUP")) });
                    return false;
                }
                ourGun = Workspaces.CustomizationTable.INSTANCE.CurrentlyWorkedOnGun;
            }
            else
            {
                if (PersistingSceneSwitcher.IS_WORKSHOP_LOADED)
                    return true;
                ourGun = Controllers.CombatPlayer.INSTANCE.CurrentGun;
                if (ourGun == null) return true;
            }
            if (ourGun != null)
            {
                List<UserInterface.KeyDisplayData> l = new List<UserInterface.KeyDisplayData>();
                l.Add(new UserInterface.KeyDisplayData(RedefinableID.Use, new LocalizeConfig("GAME_UI/L_CURSOR_HINT_GRAB_TO_ROTATE")));
                l.Add(new UserInterface.KeyDisplayData(RedefinableID.Use, new LocalizeConfig("GAME_UI/L_CURSOR_HINT_HOLD_TO_REMOVE")));
                ManageEvents.ShowCursorHints.Invoke(l);
                highlight = true;
                ManageEvents.SetCursorActive.Invoke();
                // Passes the prefab registered for this template, not this instance.
                ManageEvents.ShowAttachmentWindow.Invoke(GET_PREFAB(PortTemplate), false);
                return true;
            }
            return true;
        }
        return false;
    }
    public bool OnClick()
    {
        return false;
    }
    /// <summary>
    /// Acts only while the player is at the customization table. If the worked-on gun's root part
    /// is still on the table and the press reports 1, it calls the table's OnArrival and returns
    /// true. Otherwise, when the press reports 1, it replaces the parent port's attachment with
    /// None and sets the highlight. That path still returns false.
    /// </summary>
    public bool OnPress(int id)
    {
        if (Workspaces.CustomizationTable.INSTANCE == null || Player.CURRENT_WORKSPACE != Workspaces.CustomizationTable.INSTANCE)
        {
            return false;
        }
        if (Workspaces.CustomizationTable.INSTANCE.CurrentlyWorkedOnGun &&
            Workspaces.CustomizationTable.INSTANCE.CurrentlyWorkedOnGun.mRootPart.mStatus == StatusOfPart.OnTable &&
            mOnBeingPressed.BeingPressed(id) == 1)
        {
            Workspaces.CustomizationTable.INSTANCE.OnArrival();
            return true;
        }
        else if (mOnBeingPressed.BeingPressed(id) == 1 && transform.parent)
        {
            Port p = transform.parent.GetComponent<Port>();
            if (p)
                p.ReplaceAttachment(AtTemplate.None);
            highlight = true;
        }

        return false;
    }
    public bool OnGrab()
    {
        return false;
    }
    #endregion

    /// <summary>
    /// Sets the flag on this object's renderer and on every renderer in children;
    /// GetComponentsInChildren includes this object too, so its own renderer is set twice.
    /// </summary>
    public void SetShadowCasting(bool setTo)
    {
        Renderer r = GetComponent<Renderer>();
        if (r)
        {
            r.shadowCastingMode = setTo ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
        }

        var rens = GetComponentsInChildren<Renderer>();
        foreach (var ren in rens)
        {
            ren.shadowCastingMode = setTo ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
        }
    }
}
