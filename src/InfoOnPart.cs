/*
 * Describes the state of one gun part: its template, three finish levels (surface, coating, main
 * paint) stored as enums whose byte values are compared against thresholds, its substance, and a
 * dictionary of integer extra properties. Faults are built lazily from that state the first time
 * Faults is read, or explicitly through SetFaults with a quest, and are then changed one at a time
 * by the fix, add and remove methods. The same state picks the part's material, orders parts of
 * one template by condition, and is copied, compared and restored from save data.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using System.Text;
using BlendTools;
using CyriLin;
using Save;
using Controllers;

[Serializable]
public class InfoOnPart : IEquatable<InfoOnPart>, IComparable<InfoOnPart>, IChecklistable {

    public PaintData Paint { get; set; }
    
    /// <summary>
    /// Most members, including ToString, ToChecklistString and the material lookup, read from this
    /// template.
    /// </summary>
    public Template mTemplate;

    public Surface mSurface = Surface.PolishedPainted;
    public Coating mCoating = Coating.CleanStock;
    public MainPaint mMainPaint = MainPaint.Treated;

    #region Substance
    public Substance mBasicSubstance;
    public SpecificSubstance mSpecificSubstance;
    #endregion

    [SerializeField]
    public ExtraPropertiesDictionary ExtraProperties = new ExtraPropertiesDictionary();

    [NonSerialized]
    public MeshSave savedMeshModifications;
    
    #region Faults
    /// <summary>
    /// Names of the faults logged by the last SetFaults run, kept for inspection.
    /// </summary>
    public string DEV_CheckFaults;

    private static bool DEV_Debug_Faults = false;

    /// <summary>
    /// Faults are the gun part's problems.
    /// </summary>
    private Dictionary<ExtraProperty, Fault> faults = new Dictionary<ExtraProperty, Fault>();
    /// <summary>
    /// The first read builds the faults through SetFaults with no quest, so the finishes and extra
    /// properties should be in place before it.
    /// </summary>
    public Dictionary<ExtraProperty, Fault> Faults {
        get {
            if (!faultsSet) {
                SetFaults();
            }
            return faults;
        }
    }

    /// <summary>
    /// True once faults are built or restored; while it is true, SetFaults returns without changes.
    /// </summary>
    private bool faultsSet = false;
    #endregion

    public InfoOnPart() { }

    /// <summary>
    /// Starts from the template's substance and its factory variant from GET_BASIC_SUBSTANCE;
    /// finishes keep their field defaults and no faults are built yet.
    /// </summary>
    public InfoOnPart(Template t, int moneySpent = 0) {
        if (t == null) {
            Debug.LogError("Null template passed creating InfoOnPart!");
        }
        this.mTemplate = t;
        mBasicSubstance = t.mSubstance;
        mSpecificSubstance = GET_BASIC_SUBSTANCE(t.mSubstance);
        
    }

    /// <summary>
    /// Copies the template (or the replacement), finishes, substances, extra properties and faults
    /// into this object's own dictionaries, so adding or removing keys on the copy leaves the
    /// source's keys alone. faultsSet is copied too, so a copy of a part with built faults does not
    /// rebuild them. Paint and savedMeshModifications are not copied.
    /// </summary>
    public InfoOnPart(InfoOnPart i, Template replaceTemplate = null) {
        if (replaceTemplate == null) {
            this.mTemplate = i.mTemplate;
        } else {
            this.mTemplate = replaceTemplate;
        }
        mSurface = i.mSurface;
        mCoating = i.mCoating;
        this.mMainPaint = i.mMainPaint;
        mBasicSubstance = i.mBasicSubstance;
        mSpecificSubstance = i.mSpecificSubstance;
        foreach (var pair in i.ExtraProperties) {
            ExtraProperties.Add(pair.Key, pair.Value);
        }
        foreach (var pair in i.faults) {
            faults.Add(pair.Key, pair.Value);
        }
        faultsSet = i.faultsSet;
    }
    
    public static InfoOnPart CREATE_BY_ID(string gunID, string partID) {
        return new InfoOnPart(Template.GET_BY_ID(gunID, partID));
    }

    #region Save
    /// <summary>
    /// Restores template, finishes and substances only; faults are restored separately by
    /// RestoreFault.
    /// </summary>
    public void RestoreFromSave(SavePart savedPart) {
        mTemplate = Template.GET_BY_ID(savedPart.partGunID, savedPart.partID);
        mSurface = savedPart.mSurface;
        mCoating = savedPart.mCoating;
        mMainPaint = savedPart.mMainPaint;
        mBasicSubstance = savedPart.substance;
        mSpecificSubstance = savedPart.specificSubstance;
    }

    /// <summary>
    /// The lists are parallel: savedProperties[i] is the key for savedFaults[i]. Faults count as
    /// set only when at least one property was saved, so an empty save leaves them to be rebuilt on
    /// the next read of Faults. When the counts differ, faults stay empty.
    /// </summary>
    public void RestoreFault(List<ExtraProperty> savedProperties, List<SaveFault> savedFaults) {
        faultsSet = savedProperties.Count > 0;
        faults.Clear();
        if (savedProperties.Count == savedFaults.Count) {
            for (int i = 0; i < savedProperties.Count; i++) {
                faults.Add(savedProperties[i], new Fault(savedFaults[i]));
            }
        }
    }
    #endregion

    #region Faults

    /// <summary>
    /// Maps each base substance to its factory variant; any other substance gives undefined.
    /// </summary>
    public static SpecificSubstance GET_BASIC_SUBSTANCE(Substance s) {
        if (s == Substance.aluminium) {
            return SpecificSubstance.aluminiumFactory;
        } else if (s == Substance.polymer) {
            return SpecificSubstance.polymerFactory;
        } else if (s == Substance.steel) {
            return SpecificSubstance.steelFactory;
        } else if (s == Substance.wood) {
            return SpecificSubstance.woodFactory;
        } else {
            return SpecificSubstance.undefined;
        }
    }

    /// <summary>
    /// Builds the fault dictionary once. A broken part gets only the Broken fault. Otherwise rust
    /// takes the place of dirt (every rusted coating is also below the dirty threshold), wood parts
    /// get the wood variants of the rust and bare faults, a quest may add a custom-replacement
    /// fault, and each extra property before NONE with value 1 adds its fault through TrySetFault.
    /// The clear flag only acts when faults were not yet set.
    /// </summary>
    public void SetFaults(Quest forQuest = null, bool clear = false) {

        if (faultsSet) {
            Debug.Log($"Setting faults ignored, they are already set on: {this}. Faults: {faults.ToStringElements()}.");
            return;
        } else {
            faultsSet = true;
        }
        
        if (clear) {
            faults.Clear();
            DEV_CheckFaults = "";
        }
        StringBuilder debugLog = new StringBuilder("Faults ");

        if (IsBroken) {
            faults.Add(ExtraProperty.Broken, Fault.BROKEN());
            debugLog.Append("Broken ");
        } else {
            if (IsRusted) {
                if (mBasicSubstance == Substance.wood) {
                    faults.Add(ExtraProperty.RustyWood, Fault.WOOD_RUSTED());
                } else {
                    faults.Add(ExtraProperty.Rusty, Fault.RUSTED());
                }
            } else if (IsDirty) {
                faults.Add(ExtraProperty.Dirty, Fault.DIRTY());
                debugLog.Append("Dirty ");
            }

            if (IsBare) {
                if (mBasicSubstance == Substance.wood) {
                    faults.Add(ExtraProperty.BareWood, Fault.WOOD_BARE());
                } else {
                    faults.Add(ExtraProperty.Bare, Fault.BARE());
                }
                debugLog.Append("Bare ");
            }

            // Quest dependant:
            if (forQuest && forQuest.IsPartSubstanceInNeedOfReplacement(mBasicSubstance, mSpecificSubstance) && !faults.ContainsKey(ExtraProperty.NeedsCustomReplacement)) {
                faults.Add(ExtraProperty.NeedsCustomReplacement, Fault.GET_FAULT(this, ExtraProperty.NeedsCustomReplacement));
                debugLog.Append("Needs Custom Replacement ");
            }


            foreach (ExtraProperty prop in ExtraProperties.Keys) {
                // Keys at or after NONE are not damage flags and never become faults
                // here.
                if (prop >= ExtraProperty.NONE)
                    continue;

                if (ExtraProperties[prop] == 1) {
                    if (TrySetFault(prop)) {
                        debugLog.Append($"{prop} ");
                    }
                }
            }
        }
        DEV_CheckFaults = debugLog.ToString();
        if (!IsGood)
            Debug.Log($"Setting faults for {this}: {debugLog}.");
    }
    /// <summary>
    /// Skips Damaged, and adds a fault only when none exists for the key and the built Fault
    /// reports IsFault; returns true only when one was added, which SetFaults uses for its log.
    /// </summary>
    private bool TrySetFault(ExtraProperty property) {
        if (property == ExtraProperty.Damaged) {
            Debug.Log($"Try set fault ignoring: {property}, it already has a fault set by Damage.");
        } else {
            Fault gf = Fault.GET_FAULT(this, property);

            if (!faults.ContainsKey(property) &&
                gf.IsFault) {
                faults.Add(property, gf);
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Marks the fault fixed and sets the extra property to 2, so IsDamaged and any later fault
    /// build, which only act on value 1, no longer count it.
    /// </summary>
    public void SetFaultFixed(ExtraProperty property) {
        FixFault(property);
        SetExtraProp(property, 2);
    }

    /// <summary>
    /// Leaves the entry in the dictionary and only changes its state; a key with no fault is
    /// ignored.
    /// </summary>
    public void FixFault(ExtraProperty property) {
        if (DEV_Debug_Faults) {
            Debug.Log($"Fix fault from: {mTemplate} prop: {property}.");
        }
        if (faults.ContainsKey(property)) {
            faults[property].FixFault();
        }
    }

    /// <summary>
    /// Drops the entry entirely, unlike FixFault, and leaves ExtraProperties as they are.
    /// </summary>
    public void RemoveFault(ExtraProperty property) {
        if (DEV_Debug_Faults) {
            Debug.Log($"Remove fault from: {mTemplate} prop: {property}.");
        }
        if (faults.ContainsKey(property)) {
            faults.Remove(property);
        }
    }

    /// <summary>
    /// Reopens an existing fault with UnfixFault or builds a new one; ExtraProperties is not
    /// touched.
    /// </summary>
    public void AddFault(ExtraProperty property) {
        if (DEV_Debug_Faults) {
            Debug.Log($"Add fault to: {mTemplate} prop: {property}.");
        }
        if (faults.ContainsKey(property)) {
            faults[property].UnfixFault();
        } else {
            faults.Add(property, Fault.GET_FAULT(this, property));
        }
    }
    #endregion

    /// <summary>
    /// Needs savedMeshModifications and the mesh both non-null, otherwise it logs an error;
    /// vertices are replaced only when the saved data holds them.
    /// </summary>
    public void ApplyMeshModification(Mesh m, MeshSave savedMeshMod) {
        if (savedMeshModifications != null && m != null) {
            Debug.Log($"Setting mesh modification for {m}, with values: {savedMeshModifications.HasVerts}");
            if (savedMeshModifications.HasVerts) {
                m.vertices = savedMeshModifications.GetVertices();
            }
        } else {
            Debug.LogError("Trying to apply mesh modification, invalid arguments!");
        }

    }

    /// <summary>
    /// Copies each modifier's target level into the finish tied to its colour channel: red to
    /// coating, green to surface, blue to main paint. Later modifiers on the same channel overwrite
    /// earlier ones, and other channels are ignored.
    /// </summary>
    public void SetToModifiers(ModifyVertexColors[] mod) {
        foreach(ModifyVertexColors m in mod) {
            if (m.TargetChannel == ColChannel.red_coating) {
                mCoating = (Coating)m.TargetLevel;
            } else if (m.TargetChannel == ColChannel.green_surface) {
                mSurface = (Surface)m.TargetLevel;
            } else if (m.TargetChannel == ColChannel.blue_main_paint) {
                mMainPaint = (MainPaint)m.TargetLevel;
            }
        }
    }

    public void SetToInitialStatus(ClientsPartStatus s) {
        mCoating = s.mCoating;
        mMainPaint = s.mPaint;
        mSurface = s.mSurface;
    }

    public void SetToInitialStatus(Coating c, Surface s) {
        mCoating = c;
        mSurface = s;
    }

    public void SetToInitialStatus(Coating c) {
        mCoating = c;
    }

    /// <summary>
    /// True when p uses the same template, or one whose IdenticalTo list contains this template,
    /// and all three finishes match; extra properties and substance are not compared.
    /// </summary>
    public bool Compare(Part p) {
        if (p.mTemplate == mTemplate || p.mTemplate.IdenticalTo.Contains(mTemplate)) {
            if ((p.mCoating == mCoating) &&
                    (p.mSurface == mSurface) &&
                    (p.mMainPaint == mMainPaint)) {
                return true;
            }
        }
        return false;

    }

    public void RemoveExtraProp(ExtraProperty key) {
        if (ExtraProperties.ContainsKey(key)) {
            ExtraProperties.Remove(key);
        }
    }

    /// <summary>
    /// Adds or overwrites; a value of 0 removes the key with a warning, so a 0 from GetExtraProp
    /// always means absent.
    /// </summary>
    public void SetExtraProp(ExtraProperty key, int value) {
        if (value == 0) {
            Debug.LogWarning("Use RemoveExtraProp() instead!");
            RemoveExtraProp(key);
        } else {
            if (!ExtraProperties.ContainsKey(key)) {
                ExtraProperties.Add(key, value);
            } else {
                ExtraProperties[key] = value;
            }
        }
    }

    public void SetExtraProp(ExtraProperty key, Color c) {
        SetExtraProp(key, ID_FOR_COLOR(c));
    }

    /// <summary>
    /// Packs a colour into decimal digits, two per channel with red highest. For (0.5, 0.25, 0.75):
    /// 50*10000 + 25*100 + 75 = 502575. FloorToInt truncates, so each channel keeps only two
    /// decimal places.
    /// </summary>
    public static int ID_FOR_COLOR(Color c) {
        int id = 0;
        var r = Mathf.FloorToInt(c.r * 100) * 10000;
        var g = Mathf.FloorToInt(c.g * 100) * 100;
        var b = Mathf.FloorToInt(c.b * 100);
        id = r + g + b;
        return id;
    }

    /// <summary>
    /// Peels digits from the lowest: 502575 gives b 75, then 5025 gives g 25, and the remaining 50
    /// is r, so the colour is (0.5, 0.25, 0.75).
    /// </summary>
    public static Color COLOR_FOR_ID(int i) {
        float r;
        float g;
        float b;

        var helpID = i;

        b = helpID % 100;

        helpID = helpID / 100;

        g = helpID % 100;

        helpID = helpID / 100;

        r = helpID;

        return new Color(r / 100.0f, g / 100.0f, b / 100.0f);
    }

    /// <summary>
    /// Returns 0 for a missing key.
    /// </summary>
    public int GetExtraProp(ExtraProperty key) {
        if (!ExtraProperties.ContainsKey(key)) {
            return 0;
        } else {
            return ExtraProperties[key];
        }
    }
    
    /// <summary>
    /// Picks the material by priority: broken, then rusted, then dirty parts use the template's
    /// fixed materials, and otherwise the main paint decides. Painted parts pass the pattern number
    /// less 10 (12 becomes 2); Treated parts pass -1 as the pattern and also hand on p. Both pass a
    /// positive sticker less 10 and forward a sticker of exactly -1000 unchanged. A Treated part
    /// with neither uses the base material, and any other paint state gets the bare material.
    /// </summary>
    public static Material MATERIAL_CORRECT_FOR_INFO (InfoOnPart i, Part p = null) {
        if (!i.mTemplate) {
            Debug.LogError("No template!");
            return null;
        }
        if (i.IsBroken) {
            return i.mTemplate.mMatSet.MatDamaged;
        }
        if (i.IsRusted) {
            return i.mTemplate.mMatSet.MatRusted;
        }
        if (i.IsDirty) {
            return i.mTemplate.mMatSet.MatDirty;
        }
        if (i.mMainPaint == MainPaint.Painted) {
            var sticker = i.GetExtraProp(ExtraProperty.Sticker);
            var pattern = i.GetExtraProp(ExtraProperty.PaintedPattern);
            if (sticker == -1000) {
                return CreateBlendMaterial.GET_PAINTED_MATERIAL(i.mTemplate.mMatSet, pattern - 10, -1000, null);
            } else if (sticker > 0) {
                return CreateBlendMaterial.GET_PAINTED_MATERIAL(i.mTemplate.mMatSet, pattern - 10, sticker - 10, null);
            } else {
                return CreateBlendMaterial.GET_PAINTED_MATERIAL(i.mTemplate.mMatSet, pattern - 10);
            }
        } else if (i.mMainPaint == MainPaint.Treated) {
            var sticker = i.GetExtraProp(ExtraProperty.Sticker);
            if (sticker == -1000) {
                return CreateBlendMaterial.GET_PAINTED_MATERIAL(i.mTemplate.mMatSet, -1, -1000, p);
            } else if (sticker > 0) {
                return CreateBlendMaterial.GET_PAINTED_MATERIAL(i.mTemplate.mMatSet, -1, sticker - 10, p);
            } else {
                return i.mTemplate.mMatSet.MatBase;
            }
        } else {
            return CreateBlendMaterial.GET_BARE_MATERIAL(i);
        }
    }

    /// <summary>
    /// True only when no finish threshold is crossed, no damage flag is outstanding, and none of
    /// the three listed extra properties is 1.
    /// </summary>
    public bool IsGood {
        get {
            return (!IsDirty && !IsBroken &&
                !IsDamaged && !IsBare && !IsRusted &&
                GetExtraProp(ExtraProperty.NeedsModification) != 1 &&
                GetExtraProp(ExtraProperty.NeedsCustomReplacement) != 1 &&
                GetExtraProp(ExtraProperty.NotNeededInConfiguration) != 1);
        }
    }

    /// <summary>
    /// Thresholds on the enum byte values. Any coating below 200 is also below 250, so a rusted
    /// part is always dirty too, which is why rust is checked first elsewhere.
    /// </summary>
    public bool IsRusted { get { return vCoating < 200; } }
    public bool IsDirty { get { return vCoating < 250; } }
    public bool IsBroken { get { return vSurface < 10; } }
    public bool IsDamaged {
        get {
            foreach (ExtraProperty prop in ExtraProperties.Keys) {
                if (prop < ExtraProperty.NONE && ExtraProperties[prop] == 1) {
                    return true;
                }
            }
            return false;
        }
    }
    public bool IsBare { get { return vMainPaint < 25; } }
    /// <summary>
    /// Main paint values 25 to 29 are neither bare nor painted; ToString reports them as Blued.
    /// </summary>
    public bool IsPainted { get { return vMainPaint >= 30; } }

    public byte vMainPaint { get { return (byte)mMainPaint; } }
    public byte vCoating { get { return (byte)mCoating; } }
    public byte vSurface { get { return (byte)mSurface; } }
    public string GunName { get { return mTemplate.GunName; } }
    public override string ToString() {
        var conditionString = "";
        if (IsBare) {
            conditionString = "Bare";
        } else if (IsPainted) {
            conditionString = "Painted";
        } else {
            conditionString = "Blued";
        }

        if (mTemplate == null) {
            return "Error! No template!";
        }
        return $"Info on: {mTemplate.GunName} {mTemplate.PartID}, surface {mSurface}, coating {mCoating}, {conditionString}";
    }

    /// <summary>
    /// Equal when template and all three finishes match; extra properties, substances and faults
    /// are ignored.
    /// </summary>
    public bool Equals(InfoOnPart other) {
        if (mTemplate == other.mTemplate && mSurface == other.mSurface && mCoating == other.mCoating && mMainPaint == other.mMainPaint) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// For the same template, scores condition so worse parts sort first: broken 100, dirty 50,
    /// bare 20, taken off for this part and added for the other. This part broken and dirty against
    /// a bare other gives -100 - 50 + 20 = -130, so this part comes first. Different templates
    /// follow the templates' own comparison.
    /// </summary>
    public int CompareTo(InfoOnPart other) {
        int ret = 0;

        if (this.mTemplate == other.mTemplate) {

            if (this.IsBroken) {
                ret += -100;
            }
            if (other.IsBroken) {
                ret += 100;
            }

            if (this.IsDirty) {
                ret -= 50;
            }
            if (other.IsDirty) {
                ret += 50;
            }
            
            if (this.IsBare) {
                ret -= 20;
            }
            if (other.IsBare) {
                ret += 20;
            }

            return ret;
        } else {
            return this.mTemplate.CompareTo(other.mTemplate);
        }
    }

    public string ToChecklistString() {
        return mTemplate.PartName;
    }
}

/// <summary>
/// A non-generic subclass, so the dictionary can be declared as a serializable field type.
/// </summary>
[Serializable]
public class ExtraPropertiesDictionary : SerializableDictionary<ExtraProperty, int> { }
[Serializable]
public class PartProperty : IComparable<PartProperty> {
    public ExtraProperty Key;
    public int Value;

    public PartProperty() {

    }
    public PartProperty(ExtraProperty key, int value) {
        Key = key;
        Value = value;
    }

    /// <summary>
    /// Orders by the keys' underlying values only; entries with equal keys compare as equal
    /// whatever their Value.
    /// </summary>
    public int CompareTo(PartProperty other) {
        if (Key != other.Key) {
            return Key - other.Key;
        } else {
            return 0;
        }
    }
}
