/*
 * Manages one mounting point on a weapon part: it tracks which attachment instance sits there,
 * spawns and removes attachments through the inventory, and animates swaps between the port and a
 * display spot on the customization table or the shooting-range table. ReplaceAttachment is the
 * entry point and picks a branch by which table singleton exists. It animates any current
 * attachment off to its table spot, then calls Attach to animate the new one in, and
 * AttachmentActionComplete finishes by re-spawning the result through Strip and SetTo. The moving
 * flag lives on the table singleton, so every port shares it and each exit path must clear it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Workspaces;

public class Port : MonoBehaviour
{
    public string PortName;
    /// <summary>
    /// Checked only in Awake, where a None entry logs an error.
    /// </summary>
    public AtTemplate[] CompatibleAttachments = default;
    /// <summary>
    /// When true, mounting an attachment hides every renderer and collider under the parent
    /// MeshOfPart, and removing it shows them again.
    /// </summary>
    public bool ReplacesPart = false;
    /// <summary>
    /// Each entry pairs an attachment with attachLocator, a local offset from the port used as a
    /// staging point. The first entry with a matching template wins; with no match the offset stays
    /// zero.
    /// </summary>
    public List<AttachmentOnCustomizationTable> attachmentsOnCustomizationTable = default;

    /// <summary>
    /// Seconds for the staging move; attachTime is the seconds for the final slide onto or off the
    /// port.
    /// </summary>
    private float transitionTime = 0.7f;
    private float attachTime = 0.45f;
    private LeanTweenType transitionEase = LeanTweenType.easeInOutSine;

    private CustomizationTable customizationTable;
    /// <summary>
    /// Backed by the table singleton cached in Start, so it fails if used before Start has run.
    /// </summary>
    private bool isMoving
    {
        get { return customizationTable.AttachmentIsMoving; }
        set { customizationTable.AttachmentIsMoving = value; }
    }
    /// <summary>
    /// Reads the shooting-range singleton directly each time instead of a cached field.
    /// </summary>
    private bool isMovingSR
    {
        get { return CustomizationTableShootingRange.INSTANCE.AttachmentIsMoving; }
        set { CustomizationTableShootingRange.INSTANCE.AttachmentIsMoving = value; }
    }

    private MeshOfPart mPartsMesh = default;
    private List<Renderer> renderersToHide = new List<Renderer>();
    private List<Collider> collidersToHide = new List<Collider>();

    private FMOD.Studio.EventInstance soundInstance;

    /// <summary>
    /// Euler target for the screw twist: -850 degrees around z, about 2.36 turns. ScrewedElements
    /// receives half the tween progress, so only half of this is reached.
    /// </summary>
    private Vector3 rotateTo = new Vector3(0, 0, -850);

    private void Awake()
    {
        foreach (AtTemplate inCompAt in CompatibleAttachments)
        {
            if (inCompAt == AtTemplate.None)
            {
                Debug.LogError($"{this} has None assigned to compatible attachments!");
            }
        }

        // The part's child renderers and colliders are gathered once here, so children added later
        // are not hidden or shown by SetTo.
        mPartsMesh = GetComponentInParent<MeshOfPart>();
        renderersToHide = mPartsMesh.GetComponentsInChildren<Renderer>().ToList();
        collidersToHide = mPartsMesh.GetComponentsInChildren<Collider>().ToList();
    }

    void Start()
    {
        customizationTable = CustomizationTable.INSTANCE;
    }

    public AtTemplate AttTemplAttached
    {
        get
        {
            // Returns None when nothing is mounted, so callers need no null check.
            AtTemplate r = AtTemplate.None;
            if (attachedToMe)
            {
                r = attachedToMe.PortTemplate;
            }
            return r;
        }
    }

    /// <summary>
    /// True only for the four muzzle-device groups. It selects the screw sound and the twist
    /// animation over the plain part sound.
    /// </summary>
    public bool MuzzleAttachment
    {
        get
        {
            if (attachedToMe != default)
            {
                return attachedToMe.mGroup
                    .IsIn(new[]{
                        AttGroup.FlashHiders,
                        AttGroup.MuzzleBrakes,
                        AttGroup.Suppressors,
                        AttGroup.ChokeTubes
                        });
            }
            return false;
        }
    }

    private Attachment attachedToMe;
    public Attachment AttachedToMe
    {
        get { return attachedToMe; }
        set
        {
            // The change event fires only when a different instance (or null) is set, so repeated
            // clears do not raise it again.
            if (value != attachedToMe)
            {
                attachedToMe = value;
                ManageEvents.PortAttachmentChangedEvent.Invoke(this);
            }
        }
    }

    /// <summary>
    /// None clears the reference and restores the hidden part. Any other template spawns a new
    /// instance without destroying an existing one, so callers run Strip first.
    /// </summary>
    public void SetTo(AtTemplate t, bool force = false)
    {
        if (t == AtTemplate.None)
        {
            AttachedToMe = default;
            if (ReplacesPart)
            {
                collidersToHide.ForEach(col => col.enabled = true);
                renderersToHide.ForEach(ren => ren.enabled = true);
                mPartsMesh.mCollider.enabled = true;
                mPartsMesh.mRenderer.enabled = true;
            }
            return;
        }

        // TakeOut is evaluated before force, so a forced call still removes the item from
        // inventory when one is there. If TakeOut fails and force is false, nothing changes.
        if (Inventory.INSTANCE.TakeOut(t) || force) //If player has this attachment OR it's forced
        {
            AttachedToMe = DeliveryService.SPAWN_ATTACHMENT(t, transform);
            AttachedToMe.SetShadowCasting(false);
            if (ReplacesPart)
            {
                collidersToHide.ForEach(col => col.enabled = false);
                renderersToHide.ForEach(ren => ren.enabled = false);
                mPartsMesh.mCollider.enabled = false;
                mPartsMesh.mRenderer.enabled = false;
            }
        }
    }

    public void Strip()
    {
        if (attachedToMe)
        {
            // The template goes back to inventory before the object is destroyed 0.1 s later.
            // SetTo(None) clears the reference at once and fires the change event.
            Inventory.STORE(AttachedToMe.PortTemplate);
            Destroy(AttachedToMe.gameObject, 0.1f);
            SetTo(AtTemplate.None);
        }
    }

    /// <summary>
    /// Swaps the mounted attachment for the given template, or removes it when the template is
    /// None. Both table branches animate, skipAnimation or no table swaps instantly, and a second
    /// call is ignored while the shared flag is set.
    /// </summary>
    public void ReplaceAttachment(AtTemplate attachment)
    {
        if (customizationTable != null)
        {
            if (isMoving) { return; }

            // This return comes before the flag is raised, so the flag is not left set.
            if(customizationTable.CurrentlyWorkedOnGun.mRootPart.mStatus == StatusOfPart.OnTable)
            {
                Debug.Log("Add notification?: Pick Up gun to attach attachment");
                return;
            }

            isMoving = true;

            var onTableLocator = default(Vector3);

            if (attachedToMe)
            {
                foreach (var atoct in attachmentsOnCustomizationTable)
                {
                    if (atoct.attachment.PortTemplate == attachedToMe.PortTemplate)
                    {
                        onTableLocator = atoct.attachLocator;
                        break;
                    }
                }
                // Single throws unless exactly one table locator matches the current attachment's
                // template.
                var onTableAttachmentForMe = customizationTable.AttachemntsOnTableLocators.Where(att => att.mTemplate == attachedToMe.PortTemplate).Single().transform;
                // Example: a localPosition of (0,0,0) plus an offset of (0,0.1,0) gives a staging
                // point of (0,0.1,0) in the port's space.
                var arrivalPosition = attachedToMe.transform.localPosition + onTableLocator;
                if (MuzzleAttachment)
                {
                    PlayScrewSound(Controllers.AudioController.workshopSoundsDictionary[WorkshopSounds.screw]);
                }
                else
                {
                    FMODUnity.RuntimeManager.PlayOneShotAttached(Controllers.AudioController.workshopSoundsDictionary[WorkshopSounds.disassemblyPart_Base], "PartSize", 2, attachedToMe.gameObject);
                }
                // After a 0.2 s delay the attachment backs off to the staging point over 0.7 s
                // while unscrewing. It then moves in world space to its table locator over 0.45 s.
                LeanTween.moveLocal(attachedToMe.gameObject, arrivalPosition, transitionTime).setEase(transitionEase).setOnComplete(() =>
                {
                    StopSound(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                    customizationTable.manipulateObj.enabled = false;
                    // Manipulation is locked for attachTime + 0.15 = 0.6 s, which outlasts the
                    // 0.45 s move that follows.
                    LeanTween.delayedCall(attachTime + 0.15f, () => { customizationTable.manipulateObj.enabled = true; });
                    LeanTween.move(attachedToMe.gameObject, onTableAttachmentForMe.position, attachTime).setEase(transitionEase)
                    .setOnComplete(() =>
                    {
                        // The event receives the outgoing instance before it is stripped.
                        ManageEvents.OnAttachmentMounted.Invoke(attachedToMe);
                        if (attachment != AtTemplate.None)
                        {
                            // Strip returns the old item to inventory before Attach takes the new
                            // one out.
                            Strip();
                            Attach(attachment);
                        }
                        else
                        {
                            AttachmentActionComplete(attachment);
                        }
                    })
                    .setOnUpdate((float f) =>
                    {
                        RotateToLocator(attachedToMe.transform.rotation, onTableAttachmentForMe.transform, f);
                    });
                })
                .setOnUpdate((float f) => {
                    // Example: a tween value of 1 becomes 0.5, giving a z rotation of -425 degrees
                    // when removing.
                    ScrewedElements(f / 2, false);
                })
                .setDelay(0.2f);
            }
            else
            {
                // Nothing is mounted, so the new attachment is brought straight in.
                Attach(attachment);
            }
        }

        //For shooting range
        else if (CustomizationTableShootingRange.INSTANCE != null)
        {
            if (isMovingSR) { return; }

            isMovingSR = true;

            // Swaps instantly and clears the flag here, because no tween callback will run to
            // clear it.
            if (CustomizationTableShootingRange.INSTANCE.skipAnimation)
            {
                Strip();
                SetTo(attachment);
                isMovingSR = false;
                return;
            }

            var onTableLocator = default(Vector3);

            if (attachedToMe)
            {
                foreach (var atoct in attachmentsOnCustomizationTable)
                {
                    if (atoct.attachment.PortTemplate == attachedToMe.PortTemplate)
                    {
                        onTableLocator = atoct.attachLocator;
                        break;
                    }
                }
                var onTableAttachmentForMe = CustomizationTableShootingRange.INSTANCE.allAttachments.Where(att => att.mTemplate == attachedToMe.PortTemplate).Single().transform;
                var arrivalPosition = attachedToMe.transform.localPosition + onTableLocator;
                if (MuzzleAttachment)
                {
                    PlayScrewSound(Controllers.AudioController.workshopSoundsDictionary[WorkshopSounds.screw]);
                }
                else
                {
                    FMODUnity.RuntimeManager.PlayOneShotAttached(Controllers.AudioController.workshopSoundsDictionary[WorkshopSounds.disassemblyPart_Base], "PartSize", 2, attachedToMe.gameObject);
                }
                LeanTween.moveLocal(attachedToMe.gameObject, arrivalPosition, transitionTime).setEase(transitionEase).setOnComplete(() =>
                {
                    StopSound(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                    // Same sequence as the table branch, but the shooting range has no
                    // manipulation lock to toggle.
                    LeanTween.move(attachedToMe.gameObject, onTableAttachmentForMe.position, attachTime).setEase(transitionEase)
                    .setOnComplete(() =>
                    {
                        ManageEvents.OnAttachmentMounted.Invoke(attachedToMe);
                        if (attachment != AtTemplate.None)
                        {
                            Strip();
                            Attach(attachment);
                        }
                        else
                        {
                            AttachmentActionComplete(attachment);
                        }
                    })
                    .setOnUpdate((float f) =>
                    {
                        RotateToLocator(attachedToMe.transform.rotation, onTableAttachmentForMe.transform, f);
                    });
                })
                .setOnUpdate((float f) => {
                    ScrewedElements(f / 2, false);
                })
                .setDelay(0.2f);
            }
            else
            {
                Attach(attachment);
            }
        }
        else //Workshop outside
        {
            // With neither table present the swap is instant and no flag is involved.
            Strip();
            SetTo(attachment);
        }
    }

    /// <summary>
    /// Animates a newly spawned attachment from its table locator onto the port. It expects the
    /// branch's moving flag to be set already and clears it on every path.
    /// </summary>
    void Attach(AtTemplate attachment)
    {
        if (customizationTable != null)
        {
            // The locator is resolved before spawning. Single throws if zero or several locators
            // carry this template.
            var onTableLocator = customizationTable.AttachemntsOnTableLocators.Where(att => att.mTemplate == attachment ).Single().transform;
            SetTo(attachment);
            // Inventory lacked the item, so nothing spawned and the flag is released here.
            if (!attachedToMe)
            {
                isMoving = false;
                return;
            }
            // The new instance starts at its table display pose so the tween appears to lift it
            // from the table.
            attachedToMe.transform.rotation = onTableLocator.transform.rotation;
            attachedToMe.transform.position = onTableLocator.transform.position;

            var arrivalPosition = default(Vector3);
            foreach(var atoct in attachmentsOnCustomizationTable)
            {
                if(atoct.attachment.PortTemplate == attachedToMe.PortTemplate)
                {
                    arrivalPosition = atoct.attachLocator;
                    break;
                }
            }

            customizationTable.manipulateObj.enabled = false;
            // Locks manipulation for transitionTime + 0.15 = 0.85 s.
            LeanTween.delayedCall(transitionTime + 0.15f, () => { customizationTable.manipulateObj.enabled = true; });

            // After 0.4 s the attachment moves to the staging offset in local space over 0.7 s
            // while turning toward the port's rotation.
            LeanTween.moveLocal(attachedToMe.gameObject, Vector3.zero + arrivalPosition, transitionTime).setEase(transitionEase).setOnUpdate((float f) =>
            {
                RotateToLocator(attachedToMe.transform.rotation, this.transform, f);
            })
            .setDelay(0.4f)
            .setOnComplete(() =>
            {
                if (MuzzleAttachment)
                {
                    PlayScrewSound(Controllers.AudioController.workshopSoundsDictionary[WorkshopSounds.screw]);
                }
                else
                {
                    FMODUnity.RuntimeManager.PlayOneShotAttached(Controllers.AudioController.workshopSoundsDictionary[WorkshopSounds.disassemblyPart_Base], "PartSize", 2, attachedToMe.gameObject);
                }
                // The final slide goes to the port origin while the twist runs from rotateTo back
                // toward zero.
                LeanTween.moveLocal(attachedToMe.gameObject, Vector3.zero, attachTime).setEase(transitionEase).setOnComplete(() =>
                {
                    // The animated instance is stripped and a fresh one spawned. Inventory nets
                    // out because Strip stores the item before SetTo takes it out, and the event
                    // then receives the new instance.
                    AttachmentActionComplete(attachment);
                    ManageEvents.OnAttachmentMounted.Invoke(attachedToMe);
                    StopSound(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                })
                .setOnUpdate((float f) =>
                {
                    ScrewedElements(f / 2, true);
                });
            });
            return;
        }                 
        //For shooting range
        if(CustomizationTableShootingRange.INSTANCE != null)
        {
            var onTableLocator = CustomizationTableShootingRange.INSTANCE.allAttachments.Where(att => att.mTemplate == attachment).Single().transform;
            SetTo(attachment);
            if (!attachedToMe)
            {
                isMovingSR = false;
                return;
            }
            attachedToMe.transform.rotation = onTableLocator.transform.rotation;
            attachedToMe.transform.position = onTableLocator.transform.position;

            var arrivalPosition = default(Vector3);
            foreach (var atoct in attachmentsOnCustomizationTable)
            {
                if (atoct.attachment.PortTemplate == attachedToMe.PortTemplate)
                {
                    arrivalPosition = atoct.attachLocator;
                    break;
                }
            }
            LeanTween.moveLocal(attachedToMe.gameObject, Vector3.zero + arrivalPosition, transitionTime).setEase(transitionEase).setOnUpdate((float f) =>
            {
                RotateToLocator(attachedToMe.transform.rotation, this.transform, f);
            })
            .setDelay(0.4f)
            .setOnComplete(() =>
            {
                if (MuzzleAttachment)
                {
                    PlayScrewSound(Controllers.AudioController.workshopSoundsDictionary[WorkshopSounds.screw]);
                }
                else
                {
                    FMODUnity.RuntimeManager.PlayOneShotAttached(Controllers.AudioController.workshopSoundsDictionary[WorkshopSounds.disassemblyPart_Base], "PartSize", 2, attachedToMe.gameObject);
                }
                LeanTween.moveLocal(attachedToMe.gameObject, Vector3.zero, attachTime).setEase(transitionEase).setOnComplete(() =>
                {
                    // Here the sound stops before completion, while the table branch stops it
                    // after the event.
                    StopSound(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                    AttachmentActionComplete(attachment);
                    ManageEvents.OnAttachmentMounted.Invoke(attachedToMe);
                })
                .setOnUpdate((float f) =>
                {
                    ScrewedElements(f / 2, true);
                });
            });
        }
    }

    /// <summary>
    /// Settles the swap by re-spawning the template at the port, which also resets any tween
    /// rotation. It then clears whichever moving flag applies. With None it only removes the
    /// attachment.
    /// </summary>
    private void AttachmentActionComplete(AtTemplate attachment)
    {
        if (customizationTable != null)
        {
            Strip();
            SetTo(attachment);
            isMoving = false;
            return;
        }

        //For shooting range
        if (CustomizationTableShootingRange.INSTANCE != null)
        {
            Strip();
            SetTo(attachment);
            isMovingSR = false;
        }
    }

    /// <summary>
    /// Callers pass the current rotation as startRot on every update, so each call closes fraction
    /// f of the remaining angle. At f = 1 the rotation matches the locator.
    /// </summary>
    private void RotateToLocator(Quaternion startRot, Transform locator, float f)
    {
        attachedToMe.transform.rotation = Quaternion.Lerp(startRot, locator.rotation, f);
    }

    /// <summary>
    /// Only muzzle devices twist. Attaching lerps from rotateTo to zero and removing lerps the
    /// reverse. Example: attaching with f = 0.5 gives z = -425 degrees. Vector3.Lerp clamps f to
    /// 0..1.
    /// </summary>
    private void ScrewedElements(float f, bool isAttaching)
    {
        if (!MuzzleAttachment) return;
        attachedToMe.transform.localRotation
            = Quaternion.Euler(Vector3.Lerp(isAttaching ? rotateTo : Vector3.zero, isAttaching ? Vector3.zero : rotateTo, f));
    }

    void OnDrawGizmos()
    {
        // Yellow editor markers: a 1 cm sphere, a 10 cm forward ray lifted 1 cm, and 3 cm right
        // and up rays.
        Gizmos.color = Color.yellow;

        Gizmos.DrawSphere(transform.position, 0.01f);
        Gizmos.DrawRay(transform.position + transform.up * 0.01f, transform.forward * 0.1f);

        Gizmos.DrawRay(transform.position, transform.right * 0.03f);
        Gizmos.DrawRay(transform.position, transform.up * 0.03f);
    }

    #region SOUNDS
    /// <summary>
    /// Does nothing while a screw sound is still playing. Otherwise it releases any old handle and
    /// starts a new one that follows the port, with PartSize 2.
    /// </summary>
    private void PlayScrewSound(string soundPath)
    {
        if (!soundInstance.IsPlaying())
        {
            if (soundInstance.isValid())
            {
                soundInstance.release();
            }
            soundInstance = FMODUnity.RuntimeManager.CreateInstance(soundPath);
            soundInstance.AttachInstanceToGameObject(transform, default);
            soundInstance.setParameterByName("PartSize", 2);
            soundInstance.start();
        }
    }

    /// <summary>
    /// Stops and releases only a playing instance, so an idle handle stays for PlayScrewSound to
    /// release.
    /// </summary>
    private void StopSound(FMOD.Studio.STOP_MODE stopMode)
    {
        if (soundInstance.IsPlaying())
        {
            soundInstance.stop(stopMode);
            soundInstance.release();
        }
    }
    #endregion

}
