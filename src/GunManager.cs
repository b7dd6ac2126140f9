/*
 * Moves a gun between work tables according to the quest's next required phase, and answers
 * questions about which of its parts need which treatment. SetNextWorkspace takes the first
 * Required phase and sets the phase to display. It then starts TakeGunSomewhere, which makes the
 * player leave every workspace, puts the gun in the player's hands through PickGun, and sends the
 * player to the target table. Once the player has arrived it runs that phase's start action.
 * CurrentTable is shared state set by UpdateWorkspace and cleared by several paths. The query
 * methods scan gun.Configuration, and the serialized arrays supply per-statistic curves and
 * display settings.
 */
using I2.Loc;
using Shooting;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Workspaces;

/// <summary>
/// Manages gun's operations, repeating it don't need
/// to call every step manually
/// </summary>
public class GunManager : MonoBehaviour
{
    /// <summary>
    /// Static handle used by other code; Awake assigns it only while it is null, so the first
    /// GunManager to wake keeps the slot.
    /// </summary>
    public static GunManager INSTANCE;
    /// <summary>
    /// Searched in order by GunStatisticsCurve(type); if two entries share a type, the earlier one
    /// is returned.
    /// </summary>
    [SerializeField] GunStatisticsCurve[] gunStatisticsCurves;
    /// <summary>
    /// Searched in order by StatisticsDisplay(type); as with the curves, the first entry of a
    /// matching type wins.
    /// </summary>
    [SerializeField] GunStatisticsDisplay[] statisticsDisplays;

    /// <summary>Manager should know which work table is used right now
    /// to let Quest know the phase display value</summary>
    private GunworkWorkspace CurrentTable { get; set; }

    void Awake()
    {
        if (INSTANCE == null) {
            INSTANCE = this;
        }
    }

    /// <summary>
    /// Makes sure the player is at the shipping table, entering it if needed. It raises the
    /// quest-accepted event for the case's gun and then hands the case to the table.
    /// </summary>
    public void PutGunCaseOnShippingTable(ItemGunCase gunCase)
    {
        if (Player.CURRENT_WORKSPACE != ShippingTable.INSTANCE)
        {
            // If entering fails, the method returns before the event is raised, so no quest is
            // accepted for this case.
            if (!ShippingTable.INSTANCE.Enter())
            {
                Debug.LogError("Couldn't enter ST, failed to init GunManager!");
                return;
            }
        }
        // Raised before UserBringsCase, so listeners see the accepted gun before the shipping
        // table has the case.
        ManageEvents.QuestAcceptedEvent.Invoke(gunCase.mGun);
        ShippingTable.INSTANCE.UserBringsCase(gunCase);
    }

    /// <summary>Just save the workspace at which user is looking at
    /// the moment for Quest to know what phase display value it is</summary>
    public void UpdateWorkspace(GunworkWorkspace table)
    {
        // Only stores the reference; the previous table is not deinitialized here, which
        // ClearWorkspace and the transport paths handle.
        CurrentTable = table;
    }

    /// <summary>Clear the table workspace on which phase user currently
    /// working of</summary>
    public void ClearWorkspace()
    {
        // Unity's object truth test also treats a destroyed table as absent, so Deinit is skipped
        // for it.
        if (CurrentTable) CurrentTable.Deinit();
        CurrentTable = null;
    }

    /// <summary>For repairing operations user should get gun from the table
    /// and pick it with him to let him move it</summary>
    public void TakeOwnedGunFromTable(Gun gun)
    {
        // The current table is released before the phase reset, so no table keeps working on a gun
        // that is leaving it.
        if (CurrentTable)
        {
            CurrentTable.Deinit();
            CurrentTable = null;
        }
        gun.mQuest.ResetPhase();
        // Returns at once; the pickup runs over later frames inside the coroutine.
        StartCoroutine(PickGun(gun));
    }

    /// <summary>
    /// Take the gun to the most appropriate table according to
    /// the next step work
    /// </summary>
    public void SetNextWorkspace(Gun gun)
    {
        // Without a gun there is no quest to read, so the method only logs and exits.
        if (gun == null)
        {
            Debug.LogError("Gun manager no gun for set next workspaces!");
            return;
        }

        // The first Required entry in GetProgress() order decides the next step, so the order of
        // that collection sets the order of phases. When no entry is Required, FirstOrDefault
        // gives a default pair whose Key is Phase.NONE, and that case finishes the quest.
        var NextPhase = gun.mQuest.GetProgress().FirstOrDefault(a => a.Value == PhaseStatus.Required);

        if (NextPhase.Key != Phase.NONE)
        {
            Phase NextRequired = NextPhase.Key;
            Debug.Log($"set next phase {NextRequired}");
            // Each moving case sets PhaseToDisplay first, so the display changes while the player
            // is still travelling. The phase's start action runs only after arrival.
            switch (NextRequired)
            {
                case Phase.Configuration:
                    gun.mQuest.PhaseToDisplay = Phase.Configuration;
                    StartCoroutine(TakeGunSomewhere(
                        gun, () =>
                        {
                            gun.mQuest.StartReconfiguration();
                        },
                        AssemblyTable.INSTANCE));
                    break;
                case Phase.Disassembly:
                    gun.mQuest.PhaseToDisplay = Phase.Disassembly;
                    StartCoroutine(TakeGunSomewhere(
                        gun, () =>
                        {
                            gun.mQuest.GunStartDisassembly();
                        },
                        AssemblyTable.INSTANCE));
                    break;
                case Phase.TestOperation:
                    gun.mQuest.PhaseToDisplay = Phase.TestOperation;
                    // Testing has no arrival action; the gun is only carried to the testing table.
                    StartCoroutine(TakeGunSomewhere(
                        gun, null, TestingTable.INSTANCE));
                    break;
                // TestOperationCompleted and Inspection neither move the gun nor change the
                // display nor finish the quest, and phases not listed behave the same way.
                case Phase.TestOperationCompleted:
                    break;
                case Phase.Inspection:
                    break;
                case Phase.Customization:
                    gun.mQuest.PhaseToDisplay = Phase.Customization;
                    StartCoroutine(TakeGunSomewhere(
                        gun, () =>
                        {
                            gun.mQuest.GunCustomizationStarted();
                        },
                        CustomizationTable.INSTANCE));
                    break;
                case Phase.CustomPainting:
                    gun.mQuest.PhaseToDisplay = Phase.CustomPainting;
                    StartCoroutine(TakeGunSomewhere(
                        gun, null, PaintingTable.INSTANCE));
                    break;
                case Phase.CarryField:
                    // TakeToPickup sets the display value itself and may skip the transport
                    // entirely.
                    TakeToPickup(gun);
                    break;
                case Phase.Carryback:
                    if (gun.mQuest.IsOwnedGun)
                        SendToClient(gun);
                    else
                        SendToClient(gun);
                    break;
            }
        }
        else
        {
            // Reached only when GetProgress has no Required entry left.
            QuestFinished(gun);
        }
    }

    /// <summary>
    /// Ends work on the gun, locks the final workspaces and
    /// takes the player away from the current one
    /// </summary>
    private void QuestFinished(Gun gun)
    {
        // Ends work through the static current quest, not through gun.mQuest.
        Quest.CURRENT_QUEST.EndWorkingOnGun();
        // The interaction lock event is raised for the same three tables that are then locked one
        // by one.
        ManageEvents.InteractionLockEvent.Invoke(new IClickable[] { ShippingTable.INSTANCE, PickupStorage.INSTANCE, TestingTable.INSTANCE });
        ShippingTable.INSTANCE.LockWorkspace();
        PickupStorage.INSTANCE.LockWorkspace();
        TestingTable.INSTANCE.LockWorkspace();
        // The player is taken out of whatever workspace is open before the stored table is
        // released.
        if (Player.CURRENT_WORKSPACE)
            Player.CURRENT_WORKSPACE.Leave();
        if (CurrentTable)
        {
            CurrentTable.Deinit();
            CurrentTable = null;
        }
    }

    /// <summary>
    /// Send the gun to the client in the case. This phase can be carryback
    /// after complete procurement
    /// </summary>
    private void SendToClient(Gun gun)
    {
        // Carries the gun to the shipping table; once the player is there, the quest's case is
        // packed.
        StartCoroutine(TakeGunSomewhere(
            gun, () =>
            {
                gun.mQuest.mCase.Pack();
            },
            ShippingTable.INSTANCE));
    }

    /// <summary>
    /// After completion of the gun case player should carry gun to special
    /// place and just refix quest order from tablet
    /// </summary>
    private void TakeToPickup(Gun gun)
    {
        gun.mQuest.PhaseToDisplay = Phase.CarryField;
        // If the storage already holds this gun, there is no transport and PutIntoPickup is not
        // called again. The player only leaves the current workspace, and the manager reports
        // itself as not initialized.
        if (PickupStorage.INSTANCE.Guns.Contains(gun))
        {
            if (Player.CURRENT_WORKSPACE)
                Player.CURRENT_WORKSPACE.Leave();
            Deinit();
            return;
        }
        else
        {
            // Otherwise the gun is carried to the pickup storage, and PutIntoPickup runs after the
            // player arrives.
            StartCoroutine(TakeGunSomewhere(
                gun, () =>
                {
                    gun.mQuest.PutIntoPickup();
                },
                PickupStorage.INSTANCE));
        }
    }

    /// <summary>
    /// Hijacks player away from his workspace, brings him to the next
    /// workspace and puts the gun in his hands for further gun workings
    /// </summary>
    IEnumerator TakeGunSomewhere(Gun gun, Action onArrival, Workspace table)
    {
        // Every transport begins by broadcasting that the manager is not initialized, even when
        // the player is already at the target table.
        Debug.Log($"Taking gun: {gun} to table: {table}");
        Deinit();
        // When the player already stands at the target, all travel and pickup steps are skipped.
        // Only the one-frame wait and onArrival remain.
        if (Player.CURRENT_WORKSPACE != table)
        {
            // Repeats until no workspace is current, so if leaving one workspace drops the player
            // into another, that one is left too. Each Leave sits between two pairs of frame
            // waits.
            while (Player.CURRENT_WORKSPACE)
            {
                yield return null;
                yield return null;
                Player.CURRENT_WORKSPACE.Leave();
                yield return null;
                yield return null;
            }
            // Cleared only after every workspace has been left.
            if (CurrentTable)
            {
                CurrentTable.Deinit();
                CurrentTable = null;
            }
            yield return new WaitForSeconds(.1f);

            // Yielding the nested coroutine suspends this one until PickGun has fully finished,
            // including its own waits for blocked transitions.
            yield return StartCoroutine(PickGun(gun));

            // After this request, arrival is detected only by polling each frame. There is no
            // timeout, so onArrival runs only if the player actually reaches this table.
            table.PlayerHasToCarryGunHere();

            while (Player.CURRENT_WORKSPACE != table)
            {
                yield return null;
            }

            // Arrival alone is not enough; the action also waits until transitions stop being
            // blocked.
            while (Player.TRANSITIONS_BLOCKED)
            {
                yield return null;
            }
        }
        Debug.Log($"Finished taking gun: {gun} to: {table}");
        yield return null; // wait room initialization
        // Null-safe call, so phases that pass no action (testing, painting) just finish here.
        onArrival?.Invoke();
    }

    /// <summary>
    /// Pick the gun into player's hands for carrying between workspaces
    /// </summary>
    public IEnumerator PickGun(Gun gun)
    {
        // Also started directly by TakeOwnedGunFromTable, without a caller waiting on it.
        Debug.Log($"Request pick gun from manager: {gun}");
        while (Player.TRANSITIONS_BLOCKED) yield return null;
        // Any carried item is dropped first, so the player's hands are free for the gun.
        if (Player.INSTANCE.CarriedItem)
        {
            Player.INSTANCE.DropItem();
        }

        // The gun is removed from the workspace holding it before the player takes it.
        if (gun.CurrentWorkspace) gun.CurrentWorkspace.Clear();
        // A failed pick is only logged; the coroutine continues, and the check after the wait
        // reports the outcome again.
        if (!Player.INSTANCE.PickGun(gun, Vector3.zero))
        {
            Debug.LogError($"{this} failed to pick gun!");
        }
        while (Player.TRANSITIONS_BLOCKED)
        {
            yield return null;
        }
        // Success is judged by what the player carries after transitions settle, not by the return
        // value of PickGun.
        if (Player.INSTANCE.CarriedGun != gun)
        {
            Debug.LogError($"Can't pick {gun}!");
        }
        else
        {
            Debug.Log("Picked gun: " + gun.name);
        }
    }

    /// <summary>
    /// Notifies that the gun manager is no longer initialized
    /// </summary>
    void Deinit()
    {
        // Broadcasts false on the initialized event; called at the start of every transport and
        // when TakeToPickup finds the gun already stored.
        ManageEvents.GunManagerInitializedEvent.Invoke(false);
    }

    /// <summary>
    /// Check whether there is gun part for inspection in given gun,
    /// parts not marked as broken, only dirty
    /// </summary>
    public bool AreDirtyParts(Gun gun)
    {
        // Returns true at the first part that is dirty but neither broken nor rusty. For example,
        // a part that is dirty and rusty does not count, because rust treatment comes first. An
        // empty configuration gives false.
        for (int i = 0; i < gun.Configuration.Count; ++i)
        {
            if (gun.Configuration[i].IsDirty && !gun.Configuration[i].IsBroken && !gun.Configuration[i].IsRusty)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Search for any parts that can be bought for repairing given gun
    /// </summary>
    public bool ArePartsToBuy(Gun gun)
    {
        // Builds the full purchase list from PartsToBuy only to test whether it is empty.
        return PartsToBuy(gun).Count > 0;
    }

    /// <summary>Searches for parts that are bought, but still in the box </summary>
    public bool ArePartsBought(Gun gun)
    {
        // Only broken or removed parts are considered, and the answer is true as soon as one of
        // them has a matching part waiting in the shipping box.
        for (int i = 0; i < gun.Configuration.Count; ++i)
        {
            if (gun.Configuration[i].IsBroken || gun.Configuration[i].mStatus == StatusOfPart.Removed)
            {
                if (ShippingTable.INSTANCE.IsPartInBox(gun.Configuration[i]))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Same filter as ArePartsBought, but it looks in the inventory by the part's template instead
    /// of in the box.
    /// </summary>
    public bool ArePartsInInventory(Gun gun)
    {
        for (int i = 0; i < gun.Configuration.Count; ++i)
        {
            if (gun.Configuration[i].IsBroken || gun.Configuration[i].mStatus == StatusOfPart.Removed)
            {
                if (Inventory.GET_PART(gun.Configuration[i].mTemplate) != null)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>Check wether gun attachments from requirments are in right state to buy </summary>
    public bool AreAttachmentsToBuy(Gun gun, List<AttachmentFeature> requiredAttachments)
    {
        // An attachment counts as still to buy when it is neither installed nor stored nor in the
        // shipping box. The list is only counted, so an empty requirement list gives false.
        List<AtTemplate> attachmentsToBuy = new List<AtTemplate>();
        for (int f = 0; f < requiredAttachments.Count; ++f)
        {
            if (!gun.IsAttachmentInstalled(requiredAttachments[f].RequiredAttachment)
                && !Inventory.IS_ATTACHMENT_IN_STORAGE(requiredAttachments[f].RequiredAttachment)
                && !ShippingTable.INSTANCE.IsAttachmentInBox(requiredAttachments[f].RequiredAttachment))
            {
                attachmentsToBuy.Add(requiredAttachments[f].RequiredAttachment);
            }
        }
        return attachmentsToBuy.Count > 0;
    }

    /// <summary>Check wether gun attachments from requirments are bought and in the box</summary>
    public bool AreAttachmentsBought(Gun gun, List<AttachmentFeature> requiredAttachments)
    {
        // Differs from AreAttachmentsToBuy only in the last test: here the attachment must already
        // be in the shipping box.
        List<AtTemplate> attachmentsToBuy = new List<AtTemplate>();
        for (int f = 0; f < requiredAttachments.Count; ++f)
        {
            if (!gun.IsAttachmentInstalled(requiredAttachments[f].RequiredAttachment)
                && !Inventory.IS_ATTACHMENT_IN_STORAGE(requiredAttachments[f].RequiredAttachment)
                && ShippingTable.INSTANCE.IsAttachmentInBox(requiredAttachments[f].RequiredAttachment))
            {
                attachmentsToBuy.Add(requiredAttachments[f].RequiredAttachment);
            }
        }
        return attachmentsToBuy.Count > 0;
    }

    /// <summary>
    /// Check whether rusted aluminium or steel parts
    /// requires treatment with sandblaster
    /// </summary>
    public bool AreRustedMetalParts(Gun gun)
    {
        // Broken parts are excluded even when rusty; only steel and aluminium qualify, and other
        // substances are left to the matching wood check or ignored.
        for (int i = 0; i < gun.Configuration.Count; ++i)
        {
            if (gun.Configuration[i].IsRusty && !gun.Configuration[i].IsBroken)
            {
                if (gun.Configuration[i].mInfo.mBasicSubstance == Substance.steel ||
                    gun.Configuration[i].mInfo.mBasicSubstance == Substance.aluminium)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Check whether rusty wooden parts
    /// require treatment
    /// </summary>
    public bool AreRustedWoodenParts(Gun gun)
    {
        // Wooden counterpart of AreRustedMetalParts, with the same exclusion of broken parts.
        for (int i = 0; i < gun.Configuration.Count; ++i)
        {
            if (gun.Configuration[i].IsRusty && !gun.Configuration[i].IsBroken)
            {
                if (gun.Configuration[i].mInfo.mBasicSubstance == Substance.wood)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>Check whether there are parts with no oxidation and
    /// which needs oxidization treatment, but are not wooden</summary>
    public bool ArePartsToOxidize(Gun gun)
    {
        // Any bare part that is not wood counts, whatever its status, including broken or still
        // assembled parts. PartsToOxidize additionally requires the part to be on the table, free
        // of subparts and not broken.
        for (int i = 0; i < gun.Configuration.Count; ++i)
        {
            if (gun.Configuration[i].IsBare)
            {
                if (gun.Configuration[i].mInfo.mBasicSubstance != Substance.wood)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Only bare wooden parts count here; rusty wood is reported by AreRustedWoodenParts instead.
    /// </summary>
    public bool ArePartsToWoodFinish(Gun gun)
    {
        for (int i = 0; i < gun.Configuration.Count; ++i)
        {
            if (gun.Configuration[i].IsBare)
            {
                if (gun.Configuration[i].mInfo.mBasicSubstance == Substance.wood)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>Check whether wooden or polymer parts of the gun
    /// need a substance change required by the quest</summary>
    public bool ArePartsToWoodCustomMake(Gun gun)
    {
        // With no required substances on the quest, nothing can need a change, so the scan is
        // skipped.
        if (gun.mQuest.RequiredSubstances.Count == 0) return false;
        for (int i = 0; i < gun.Configuration.Count; ++i)
        {
            // Only wooden or polymer parts with a wrong substance trigger the result; metal parts
            // with a wrong substance are ignored.
            if (!gun.Configuration[i].IsSubstanceGood)
            {
                if (gun.Configuration[i].mInfo.mBasicSubstance == Substance.wood ||
                    gun.Configuration[i].mInfo.mBasicSubstance == Substance.polymer)
                {
                    Debug.Log($"%%%%%% Part: {gun.Configuration[i]}, substance: {gun.Configuration[i].mInfo.mBasicSubstance}, {gun.Configuration[i].mInfo.mSpecificSubstance} vs {gun.Configuration[i].RequiredSubstance}");
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Checks whether any destroyed wood can be remade by carpentry
    /// Gun should be new, so no attention about rusty or dirty parts
    /// </summary>
    public bool AreDestroyedWoodenParts(Gun gun)
    {
        // A wooden part that is broken or removed counts only if WoodworkingOps can make its
        // template; otherwise it falls to buying.
        for (int i = 0; i < gun.Configuration.Count; ++i)
        {
            if (gun.Configuration[i].IsBroken || gun.Configuration[i].mStatus == StatusOfPart.Removed)
            {
                if (gun.Configuration[i].mInfo.mBasicSubstance == Substance.wood
                && WoodworkingOps.INSTANCE.CanMakePart(gun.Configuration[i].mTemplate))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool ArePartsToCreateOrModifyInCNC(Gun gun)
    {
        // Short-circuits, so the modification scan runs only when nothing needs creating.
        return ArePartsToCreateInCNC(gun) || ArePartsToModifyInCNC(gun);
    }

    public bool ArePartsToCreateInCNC(Gun gun)
    {
        // A broken or removed steel or aluminium part counts only if its template names the CNC
        // machine as its way to be made.
        foreach (Part part in gun.Configuration)
        {
            if (part.IsBroken || part.mStatus == StatusOfPart.Removed)
            {
                if (part.mInfo.mBasicSubstance == Substance.steel ||
                    part.mInfo.mBasicSubstance == Substance.aluminium)
                {
                    if (part.mTemplate.canCreateOnMachine == MachineToCreatePart.cnc)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public bool ArePartsToModifyInCNC(Gun gun)
    {
        for (int i = 0; i < gun.Configuration.Count; ++i)
        {
            // The CNC check receives the template from the part's info object, not the part's own
            // mTemplate used by the create check.
            if (gun.Configuration[i].NeedsModification &&
                    CNCOps.INSTANCE.CanPartBeModified(gun.Configuration[i].mInfo.mTemplate))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Check whether any parts could be fixed in lathe or can be modified
    /// </summary>
    public bool ArePartsToFixOrModifyInLathe(Gun gun)
    {
        return ArePartsToFixInLathe(gun) || ArePartsToModifyInLathe(gun);
    }

    /// <summary>
    /// Check whether any parts could be fixed in lathe
    /// </summary>
    public bool ArePartsToFixInLathe(Gun gun)
    {
        for (int i = 0; i < gun.Configuration.Count; ++i)
        {
            // Needs both the part's own CanFixDamage flag and the lathe's approval of that
            // specific part.
            if (gun.Configuration[i].CanFixDamage &&
                LatheOps.INSTANCE.CanPartBeFixed(gun.Configuration[i]))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Checks whether any parts modification could be done in lathe
    /// </summary>
    public bool ArePartsToModifyInLathe(Gun gun)
    {
        for (int i = 0; i < gun.Configuration.Count; ++i)
        {
            // Uses the same template source as the CNC modification check, but asks the lathe
            // instead.
            if (gun.Configuration[i].NeedsModification &&
                    LatheOps.INSTANCE.CanPartBeModified(gun.Configuration[i].mInfo.mTemplate))
            {
                return true;
            }
        }
        return false;
    }

    public bool IsGunReadyForMaintenance(Gun gun)
    {
        // Any part that is broken, dirty, rusty or bare makes the gun unready; an empty
        // configuration counts as ready.
        for (int i = 0; i < gun.Configuration.Count; ++i)
        {
            if (gun.Configuration[i].IsBroken || gun.Configuration[i].IsDirty
                    || gun.Configuration[i].IsRusty || gun.Configuration[i].IsBare)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Collects non-root, detachable parts whose status is anything but Assembled, so removed and
    /// on-table parts are both listed. A null gun gives an empty list.
    /// </summary>
    public List<Part> PartsToAssembly(Gun gun)
    {
        List<Part> parts = new List<Part>();
        if (gun == null)
        {
            return parts;
        }
        for (int i = 0; i < gun.Configuration.Count; ++i)
        {
            if (!gun.Configuration[i].IsRootPart)
            {
                if (gun.Configuration[i].CanBeDisassembled)
                {
                    if (gun.Configuration[i].mStatus != StatusOfPart.Assembled)
                    {
                        parts.Add(gun.Configuration[i]);
                    }
                }
            }
        }
        return parts;
    }

    /// <summary>
    /// Mirror of PartsToAssembly: only non-root, detachable parts currently Assembled are listed.
    /// </summary>
    public List<Part> PartsToDisassembly(Gun gun)
    {
        List<Part> parts = new List<Part>();
        if (gun == null)
        {
            return parts;
        }
        for (int i = 0; i < gun.Configuration.Count; ++i)
        {
            if (!gun.Configuration[i].IsRootPart)
            {
                if (gun.Configuration[i].CanBeDisassembled)
                {
                    if (gun.Configuration[i].mStatus == StatusOfPart.Assembled)
                    {
                        if (gun.Configuration[i].mStatus != StatusOfPart.Removed)
                        {
                            parts.Add(gun.Configuration[i]);
                        }
                    }
                }
            }
        }
        return parts;
    }

    /// <summary>For washing</summary>
    public List<Part> PartsDirty(Gun gun)
    {
        // Outside the procurement phase this returns null, while a null gun during procurement
        // gives an empty list, so callers must handle both.
        if (Quest.CURRENT_PHASE != Phase.Procurement) return null;
        List<Part> partsDirty = new List<Part>();
        if (gun == null) return partsDirty;
        for (int i = 0; i < gun.Configuration.Count; ++i)
        {
            // A part qualifies only when it lies on the table with its subparts detached and is
            // dirty, without rust or damage. It is the per-part form of the AreDirtyParts test.
            if (gun.Configuration[i].mStatus == StatusOfPart.OnTable &&
                gun.Configuration[i].IsSubpartsFree && gun.Configuration[i].IsDirty &&
                !gun.Configuration[i].IsRusty && !gun.Configuration[i].IsBroken)
            {
                partsDirty.Add(gun.Configuration[i]);
            }
        }
        return partsDirty;
    }

    public List<Part> PartsForSandblaster(Gun gun)
    {
        List<Part> partsSandblast = new List<Part>();
        if (gun == null) return partsSandblast;
        // Same metal pair as AreRustedMetalParts, kept in a list so membership is one Contains
        // call.
        List<Substance> toSandblast = new List<Substance>() { Substance.aluminium, Substance.steel };
        for (int i = 0; i < gun.Configuration.Count; ++i)
        {
            if (gun.Configuration[i].mStatus == StatusOfPart.OnTable &&
                gun.Configuration[i].IsSubpartsFree && toSandblast.Contains(gun.Configuration[i].mInfo.mBasicSubstance)
                && gun.Configuration[i].IsRusty && !gun.Configuration[i].IsBroken)
            {
                partsSandblast.Add(gun.Configuration[i]);
            }
        }
        return partsSandblast;
    }

    public List<Part> PartsToOxidize(Gun gun)
    {
        List<Part> partsToOxidize = new List<Part>();
        if (gun == null) return partsToOxidize;
        for (int i = 0; i < gun.Configuration.Count; ++i)
        {
            // The same table and subpart gate is used by PartsToWorkInWoodFinish.
            if (gun.Configuration[i].mStatus == StatusOfPart.OnTable &&
                gun.Configuration[i].IsSubpartsFree && !gun.Configuration[i].IsBroken)
            {
                if (gun.Configuration[i].IsBare && gun.Configuration[i].mInfo.mBasicSubstance != Substance.wood)
                {
                    partsToOxidize.Add(gun.Configuration[i]);
                }
            }
        }
        return partsToOxidize;
    }

    /// <summary>Wooden parts that are rusty or bare</summary>
    public List<Part> PartsToWorkInWoodFinish(Gun gun)
    {
        List<Part> partsToFinish = new List<Part>();
        if (gun == null) return partsToFinish;
        for (int i = 0; i < gun.Configuration.Count; ++i)
        {
            if (gun.Configuration[i].mStatus == StatusOfPart.OnTable &&
                gun.Configuration[i].IsSubpartsFree && !gun.Configuration[i].IsBroken)
            {
                // Unlike ArePartsToWoodFinish, rusty wood is also collected here along with bare
                // wood.
                if (gun.Configuration[i].IsRusty || gun.Configuration[i].IsBare)
                {
                    if (gun.Configuration[i].mInfo.mBasicSubstance == Substance.wood)
                    {
                        partsToFinish.Add(gun.Configuration[i]);
                    }
                }
            }
        }
        return partsToFinish;
    }

    private LeanTweenType tweenEase = LeanTweenType.easeInOutSine;

    /// <summary>
    /// Every part that is not oiled is listed, with no status, damage or null-template filter.
    /// </summary>
    public List<Part> PartsToOil(Gun gun)
    {
        List<Part> partsOil = new List<Part>();
        if (gun == null) return partsOil;
        for (int i = 0; i < gun.Configuration.Count; ++i)
        {
            if (!gun.Configuration[i].IsOiled)
            {
                partsOil.Add(gun.Configuration[i]);
            }
        }
        return partsOil;
    }

    /// <summary>
    /// List form of ArePartsInInventory: broken or removed parts for which the inventory already
    /// holds a part of the same template.
    /// </summary>
    public List<Part> PartsToReplace(Gun gun)
    {
        List<Part> partsReplace = new List<Part>();
        if (gun == null) return partsReplace;
        for (int i = 0; i < gun.Configuration.Count; ++i)
        {
            if (gun.Configuration[i].IsBroken || gun.Configuration[i].mStatus == StatusOfPart.Removed)
            {
                if (Inventory.GET_PART(gun.Configuration[i].mTemplate) != null)
                {
                    partsReplace.Add(gun.Configuration[i]);
                }
            }
        }
        return partsReplace;
    }

    /// <summary>
    /// Lists every broken or removed part, regardless of whether it is stored, boxed or buyable.
    /// </summary>
    public List<Part> PartsToPutOnTable(Gun g)
    {
        List<Part> parts = new List<Part>();
        foreach (Part part in g.Configuration)
        {
            if (part.mStatus == StatusOfPart.Removed || part.IsBroken)
            {
                parts.Add(part);
            }
        }
        return parts;
    }

    /// <summary>
    /// Lists broken or removed parts that must be bought, once per copy needed, skipping parts that
    /// the quest's substances require to be made instead. Templates with identical alternatives are
    /// counted per group. For example, if A lists B as identical and both are broken, with one A
    /// stored and none boxed, the count is 2 - (1 + 0) = 1, so A is added once. B is then skipped,
    /// because its template has been recorded.
    /// </summary>
    public List<Part> PartsToBuy(Gun gun)
    {
        List<Part> partsToBuy = new List<Part>();
        List<Template> identicalParts = new List<Template>();
        for (int i = 0; i < gun.Configuration.Count; ++i)
        {
            if (gun.Configuration[i].IsBroken || gun.Configuration[i].mStatus == StatusOfPart.Removed)
            {
                if (!gun.Configuration[i].IsRequiringSubstanceChange(gun.mQuest.RequiredSubstances))
                {
                    if (gun.Configuration[i].mTemplate.IdenticalTo.Count == 0)
                    {
                        if (Inventory.GET_PART(gun.Configuration[i].mTemplate) == null && !ShippingTable.INSTANCE.IsPartInBox(gun.Configuration[i]))
                            partsToBuy.Add(gun.Configuration[i]);
                    }
                    else
                    {
                        if (!identicalParts.Contains(gun.Configuration[i].mTemplate))
                        {
                            // A result of zero or less adds nothing, so surplus stock never
                            // removes entries added earlier.
                            int howManyToBuy = (IdenticalPartsToBuy(gun, gun.Configuration[i].mTemplate, identicalParts)
                                - (Inventory.COUNT_STORED(gun.Configuration[i].mTemplate) + ShippingTable.INSTANCE.PartInBoxCount(gun.Configuration[i])));
                            for (int w = 0; w < howManyToBuy; ++w)
                            {
                                partsToBuy.Add(gun.Configuration[i]);
                            }
                        }
                    }
                }
            }
        }
        return partsToBuy;
    }

    /// <summary>
    /// Counts the calling part plus each other broken or removed part whose template is in the
    /// group. On each match it records the group's templates so later members are skipped; repeated
    /// entries are harmless because only Contains is used.
    /// </summary>
    private int IdenticalPartsToBuy(Gun gun, Template identical, List<Template> identicalParts)
    {
        int partsToBuy = 1; // already added one
        for (int i = 0; i < gun.Configuration.Count; ++i)
        {
            if (gun.Configuration[i].mTemplate != identical)
            {
                if (identical.IdenticalTo.Contains(gun.Configuration[i].mTemplate))
                {
                    if (gun.Configuration[i].IsBroken || gun.Configuration[i].mStatus == StatusOfPart.Removed)
                    {
                        identicalParts.Add(identical);
                        identicalParts.AddRange(identical.IdenticalTo);
                        ++partsToBuy;
                    }
                }
            }
        }
        return partsToBuy;
    }

    /// <summary>
    /// Returns the first curve of the given type, or null when none is configured.
    /// </summary>
    public AnimationCurve GunStatisticsCurve(GunStatisticsType type)
    {
        for (int i = 0; i < gunStatisticsCurves.Length; ++i)
        {
            if (gunStatisticsCurves[i].statisticsType == type)
            {
                return gunStatisticsCurves[i].statisticsCurve;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first display entry of the given type, or null when none is configured.
    /// </summary>
    public GunStatisticsDisplay StatisticsDisplay(GunStatisticsType type)
    {
        for (int i = 0; i < statisticsDisplays.Length; ++i)
        {
            if (statisticsDisplays[i].statisticType == type)
            {
                return statisticsDisplays[i];
            }
        }
        return null;
    }
}

/// <summary>
/// Serialized per-statistic display settings; the name is looked up through I2 Localization on
/// every read, so it follows the current language.
/// </summary>
[Serializable]
public class GunStatisticsDisplay
{
    public GunStatisticsType statisticType;
    public GunStatisticRepresentation statisticRepresentation;
    [SerializeField] string locKeyName;
    public string StatisticsName
    {
        get
        {
            return LocalizationManager.GetTranslation(locKeyName);
        }
    }
}

/// <summary>
/// Serialized pairing of a statistic type with the curve that GunManager returns for it.
/// </summary>
[Serializable]
public class GunStatisticsCurve
{
    public GunStatisticsType statisticsType;
    public AnimationCurve statisticsCurve;
}
