/*
 * Shows an owned attachment in the workspace and lets the player install it on the gun being
 * worked on. Update shows or hides the object and its children depending on whether the template
 * is in inventory storage, and colours its outline. The outline colour comes from the CanBeUsed
 * port lookup and the isHighlighted flag. OnScan sets that flag and cursor hints while the cursor
 * rests on the object, and Update clears it again after one frame. OnPress installs the attachment
 * into the found port once the press helper reports a full hold.
 */
using EPOOutline;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UserInterface;
using Controllers;
using static Attachment;
using I2.Loc;
using static PersistingSceneSwitcher;

namespace Workspaces
{
    [RequireComponent(typeof(Renderer))]
    [RequireComponent(typeof(Collider))]
    [RequireComponent(typeof(Outlinable))]
    public class PresentOwnedAttachment : MonoBehaviour, IClickable
    {
        /// <summary>
        /// Attachment template this object stands for; used for the storage check, the port lookup
        /// and the installation.
        /// </summary>
        public AtTemplate mTemplate;
        public bool DEBUG;

        private Renderer mRender;
        private Collider mCollider;
        /// <summary>
        /// Set by OnScan and cleared by Update after it applies an active or blocked outline. The
        /// highlight therefore lasts only while scanning keeps setting it every frame.
        /// </summary>
        public bool isHighlighted;
        private Outlinable mOutline;
        /// <summary>
        /// Mirrors the flag passed by the gun manager initialized event; while true the outline
        /// stays neutral and hidden.
        /// </summary>
        private bool isManagerVisible;

        /// <summary>
        /// Press helper built with 0.33; OnPress acts only when BeingPressed returns exactly 1.
        /// </summary>
        Press mOnBeingPressed = new Press(0.33f);

        private void Awake()
        {
            mRender = GetComponent<Renderer>();
            mCollider = GetComponent<Collider>();
            mOutline = GetComponent<Outlinable>();

            // Subscribed in Awake and removed in OnDestroy, so a destroyed object receives no
            // further events.
            ManageEvents.GunManagerInitializedEvent.AddListener(OnGunManagerInit);
            mOutline.SetOutlineType(Outlinable.OutlineType.outlineNeutral);
        }

        private void OnDestroy()
        {
            ManageEvents.GunManagerInitializedEvent.RemoveListener(OnGunManagerInit);
        }

        private void OnGunManagerInit(bool b) => isManagerVisible = b;

        void Update()
        {
            // Runs every frame, so taking the template out of storage hides the object and its
            // children on the next frame.
            if (Inventory.IS_ATTACHMENT_IN_STORAGE(mTemplate))
            {
                mCollider.enabled = true;
                mRender.enabled = true;

                //Colorizing
                if (isHighlighted && !isManagerVisible && CanBeUsed)
                {
                    // Reached only when highlighted, the manager is hidden and a compatible port
                    // exists. Highlighted with no port shows the blocked outline instead.
                    mOutline.SetOutlineType(Outlinable.OutlineType.outlinePartActive);
                    isHighlighted = false;
                    mOutline.enabled = true;
                }
                else if (isHighlighted && !CanBeUsed)
                {
                    mOutline.SetOutlineType(Outlinable.OutlineType.outlinePartBlocked);
                    isHighlighted = false;
                    mOutline.enabled = true;
                }
                else
                {
                    mOutline.SetOutlineType(Outlinable.OutlineType.outlineNeutral);
                    // With no highlight, the neutral outline shows only when some port accepts
                    // this attachment and the manager is hidden.
                    mOutline.enabled = (bool)CanBeUsed && !isManagerVisible;
                }

                // Child transforms follow the same visibility as the renderer and collider.
                foreach (Transform att in transform)
                    att.gameObject.SetActive(true);
            }
            else
            {
                mCollider.enabled = false;
                mRender.enabled = false;

                foreach (Transform att in transform)
                    att.gameObject.SetActive(false);
            }
        }

        public bool OnClick() => false;

        //Does currently worked on gun has port for such type of attachment?
        Port CanBeUsed
        {
            get
            {
                // The gun comes from the customization table when the player works there, or else
                // from the combat player while attached to the shooting range table. In any other
                // case no port is found.
                Gun g = null;
                if (Player.INSTANCE.CurrentWorkspace != null && Player.INSTANCE.CurrentWorkspace == CustomizationTable.INSTANCE)
                    g = CustomizationTable.INSTANCE.CurrentlyWorkedOnGun;
                else if (CustomizationTableShootingRange.INSTANCE != null && CustomizationTableShootingRange.INSTANCE.isPlayerAttachedToTable)
                    g = CombatPlayer.INSTANCE.CurrentGun;
                // Returns the first port whose compatible list contains the template, or null when
                // there is no gun or no match.
                if (g != null)
                    foreach (var p in g.Ports)
                        if (p.CompatibleAttachments.Contains(mTemplate))
                            return p;
                return null;
            }
        }

        public bool OnGrab() => false;

        public bool OnPress(int id)
        {
            if (DEBUG) Debug.Log($"Click to {name}, player works in CT: {Player.INSTANCE.CurrentWorkspace == CustomizationTable.INSTANCE}");
            if (Player.INSTANCE.CurrentWorkspace != null && Player.INSTANCE.CurrentWorkspace == CustomizationTable.INSTANCE)
            {
                // At the customization table, a press does nothing until a gun exists and its root
                // part is no longer lying on the table.
                if (CustomizationTable.INSTANCE.CurrentlyWorkedOnGun == null || CustomizationTable.INSTANCE.CurrentlyWorkedOnGun.mRootPart.mStatus == StatusOfPart.OnTable)
                    return false;
            }
            else
            {
                // Outside the customization table, presses are refused without a current combat
                // gun or while the workshop is loaded.
                if (CombatPlayer.INSTANCE.CurrentGun == null || IS_WORKSHOP_LOADED)
                    return false;
            }
            Port presentWhere = CanBeUsed;
            // Both conditions must hold: a port must be found, and the press helper must report a
            // completed hold for this id. Only then is the attachment replaced.
            if (presentWhere && mOnBeingPressed.BeingPressed(id) == 1f)
            {
                presentWhere.ReplaceAttachment(mTemplate);
                return true;
            }
            return false;
        }

        public bool OnScan(bool cursorPointing = true)
        {
            Gun g = null;
            if (Player.INSTANCE.CurrentWorkspace != null && Player.INSTANCE.CurrentWorkspace == CustomizationTable.INSTANCE)
            {
                if (CustomizationTable.INSTANCE.CurrentlyWorkedOnGun != null && CustomizationTable.INSTANCE.CurrentlyWorkedOnGun.mRootPart.mStatus == StatusOfPart.OnTable)
                {
                    // A gun still lying on the table gets a pick-up hint instead of attach hints,
                    // and the scan reports false.
                    ManageEvents.ShowCursorHints.Invoke(new List<KeyDisplayData>() { new KeyDisplayData(RedefinableID.Use, new LocalizeConfig("GAME_UI/L_NOTIFICATION_FIRST_PICK_UP_GUN")) });
                    return false;
                }
                else
                    g = CustomizationTable.INSTANCE.CurrentlyWorkedOnGun;
            }
            else
            {
                // Outside the customization table, the scan needs the workshop unloaded, a combat
                // gun and the player attached to the shooting range table.
                if (!IS_WORKSHOP_LOADED && CombatPlayer.INSTANCE.CurrentGun && CustomizationTableShootingRange.IS_PLAYER_ATTACHED)
                    g = CombatPlayer.INSTANCE.CurrentGun;
                else
                    return false;
            }
            if (g != null)
            {
                var naming = DeliveryService.GET_ATTACHMENT_PREFAB(mTemplate).attachmentName;
                LocalizeConfig text = null;
                // An incompatible attachment still counts as scanned. It shows a hint without a
                // Use key, and the highlight then turns the outline blocked in Update.
                if (!g.AttachmentCanBeInstalled(mTemplate))
                {
                    text = new LocalizeConfig("GAME_UI/L_CURSOR_HINT_CANT_ATTACH");
                    text.localizationParams.Add(new LocalizationParamsManager.ParamValue() { Name = "ITEM", Value = naming });
                    ManageEvents.ShowCursorHints.Invoke(new List<KeyDisplayData>() { new KeyDisplayData(text) });
                    isHighlighted = true;
                    return true;
                }

                text = new LocalizeConfig("GAME_UI/L_CURSOR_HINT_HOLD_TO_ATTACH");
                text.localizationParams.Add(new LocalizationParamsManager.ParamValue() { Name = "ITEM", Value = naming });
                ManageEvents.ShowCursorHints.Invoke(new List<KeyDisplayData>() { new KeyDisplayData(RedefinableID.Use, text) });
                isHighlighted = true;

                // Only an installable attachment activates the cursor and opens the attachment
                // window with its prefab.
                ManageEvents.SetCursorActive.Invoke();
                ManageEvents.ShowAttachmentWindow.Invoke(Attachment.GET_PREFAB(mTemplate), false);
                return true;
            }
            return false;
        }
    }
}
