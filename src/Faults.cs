/*
 * Holds serializable data records for guns: checklist features a part may need (an installed flag
 * plus a required attachment, paint jobs or substance), per-gun aiming and recoil stats with
 * per-optic settings, and test-step records. Features and test steps implement IChecklistable, so
 * a checklist can show either one by calling ToChecklistString. Stats finds a visible statistic by
 * linear search and locates the one settings entry for a scope or reflex optic, first checking
 * that exactly one entry matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Base checklist item; ToChecklistString returns the ChecklistString field as is, and the
/// subclasses add only requirement data.
/// </summary>
[Serializable]
public class CustomFeature : IChecklistable {

    public bool IsInstalled;

    public string ToChecklistString() {
        return ChecklistString;
    }

    public string ChecklistString = "unnamed feature";

    public string ExtraDetails = "no details";
}

[Serializable]
public class AttachmentFeature : CustomFeature {
    
    /// <summary>
    /// Defaults to None, so a feature built without setting it names no attachment.
    /// </summary>
    public AtTemplate RequiredAttachment = AtTemplate.None;

}

[Serializable]
public class PaintingFeature : CustomFeature {

    /// <summary>
    /// Each entry pairs a paint type with the number of parts that need it.
    /// </summary>
    public List<RequiredPaintingData> requiredPaintingData = new List<RequiredPaintingData>();
}

[Serializable]
public class SubstanceFeature : CustomFeature {
    
    public SpecificSubstance RequiredSubstance;
    /// <summary>
    /// Defaults to wood when not set in data.
    /// </summary>
    public Substance AffectedSubstance = Substance.wood;

}

[Serializable]
public class RequiredPaintingData {

    public PaintingType RequiredPainting;
    
    public int partsToPaint;

}

[Serializable]
public class Stats {

    /// <summary>
    /// Aim offsets for iron sights at one distance step, identified by DistanceID.
    /// </summary>
    [Serializable]
    public class IronSights {
        public int DistanceID;
        public Vector3 gunAimPosition = Vector3.zero;
        public Vector3 gunAimRotation = Vector3.zero;
    }

    [Serializable]
    public class OpticAttachment {
        public AttGroup opticGroup;
        public AtTemplate opticTemplate;
        public Vector3 gunAimPosition = Vector3.zero;
    }

    [Serializable]
    public class ScopeSettings : OpticAttachment {

        [Serializable]
        public class ScopeDistanceSettings {
            public int DistanceID;
            public Vector3 scopeCameraRotation = Vector3.zero;
        }
        public Vector3 scopeCameraPosition = Vector3.zero;
        /// <summary>
        /// One camera rotation per distance step, matched by DistanceID.
        /// </summary>
        public List<ScopeDistanceSettings> ScopeDistancesSettings = new List<ScopeDistanceSettings>();
    }
    [Serializable]
    public class KolimatorSettings : OpticAttachment {

        [Serializable]
        public class KolimatorDistanceSettings {
            public int DistanceID;
            public Vector3 gunAimRotation = Vector3.zero;
            public Vector3 KolimatorRotation = Vector3.zero;
        }
        /// <summary>
        /// Per distance step, both the gun aim rotation and the reflex sight rotation.
        /// </summary>
        public List<KolimatorDistanceSettings> KolimatorDistancesSettings = new List<KolimatorDistanceSettings>();
        
    }
    
    public float DropPer100m = 1f;

    public Vector3 GunHandLow;
    public Vector3 GunHandWhileRunPos;
    public Vector3 GunHandWhileRunRot;
    
    public Vector2 Kick = new Vector2(0.0f, 0.3f);
    [Tooltip("0 = no randomization, 1 = random factor with a magnitude up to magnitude of normal kick")]
    public float KickRandomization = 1f;
    public float KickSpeed = 0.3f;
    public float KickRelax = 1.5f;
    public float KickToAccuracy = 0.1f;
    public float KickHandling = 1.5f;
    
    public List<IronSights> IronSightsProperties = new List<IronSights>();
    public List<ScopeSettings> ScopeProperties = new List<ScopeSettings>();
    public List<KolimatorSettings> KolimatorProperties = new List<KolimatorSettings>();

    public GunStatistics[] visibleStats;

    /// <summary>
    /// Returns the value of the first entry in visibleStats with the given type, scanning in array
    /// order; when none matches it returns 0, so a missing statistic reads the same as one set to
    /// 0.
    /// </summary>
    public float GetValue(GunStatisticsType type) {
        foreach (var c in visibleStats) {
            if (c.statisticType == type) {
                return c.value;
            }
        }

        return 0;
    }
    
    /// <summary>
    /// Counts entries whose opticTemplate equals att in the list chosen by the group:
    /// ScopeProperties for Scope, KolimatorProperties for Reflex, and no list for any other group,
    /// which counts 0. One match returns true; more than one logs an error and still returns true;
    /// zero logs an error and returns false. Both error messages read the gun ID through the
    /// CombatPlayer singleton's current gun.
    /// </summary>
    public bool ExistOpticProperty(AtTemplate att, AttGroup attGr) {
        int count = 0;
        if (attGr == AttGroup.Scope) {
            count = ScopeProperties.Where(prop => prop.opticTemplate == att).Count();
        } else if (attGr == AttGroup.Reflex) {
            count = KolimatorProperties.Where(prop => prop.opticTemplate == att).Count();
        }

        if (count == 1) {
            return true;
        } else {
            if (count > 1) {
                Debug.LogError($"Multiple optic: {att} properties, for Gun: {Controllers.CombatPlayer.INSTANCE.CurrentGun.mTemplate.GunID}");
                return true;
            } else {
                Debug.LogError($"Missing optic: {att} properties, for Gun: {Controllers.CombatPlayer.INSTANCE.CurrentGun.mTemplate.GunID}");
                return false;
            }
        }
    }

    /// <summary>
    /// Returns the list position of the entry for att in the list chosen by the group, or -1 when
    /// ExistOpticProperty reports none, which also writes that call's error log. A group other than
    /// Scope or Reflex gives -1 as well, since the existence check fails for it.
    /// </summary>
    public int GetOpticPropertyIndex(AtTemplate att, AttGroup attG) {
        if (ExistOpticProperty(att, attG)) {

            int result = 0;
            if (attG == AttGroup.Scope) {
                result = ScopeProperties.IndexOf(ScopeProperties.Where(prop => prop.opticTemplate == att).Single());
            } else if (attG == AttGroup.Reflex) {
                result = KolimatorProperties.IndexOf(KolimatorProperties.Where(prop => prop.opticTemplate == att).Single());
            }

            return result;
        } else {
            return -1;
        }
    }
}

[Serializable]
public class GunStatistics {
    public GunStatisticsType statisticType;
    public float value;
}

/// <summary>
/// One test step for a gun; mOT is the operation and IsTested records whether it has been done.
/// </summary>
[Serializable]
public class TestStatus : IChecklistable {

    public OperationsForTests mOT;
    public bool IsTested;

    private string checkString = "undefined test";
    public string Description;

    public TestStatus() {

    }
    /// <summary>
    /// Maps each operation to a key pair for its checklist title and description. An operation
    /// without a branch keeps the default title "undefined test" and a null Description, and the
    /// error log shows that title through ToString.
    /// </summary>
    public TestStatus(Gun g, OperationsForTests ot) {
        mOT = ot;
        if (ot == OperationsForTests.Cock) {
            checkString = "GunsData/L_GUN_TEST_COCK";
            Description = "GunsData/L_GUN_TEST_COCK_DSC";
        } else if (ot == OperationsForTests.FireSemi) {
            checkString = "GunsData/L_GUN_TEST_FIRE_SEMI";
            Description = "GunsData/L_GUN_TEST_FIRE_SEMI_DSC";
        } else if (ot == OperationsForTests.FireFullAuto) {
            checkString = "GunsData/L_GUN_TEST_FIRE_AUTO";
            Description = "GunsData/L_GUN_TEST_FIRE_AUTO_DSC";
        } else if (ot == OperationsForTests.FireBurst) {
            checkString = "GunsData/L_GUN_TEST_FIRE_BURST";
            Description = "GunsData/L_GUN_TEST_FIRE_BURST_DSC";
        } else if (ot == OperationsForTests.FireBoltAction) {
            checkString = "GunsData/L_GUN_TEST_FIRE_SINGLE";
            Description = "GunsData/L_GUN_TEST_FIRE_SINGLE_DSC";
        } else if (ot == OperationsForTests.FireLeftChamber) {
            checkString = "GunsData/L_GUN_TEST_FIRE_LEFT";
            Description = "GunsData/L_GUN_TEST_FIRE_LEFT_DSC";
        } else if (ot == OperationsForTests.FireRightChamber) {
            checkString = "GunsData/L_GUN_TEST_FIRE_RIGHT";
            Description = "GunsData/L_GUN_TEST_FIRE_RIGHT_DSC";
        } else if (ot == OperationsForTests.FireSafe) {
            checkString = "GunsData/L_GUN_TEST_CHECK_SAFETY";
            Description = "GunsData/L_GUN_TEST_CHECK_SAFETY_DSC";
        } else if (ot == OperationsForTests.Reload) {
            checkString = "GunsData/L_GUN_TEST_LOAD";
            Description = "GunsData/L_GUN_TEST_LOAD_DSC";
        } else if (ot == OperationsForTests.SetSafe) {
            checkString = "GunsData/L_GUN_TEST_SET_SAFE";
            Description = "GunsData/L_GUN_TEST_SET_SAFE_DSC";
        } else {
            Debug.LogError("No checklist string for: " + this + "!");
        }
    }

    public override string ToString() {
        return $"Test Status, tested: {IsTested}, for op {checkString}";
    }

    public string ToChecklistString() {
        return checkString;
    }


}
