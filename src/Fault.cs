/*
 * Describes a repairable fault by a localized name key and one or more to-do keys. A fault is
 * built from fixed key pairs, from an ExtraProperty, or from saved data. FixFault, UnfixFault and
 * RemoveFault only flip flags, and WhatToDo reads them to return translated steps, struck through
 * once fixed and empty once removed. The parameterless constructor leaves the to-do keys unset, so
 * IsFault reports false; GET_FAULT returns such a fault for any unmapped property.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Fault
{
    public bool IsFixed { get; private set; }
    public bool IsRemoved { get; private set; }
    public string NameKey { get; private set; }
    public string FaultName
    {
        get
        {
            return I2.Loc.LocalizationManager.GetTranslation(NameKey);
        }
    }
    public string[] WhatToDoKeys { get; private set; }
    public List<string> WhatToDo
    {
        get
        {
            List<string> l = new List<string>();
            // Removal takes precedence over fixing: a removed fault lists nothing.
            if (!IsRemoved)
            {
                foreach (var k in WhatToDoKeys)
                {
                    if (IsFixed)
                    {
                        // Wraps the step in <s> rich-text tags so fixed steps show crossed out.
                        l.Add("<s>" + I2.Loc.LocalizationManager.GetTranslation(k) + "</s>");
                    }
                    else
                    {
                        l.Add(I2.Loc.LocalizationManager.GetTranslation(k));
                    }
                }
            }
            return l;
        }
    }
    public bool IsFault { get { return WhatToDoKeys != null; } }

    public Fault() { }
    public Fault(string nameKey, params string[] whatToDoKeys)
    {
        NameKey = nameKey;
        WhatToDoKeys = whatToDoKeys;
        IsFixed = false;
        // Reading WhatToDo here translates every key when the fault is built, only for the log
        // line.
        Debug.Log("New fault: " + nameKey + ", translated: " + FaultName + 
                ", todo: " + WhatToDo.ToStringElements() + ".");
    }
    /// <summary>
    /// Restores the fixed state but not IsRemoved, which starts false.
    /// </summary>
    public Fault(Save.SaveFault savedFault)
    {
        NameKey = savedFault.faultName;
        // Copies the saved list into a new array.
        WhatToDoKeys = savedFault.whatToDo.ToArray();
        IsFixed = savedFault.isFixed;
    }

    /// <summary>
    /// Leaves IsRemoved alone; a removed fault stays empty in WhatToDo even after fixing.
    /// </summary>
    public void FixFault()
    {
        IsFixed = true;
    }

    public void RemoveFault()
    {
        IsRemoved = true;
    }

    public void UnfixFault()
    {
        IsFixed = false;
    }

    #region static faults
    /// <summary>
    /// Each call builds a new Fault, so fixing one instance never affects another.
    /// </summary>
    public static Fault BROKEN()
    {
        return new Fault("GunsData/L_FAULT_BROKEN", "GunsData/L_FAULT_BROKEN_RESOLVE");
    }
    public static Fault RUSTED()
    {
        return new Fault("GunsData/L_FAULT_RUSTY", "GunsData/L_FAULT_RUSTY_BLAST");
    }
    public static Fault WOOD_RUSTED()
    {
        return new Fault("GunsData/L_FAULT_RUSTY_WOOD", "GunsData/L_FAULT_RUSTY_WOOD_REMOVE");
    }
    public static Fault DIRTY()
    {
        return new Fault("GunsData/L_FAULT_DIRTY", "GunsData/L_FAULT_DIRTY_CLEAN");
    }
    public static Fault BARE()
    {
        return new Fault("GunsData/L_FAULT_BARE", "GunsData/L_FAULT_BARE_OXIDIZE");
    }
    public static Fault WOOD_BARE()
    {
        return new Fault("GunsData/L_FAULT_WOOD_BARE", "GunsData/L_FAULT_RUSTY_WOOD_APPLY_FINISH");
    }

    /// <summary>
    /// Maps a property to its fault. Example: ExtraProperty.Rusty returns RUSTED(). Unlisted
    /// properties log an error and give a fault whose IsFault is false.
    /// </summary>
    public static Fault GET_FAULT(InfoOnPart i, ExtraProperty damage)
    {
        switch (damage)
        {
            case ExtraProperty.NotNeededInConfiguration:
                return new Fault("GunsData/L_FAULT_NOT_NEEDED", "GunsData/L_FAULT_NOT_NEEDED_REMOVE");
            case ExtraProperty.NeedsModification:
                return new Fault("GunsData/L_FAULT_NEED_MODIFICATION", "GunsData/L_FAULT_NEED_MODIFICATION_MODIFY");
            case ExtraProperty.NeedsCustomReplacement:
                return new Fault("GunsData/L_FAULT_CUSTOM_REPLACE", "GunsData/L_FAULT_CUSTOM_REPLACE_REPLACE");
            case ExtraProperty.Removed:
                return new Fault("GunsData/L_FAULT_REMOVED", "GunsData/L_FAULT_REMOVED_BUY");
            case ExtraProperty.Dry:
                return new Fault("GunsData/L_FAULT_DRY", "GunsData/L_FAULT_DRY_OIL");
            case ExtraProperty.BarrelMuzzleCrownDinged:
                return new Fault("GunsData/L_FAULT_DINGED_CROWN", "GunsData/L_FAULT_DINGED_CROWN_RECROWN");
            case ExtraProperty.BarrelBent:
                return new Fault("GunsData/L_FAULT_BENT_BARREL", "GunsData/L_FAULT_BENT_BARREL_STRAGHT");
            case ExtraProperty.Broken:
                return BROKEN();
            case ExtraProperty.Rusty:
                return RUSTED();
            case ExtraProperty.RustyWood:
                return WOOD_RUSTED();
            case ExtraProperty.Dirty:
                return DIRTY();
            case ExtraProperty.Bare:
                return BARE();
            case ExtraProperty.BareWood:
                return WOOD_BARE();
        }
        Debug.LogError(string.Format("No fault for {0} set up!", damage));
        return new Fault();
    }
    #endregion
}
