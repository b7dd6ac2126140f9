/*
 * Manages the shipping table, where a gun case sits beside boxes of bought parts and attachments.
 * CurrentCase is the shared state: it is set when a case is brought in or when SetGunCase or
 * RestoreGunCase loads one, and cleared by ResetGuncase, OnQuestChanged or after shipping.
 * Presenting the case's gun once its quest is in the Ending phase, or once the gun is sold, enters
 * the table and packs the gun. GetGunFromTable, on leaving, hands the gun to GunManager either to
 * be picked up or as the next workspace. Part lookups also count templates listed in IdenticalTo
 * as matches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Workspaces
{
    public class ShippingTable : Workspace
    {
        public static ShippingTable INSTANCE;
        private float tweenToTableTime = 0.7f;
        public Transform LocatorCase;


        private float moveUpToTable = 0.6f;

        public ItemBoxOfParts boxWithParts;
        public ItemBoxOfAttachments boxWithAttachments;

        public ItemGunCase CurrentCase { get; private set; }
        public List<InfoOnPart> PartsInBox { get { return boxWithParts.PartsInside; } }
        public List<AtTemplate> AttachmentsInBox { get { return boxWithAttachments.AttsInside; } }

        private bool exitWithoutTakingGun = false;

        protected override void Awake()
        {
            base.Awake();
            // The first instance wins. A duplicate logs an error and disables itself, and
            // OnDestroy clears INSTANCE only for its owner.
            if (INSTANCE == null)
            {
                INSTANCE = this;
            }
            else
            {
                Debug.LogError(string.Format("Duplicate: {0}!", this));
                enabled = false;
            }
            PlayerEnteredEvent.AddListener(OnEnterAction);
        }

        #region Workspace
        public override bool InteractiveWithNothing() => false;

        /// <summary>
        /// Never handles an empty-handed interaction; it requests help and reports the interaction
        /// as not handled.
        /// </summary>
        public override bool OnNothingPresented()
        {
            HelpRequest();
            return false;
        }
        #endregion

        void OnDestroy()
        {
            if (INSTANCE == this)
            {
                INSTANCE = null;
            }
        }

        void OnQuestChanged(Quest q)
        {
            Debug.Log(string.Format("ST Quest changed to: {0}.", q));
            CurrentCase = null;
            // Removes itself, so each registration clears the case once.
            ManageEvents.QuestChangedEvent.RemoveListener(OnQuestChanged);
        }

        public void UserBringsCase(ItemGunCase igc)
        {
            // Bringing the same case again does nothing. A different case is rejected with an
            // error while one is already present, so the table holds at most one case.
            if (CurrentCase != igc)
            {
                if (CurrentCase == null)
                {
                    if (igc)
                    {
                        CurrentCase = igc;
                        // Enters only when the player is not already in another workspace.
                        if (Player.CURRENT_WORKSPACE == null)
                        {
                            // User has brought the case in hands so we can enter the landing table immediately.
                            Enter();
                        }
                    }
                    else
                    {
                        Debug.LogError("User brings case with null igc!");
                    }
                }
                else
                {
                    Debug.LogError($"User brings case: {igc} to ST but there's alreay {CurrentCase} there!");
                }
            }
        }

        public void RestoreBoughtItems(System.Collections.Generic.List<Save.SavePart> partsInBox, List<AtTemplate> attachmentsInBox)
        {
            List<InfoOnPart> parts = new List<InfoOnPart>();
            // Rebuilds each saved part into a new InfoOnPart and adds all of them in one AddParts
            // call; attachments are added one at a time.
            for (int i = 0; i < partsInBox.Count; i++)
            {
                InfoOnPart io = new InfoOnPart();
                io.RestoreFromSave(partsInBox[i]);
                parts.Add(io);
            }
            boxWithParts.AddParts(parts);
            for (int i = 0; i < attachmentsInBox.Count; i++)
            {
                boxWithAttachments.AddAttachment(attachmentsInBox[i]);
            }
        }

        public void PartsBought(List<InfoOnPart> parts)
        {
            boxWithParts.AddParts(parts);
        }

        public void AttachmentBought(AtTemplate attachment)
        {
            boxWithAttachments.AddAttachment(attachment);
        }

        public bool IsPartInBox(Part part)
        {

            for (int i = 0; i < boxWithParts.PartsInside.Count; i++)
            {
                // A box part matches when it has the same template, or when its template appears
                // in the asked part's IdenticalTo. Broken parts count here but not in
                // PartInBoxCount.
                if (boxWithParts.PartsInside[i].mTemplate == part.mTemplate || part.mTemplate.IdenticalTo.Contains(boxWithParts.PartsInside[i].mTemplate))
                {
                    return true;
                }
            }
            return false;
        }

        public int PartInBoxCount(Part part)
        {
            int count = 0;
            // For example, a box holding three matching parts, one of them broken, makes
            // IsPartInBox true and this count 2.
            for (int i = 0; i < boxWithParts.PartsInside.Count; i++)
            {
                if (boxWithParts.PartsInside[i].mTemplate == part.mTemplate || part.mTemplate.IdenticalTo.Contains(boxWithParts.PartsInside[i].mTemplate))
                {
                    if (!boxWithParts.PartsInside[i].IsBroken)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        public bool IsAttachmentInBox(AtTemplate attachment)
        {
            for (int i = 0; i < boxWithAttachments.AttsInside.Count; i++)
            {
                // Compares by reference against each stored template.
                if (boxWithAttachments.AttsInside[i] == attachment)
                {
                    return true;
                }
            }
            return false;
        }

        public void SetGunCase(ItemGunCase gunCase)
        {
            // A paused quest's case is hidden and not made current. When the quest's CurrentPhase
            // is 0, the case is shown but the table stays free.
            if (gunCase.mQuest.IsPaused)
            {
                gunCase.gameObject.SetActive(false);
            }
            else
            {
                gunCase.gameObject.SetActive(true);
                if(gunCase.mQuest.CurrentPhase == 0)
                {
                    return;
                }
                CurrentCase = gunCase;
            }
        }
        public void ResetGuncase(Gun gun, bool remove = false)
        {
            // Always hides the case. Removal from CaseShipping happens only when requested, and
            // CurrentCase is cleared only if it is this gun's case.
            gun.mQuest.mCase.gameObject.SetActive(false);
            if (remove)
            {
                CaseShipping.INSTANCE.RemoveCase(gun.mQuest.mCase);
            }
            if (CurrentCase && CurrentCase == gun.mQuest.mCase)
            {
                CurrentCase = null;
            }
        }

        public void RestoreGunCase(Gun gun)
        {
            if (CurrentCase == null)
            {
                // Searches the parent's children, including inactive ones, for the quest's case,
                // then activates it and opens it at LocatorCase. CaseShipping restores the case
                // whether or not the table already had one.
                ItemGunCase[] cases = transform.parent.GetComponentsInChildren<ItemGunCase>(true);
                for (int i = 0; i < cases.Length; i++)
                {
                    if (gun.mQuest.mCase == cases[i])
                    {
                        CurrentCase = cases[i];
                        CurrentCase.gameObject.SetActive(true);
                        StartCoroutine(CurrentCase.SetCaseOpen(LocatorCase, null));
                        break;
                    }
                }
            }
            CaseShipping.INSTANCE.RestoreGunCase(gun.mQuest.mCase);
        }

        public void CaseWasShipped()
        {
            Debug.Log("Case was shipped on ST");
            // CurrentCase stays set until the move finishes; its callback clears it.
            GunManager.INSTANCE.ClearWorkspace();
            CurrentCase.MoveCaseToLocator(() => { CurrentCase = null; });
        }

        protected void OnEnterAction()
        {
            if (CurrentCase)
            {
                CurrentCase.PlayerEnterST();
            }
        }

        public void GetGunFromTable()
        {
            Debug.Log($"User leaving ST, CurrentCase: {CurrentCase}. Taking gun.");
            // Without a case, nothing happens.
            if (CurrentCase)
            {
                // If the case releases the gun, an owned, functional gun is picked up after
                // leaving, and any other gun becomes GunManager's next workspace. Otherwise the
                // case is told the player left without it.
                if (CurrentCase.PlayerLeftSTTryTakeGun())
                {
                    if (CurrentCase.mQuest.IsOwnedGun)
                    {
                        if (CurrentCase.mGun.IsFunctional)
                        {
                            Leave();
                            StartCoroutine(GunManager.INSTANCE.PickGun(CurrentCase.mGun));
                        }
                        else
                        {
                            GunManager.INSTANCE.SetNextWorkspace(CurrentCase.mGun);
                        }
                    }
                    else
                    {
                        GunManager.INSTANCE.SetNextWorkspace(CurrentCase.mGun);
                    }
                    Debug.Log($"User leaving ST, took gun: {CurrentCase.mGun}");
                }
                else
                {
                    CurrentCase.PlayerLeftST();
                    Debug.Log($"User leaving ST, failed to take the gun.");
                }
            }
        }

        public void StoreGun(Quest quest)
        {
            // Shelves the quest in storage, then leaves the table.
            Storage.INSTANCE.Shelve(quest);
            Leave();
        }

        public override bool OnUserCancel()
        {
            return false;
        }

        public override bool OnGunPresented(Gun g)
        {
            if (CurrentCase)
            {
                if (CurrentCase.mGun == g)
                {
                    // A matching gun is accepted in any phase. Only in the Ending phase, or once
                    // sold, does it enter, take the gun from the player and pack the case; if
                    // Enter fails, the gun stays with the player.
                    if (CurrentCase.mQuest.PhaseToDisplay == Phase.Ending || CurrentCase.mQuest.IsGunSold)
                    {
                        if (Enter())
                        {
                            Player.INSTANCE.DropGun();
                            Player.INSTANCE.ClearItem();
                            CurrentCase.Pack();
                        }
                    }
                    return true;
                }
                else
                {
                    Debug.LogWarning("This gun does not belong to this case!");
                    return false;
                }
            }
            else
            {
                // Without a case, the table is entered and the carried item cleared anyway.
                Debug.LogError("Case mismatch, allowing it anyway...");
                Enter();
                Player.INSTANCE.ClearItem();
                return true;
            }
        }

        public override bool CanBeUsed()
        {
            // Usable only when the carried gun belongs to the current case and its quest is in the
            // Ending phase or the gun is sold.
            if (CurrentCase && CurrentCase.mGun == Player.INSTANCE.CarriedGun)
            {
                if (CurrentCase.mQuest.PhaseToDisplay == Phase.Ending || CurrentCase.mQuest.IsGunSold)
                {
                    return true;
                }
            }
            return false;
        }

        protected override UserInterface.NavigationRequest NavigationOnPlayerEntered()
        {
            UserInterface.NavigationRequest request = base.NavigationOnPlayerEntered();
            // Adds the zoom key prompt to the base navigation.
            request.KeyDescriptions.Add(UserInterface.KeyDisplayData.ZOOM);
            return request;
        }

        public override List<UserInterface.KeyDisplayData> CursorPrompt
        {
            get
            {
                List<UserInterface.KeyDisplayData> kds = new List<UserInterface.KeyDisplayData>();
                if (Player.INSTANCE.CarriedGun)
                {
                    // The work-in prompt appears whenever the carried gun matches the case,
                    // without the phase check that CanBeUsed makes. Otherwise a no-gun hint is
                    // shown.
                    if (CurrentCase && CurrentCase.mGun == Player.INSTANCE.CarriedGun)
                    {
                        LocalizeConfig lc = new LocalizeConfig("GAME_UI/L_CURSOR_HINT_BASE_WORK_IN");
                        lc.localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue() { Name = "PLACE", Value = WorkspaceName });
                        kds.Add(new UserInterface.KeyDisplayData(RedefinableID.Use, lc));
                        return kds;
                    }
                }
                kds.Add(new UserInterface.KeyDisplayData(new LocalizeConfig("GAME_UI/L_CURSOR_HINT_NO_GUN"), true, false));
                return kds;
            }
        }
    }
}
