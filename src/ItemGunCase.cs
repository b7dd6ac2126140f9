/*
 * Runs a gun case that holds one quest gun. Scanning highlights it and shows hints, and clicking
 * confirms the quest; Unpack then tweens the case onto the shipping table locator, and
 * UnpackOnTable opens it either through animator clips with clone meshes or directly. The
 * animation events OnAnimCaseOpen and OnAnimCaseClose finish opening and closing: the first
 * records the gun's pose, which Pack later reapplies. The open, CanTakeGun and highlighted flags
 * are shared between input handlers, tween callbacks and coroutines. Save restore and external
 * placement reuse the SetCaseOpen coroutines to jump straight to the open state.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using EPOOutline;
using System.Collections.Generic;
using FMODUnity;
using UserInterface;

public class ItemGunCase : MonoBehaviour, IClickable, IGoalSprite {
    public Gun mGun;
    /// <summary>
    /// The gun's local pose is captured in Awake, before any tween moves it; the packing path
    /// without clips tweens the gun back to these values.
    /// </summary>
    public Vector3 gunLocalPos { get; set; }
    public Quaternion gunLocalRot { get; set; }

    public Quest mQuest;
    /// <summary>
    /// Set true when the case is open on the table or the player re-enters it, and false while
    /// packing; PlayerLeftSTTryTakeGun checks it before the gun can leave.
    /// </summary>
    public bool CanTakeGun {get; set;}
    public Animator CaseAnimator;
    /// <summary>
    /// When true, opening and packing go through the animator and AnimatedClones; when false, the
    /// gun is placed and packed with tweens only.
    /// </summary>
    public bool IsAnimationForOpenSet = false;
    public bool IsAnimationForCombatSet = false;
    [SerializeField] private float tweenToTableTime = 0.7f;
    /// <summary>
    /// A distance in world units, along Vector3.left in Unpack and Vector3.up in MoveCaseToLocator,
    /// used to approach a locator before the final leg; tweenToTableTime is the duration of each
    /// leg.
    /// </summary>
    [SerializeField] private float moveUpToTable = 0.6f;

    public bool CaseOpen
    {
        get
        {
            return open;
        }
    }
    private bool open;

    public Renderer mRenderer;
    public Sprite caseIcon;
    public Outlinable mOutline;
    Collider mCollider;

    [SerializeField] bool highlighted; // flag showing that gun case highlight in quest is on

    private bool waitForSkipAnim;

    public bool IsWaitingForSkipAnim
    {
        get { return waitForSkipAnim; }
        set 
        {
            waitForSkipAnim = value;
            // Setting true requests a skip-key hint whose condition holds only while waiting and
            // while the player is at the shipping table; setting false only clears the flag, which
            // makes that condition fail.
            if (value) ManageEvents.RequestNavigation.Invoke(new NavigationRequest(()=>waitForSkipAnim && Player.CURRENT_WORKSPACE == Workspaces.ShippingTable.INSTANCE, new List<KeyDisplayData>(){KeyDisplayData.SKIP_PRESENTATION}, 100 * 21));
        }
    }

    /// <summary>
    /// Pairs of real part meshes and animation-only clones; ToggleAnimClones always shows one side
    /// and hides the other.
    /// </summary>
    public List<MeshOfPartToGO> AnimatedClones = new List<MeshOfPartToGO>();

    /// <summary>
    /// Animator parameter hashes are computed once per instance, so Update and the animation steps
    /// avoid string lookups.
    /// </summary>
    private int animBoolOpen = Animator.StringToHash("Open");
    private int animTrSkip = Animator.StringToHash("Skip");
    private int animBoolPlayerLeft = Animator.StringToHash("PlayerLeft");

    // remember transform after packing
    [SerializeField] public Quaternion PackGunLocalRot;
    /// <summary>
    /// Filled in OnAnimCaseOpen from the gun's pose after the open animation, reapplied by Pack so
    /// the gun goes back in the same pose, and also restored from saves.
    /// </summary>
    [SerializeField] public Quaternion PackRootLocalRot;
    [SerializeField] public Vector3 PackGunLocalPos;
    [SerializeField] public Vector3 PackRootLocalPos;

    void Awake () {
        // Read before Start can freeze the gun and before anything tweens it.
        gunLocalPos = mGun.transform.localPosition;
        gunLocalRot = mGun.transform.localRotation;

        if(mRenderer == null) mRenderer = GetComponent<Renderer>();
        mCollider = GetComponent<Collider>();
    }

    void Start () {
        UpdateAnimatedClonesMaterial();
        
        // The clones start visible, so a closed case shows the animation meshes rather than the
        // real part meshes.
        ToggleAnimClones(true);
        if(PersistingSceneSwitcher.IS_WORKSHOP_LOADED) mGun.Freeze();
    }
       

    private void UpdateAnimatedClonesMaterial () {
        foreach(var mateAnim in AnimatedClones) {
            // Each real renderer's material is copied onto its clone by index. A count mismatch
            // logs an error and stops the whole loop, which leaves later entries unchanged.
            if(mateAnim.meshRenderers.Count != mateAnim.cloneRenderers.Count) {
                Debug.LogError("missing renderer, need to check");
                return;
            }
            for(int i = 0; i < mateAnim.meshRenderers.Count; i++) {
                var rendererClone = mateAnim.cloneRenderers[i].GetComponent<Renderer>();
                // A clone without its own Renderer gets the material on every renderer beneath it.
                if(rendererClone!= null) rendererClone.material = mateAnim.meshRenderers[i].material;
                else foreach(var r in mateAnim.cloneRenderers[i].GetComponentsInChildren<Renderer>()) {
                        r.material = mateAnim.meshRenderers[i].material;
                }
            }
        }
    }

    void Update () {
        if (waitForSkipAnim) {
            if(InputAxis.GET(RedefinableID.Jump).Down || InputAxis.GET(RedefinableID.Cancel).Down){
                Debug.Log("Case animator: skip");
                CaseAnimator.SetTrigger(animTrSkip);
            }
        }

        // The outline is on only in a frame after something set highlighted, and the flag is
        // consumed here, so OnScan or FlashingAction must set it every frame to keep the case lit.
        if (mOutline) {
            if (highlighted) {
                highlighted = false;
                mOutline.enabled = true;
            } else {
                mOutline.enabled = false;
            }
        }
    }

    ///////// CLICKABLE INTERFACE:

    public bool OnScan(bool cursorPointing = true){
        highlighted = true;
        // With cursorPointing false, the case is only highlighted: no quest window, no hints, and
        // the method returns false.
        if (cursorPointing) {
            ManageEvents.RequestQuestInfoWindow.Invoke(mQuest);
            if (Player.INSTANCE.CarriedItem == null) {
                ManageEvents.SetCursorActive.Invoke();

                // While any quest is active, only the can't-open hint is shown, and the method
                // returns true.
                if (Quest.CURRENT_QUEST != null) {
                    ManageEvents.ShowCursorHints.Invoke(new List<KeyDisplayData>(){
                        new KeyDisplayData("GAME_UI/L_CURSOR_HINT_CANT_OPEN_SECOND_CASE", true, false)}
                    );
                    return true;
                }
                // An open case gets no hint but still returns true.
                if(!open) ManageEvents.ShowCursorHints.Invoke(new List<KeyDisplayData>(){
                    new KeyDisplayData(RedefinableID.Use, new LocalizeConfig("GAME_UI/L_CURSOR_HINT_OPEN_CASE"){localizationParams = {
                        new I2.Loc.LocalizationParamsManager.ParamValue(){
                            Name = "GUN_NAME",
                            Value = mGun.GunName
                        }
                    }})
                });
                return true;
            }
        }
        // This is also reached when the player carries an item; the highlight and the quest window
        // have already been triggered.
        return false;
    }
    public bool OnGrab(){ return false; }
    public bool OnClick() {
        // The click is ignored when the case is open, when the player carries anything, or while a
        // quest is running.
        if (open || Player.INSTANCE.CarriedItem != null || Player.INSTANCE.CarriedGun != null) return false;

        if (Quest.CURRENT_QUEST != null) return false;
        if (!open) {

            // In the NONE phase a click offers to start the job; in any other phase the player is
            // told to send the gun to the client.
            if (mQuest.CurrentPhase == Phase.NONE) UserTryUnpack();
            else SendToClientInfo();
            return true;
        } 
        return false;
    }
    bool TryClose() {
        // Packing this way needs a carried container holding the current quest's gun; the
        // container is consumed after Pack has started its tweens.
        if (Player.INSTANCE.CarriedItem is Container && ((Container) Player.INSTANCE.CarriedItem).GetMyGun == Quest.CURRENT_GUN) {
            Pack();
            Player.INSTANCE.ConsumeItem();
            return true;
        }
        return false;
    }
    public bool OnPress(int id){ return false; }

    public void UserTryUnpack() {
        Debug.Log($"{this} unpack.");

        // Confirming runs Unpack; cancelling pins this case through AddPin.
        ManageEvents.ShowConfirmWindowEvent.Invoke(new LocalizeConfig("GAME_UI/L_WORK_ON_QUEST") { 
            localizationParams = {
                new I2.Loc.LocalizationParamsManager.ParamValue {
                    Name = "QUEST_NAME",
                    Value = mQuest.Title,
                },
            },
        }, Unpack, () => {
            ManageEvents.AddPin.Invoke(this);
        });
        ManageEvents.InteractionUnlockEvent.Invoke(this);
    }

    void SendToClientInfo() {
        ManageEvents.ShowInformationWindowEvent.Invoke(new LocalizeConfig("GAME_UI/L_SEND_GUN_TO_CLIENT"), null);
    }

    void Unpack() {
        if(mQuest != null) {
            // If activation fails, the camera focuses on the current quest's case and flashes it
            // for one second instead.
            if (Quest.ACTIVATE_QUEST(mQuest)) {
                ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("GAME_UI/L_QUEST_TASK_UNPACK_CASE"), null));

                Debug.Log("Activated quest for: " + mQuest.name);
                // Transitions and first-person view stay blocked until UnpackOnTable releases
                // them.
                Player.BLOCK_TRANSITIONS(this);
                Player.BLOCK_FPP(this);
                open = true;
                // The collider is turned off so the moving case can't be scanned or clicked; only
                // the unsold branch of MoveCaseToLocator turns it back on.
                mCollider.enabled = false;

                // The move has three legs: left by moveUpToTable, then beside the locator while
                // rotating, then onto it. With the defaults 0.6 and 0.7, a case above the locator
                // stops 0.2 left of it and its last leg takes about 0.233 s; otherwise it stops
                // 0.6 left and the last leg takes 0.7 s.
                transform.LeanMove(transform.position + Vector3.left * moveUpToTable, tweenToTableTime).setOnComplete(() => {
                    float finaltime;
                    Vector3 finalPosition;
                    if(transform.position.y > Workspaces.ShippingTable.INSTANCE.LocatorCase.position.y) {
                        finalPosition = Workspaces.ShippingTable.INSTANCE.LocatorCase.position + Vector3.left * moveUpToTable/3F;
                        finaltime = tweenToTableTime/3F;
                    }
                    else {
                        finalPosition = Workspaces.ShippingTable.INSTANCE.LocatorCase.position + Vector3.left * moveUpToTable;
                        finaltime = tweenToTableTime;
                    }
                    transform.LeanRotate(Workspaces.ShippingTable.INSTANCE.LocatorCase.eulerAngles, tweenToTableTime);
                    transform.LeanMove(finalPosition, tweenToTableTime).setOnComplete(()=> {
                        transform.LeanMove(Workspaces.ShippingTable.INSTANCE.LocatorCase.position, finaltime).setOnComplete(()=> UnpackOnTable());
                    }
                    );
                });
                ManageEvents.CameraFocusEvent.Invoke(transform, -1, tweenToTableTime);
            } else {
                ManageEvents.CameraFocusEvent.Invoke(Quest.CURRENT_QUEST.mCase.transform, -1, -1);
                Quest.CURRENT_QUEST.mCase.Flash(1f);
            }
        }
    }

    /// <summary>
    /// This runs when the last tween leg lands.
    /// </summary>
    void UnpackOnTable () {
        CaseAnimator.SetBool(animBoolOpen, true);

        Player.UNBLOCK_TRANSITIONS(this);
        Player.UNBLOCK_FPP(this);
        CanTakeGun = true;

        mGun.UnFreeze();

        // The animated path blocks transitions again after entering the table, and OnAnimCaseOpen
        // unblocks them when the clip fires its event. The direct path places the case on the
        // table and activates the attachments at once.
        if(IsAnimationForOpenSet) { // play animation if has
            ToggleAnimClones(true);
            Workspaces.ShippingTable.INSTANCE.Enter();
            Player.BLOCK_TRANSITIONS(this);
        } else {
            GunManager.INSTANCE.PutGunCaseOnShippingTable(this);
            mGun.ActivateAttachments(true);
        }
    }

    /// <summary>
    /// Marks the case open and runs the instant open coroutine, with no tweens and no quest
    /// activation.
    /// </summary>
    public void ForceCaseToOpen() {
        open = true;
        StartCoroutine(SetCaseOpen());
    }

    /// <summary>
    /// Places the case at casePlace and opens it instantly. When a slot is given, it moves the gun
    /// into the slot, zeroes the root mesh's local pose and parks the case far away at (1000,
    /// -1000, 1000).
    /// </summary>
    public IEnumerator SetCaseOpen(Transform casePlace, Transform slot) {
        Debug.Log("set case open");
        transform.position = casePlace.position;
        transform.rotation = casePlace.rotation;

        yield return StartCoroutine(SetCaseOpen());

        if(slot != null) { 
            Debug.Log("set gun position");
            mGun.transform.SetParent(slot);
            mGun.transform.position = slot.position;
            mGun.transform.rotation = slot.rotation;

            mGun.mRootPart.mMesh.transform.localPosition = Vector3.zero;
            mGun.mRootPart.mMesh.transform.localRotation = Quaternion.Euler(0,0,0);

            transform.position = new Vector3(1000, -1000, 1000);
        }
    }

    IEnumerator SetCaseOpen() {
        mCollider.enabled = false;
        CaseAnimator.enabled = true;
        // Skip is fired while the animator is enabled, and one frame passes so it takes effect.
        // Then Open is set, the real meshes are shown and the animator is disabled, so no further
        // animation moves the case.
        CaseAnimator.SetTrigger(animTrSkip);

        yield return null;
        CaseAnimator.SetBool(animBoolOpen, true);
        ToggleAnimClones(false);
        CaseAnimator.enabled = false;
    }


    public void Pack() {
        // Clones take the current materials before they become visible again during packing.
        UpdateAnimatedClonesMaterial();
        Debug.Log("Packing gun to: " + name);

        // The animator is turned off so it can't overwrite the transforms set below.
        CaseAnimator.enabled = false;
        
        CanTakeGun = false;
        mGun.ActivateAttachments(false);
        mGun.transform.SetParent(transform);
        mGun.transform.localRotation = PackGunLocalRot;

        var meshToPack = mGun.mRootPart.mMesh.transform;
        meshToPack.localPosition = PackRootLocalPos;
        meshToPack.localRotation = PackRootLocalRot;


        // The gun reaches PackGunLocalPos after 1 s, and only then does the packing routine start.
        LeanTween.moveLocal(mGun.transform.gameObject, PackGunLocalPos, 1f).setOnComplete(()=>{
                StartCoroutine(PackingAnimRoutine());
        });
    }
    IEnumerator PackingAnimRoutine () {
        // The animator is rebound after being disabled, and Open is set false both before and one
        // frame after enabling it, then Skip is cleared. OnAnimCaseClose finishes the shipment.
        if(IsAnimationForOpenSet) {
            ToggleAnimClones(true);
            yield return null;
            CaseAnimator.Rebind();
            CaseAnimator.SetTrigger(animTrSkip);
            CaseAnimator.SetBool(animBoolOpen, false);
            CaseAnimator.enabled = true;
            yield return null;
            CaseAnimator.SetBool(animBoolOpen, false);
            CaseAnimator.ResetTrigger(animTrSkip);
        } else {
            Debug.LogWarning($"{this} doesn't have case animations!");
            CaseAnimator.enabled = true;
            CaseAnimator.SetBool(animBoolOpen, false);
            // Without clips, the gun tweens back to its Awake pose. One second after it arrives,
            // the quest is told the gun is in the case and the table ships it.
            LeanTween.moveLocal(mGun.gameObject, gunLocalPos, 1f).setEase(LeanTweenType.easeInOutSine)
                .setOnComplete(()=>{
                    mGun.mRootPart.mStatus = StatusOfPart.Assembled;
                    Debug.Log("Gun Put Into Case");
                    LeanTween.delayedCall(1.0f, () => {
                        Quest.CURRENT_QUEST.GunPutIntoCase();
                        mGun.Freeze();
                        Workspaces.ShippingTable.INSTANCE.CaseWasShipped();
                    });
                });
            LeanTween.rotateLocal(mGun.gameObject, gunLocalRot.eulerAngles, 0.4f);
        }
        // Cleared immediately, before any tween or animation has finished.
        open = false;
    }

    //called from animation
    public void OnAnimCaseOpen() {
        // The real meshes are shown at once. After 0.1 s the gun's current pose is stored as the
        // pack pose that Pack reuses, the skip wait ends, and the gun may be taken.
        Debug.Log("Gun Case animation: OnOpen");
        ToggleAnimClones(false);
        mGun.ActivateAttachments(true);

        LeanTween.delayedCall(0.1f, () => {
            Player.UNBLOCK_TRANSITIONS(this);
            GunManager.INSTANCE.PutGunCaseOnShippingTable(this);

            var meshToPack = mGun.mRootPart.mMesh.transform;
            PackGunLocalPos = mGun.transform.localPosition;
            PackGunLocalRot = mGun.transform.localRotation;
            PackRootLocalPos = meshToPack.localPosition;
            PackRootLocalRot = meshToPack.localRotation;

            IsWaitingForSkipAnim = false;
            CanTakeGun = true;
        });
    }
    //called from animation
    public void OnAnimCaseClose() {
        // The gun is frozen and the animator disabled now; quest notification and shipping follow
        // 1 s later, as on the packing path without clips.
        Debug.Log("Gun Case animation: OnClose");
        mGun.Freeze();
        LeanTween.delayedCall(1.0f, () => {
            Quest.CURRENT_QUEST.GunPutIntoCase();
            Workspaces.ShippingTable.INSTANCE.CaseWasShipped();
        });
        CaseAnimator.enabled = false;
    }

    void ToggleAnimClones(bool visible) {
        Debug.Log($"Toggle anim clones: {visible}");
        foreach(var item in AnimatedClones) {
            Debug.Log($"{item.mMesh.gameObject}={!visible}, {item.mCloneForAnimation}={visible}");
            // The real mesh and its clone are always in opposite states.
            item.mMesh.gameObject.SetActive(!visible);
            item.mCloneForAnimation.SetActive(visible);
        }
    }

    /// <summary>
    /// Moves above the CaseShipping locator, then rotates and lowers onto it. onComplete runs when
    /// the first leg ends, not after landing, and nothing happens if no locator is returned.
    /// </summary>
    public void MoveCaseToLocator(System.Action onComplete) {
        Transform locator = Workspaces.CaseShipping.INSTANCE.GunCaseLocator(this);
        if (locator != null) {
            transform.LeanMove(locator.position + (Vector3.up * moveUpToTable), tweenToTableTime).setOnComplete(() => {
                transform.LeanRotate(locator.eulerAngles, tweenToTableTime);
                transform.LeanMove(locator.position, tweenToTableTime).setOnComplete(() => {
                    // A sold gun shows the buyer and the price and calls GUN_SOLD; otherwise the
                    // quest end window opens and the collider is re-enabled. Closing either window
                    // leaves the shipping table.
                    if (mQuest.IsGunSold) {
                        ManageEvents.ShowInformationWindowEvent.Invoke(new LocalizeConfig("GAME_UI/L_GUN_SENT_TO_WINNER") {
                            localizationParams = {
                                new I2.Loc.LocalizationParamsManager.ParamValue() {
                                    Name = "BUYER", Value = mQuest.GunBuyer
                                },
                                new I2.Loc.LocalizationParamsManager.ParamValue() {
                                    Name = "PRICE", Value = mQuest.Reward.ToString()
                                },
                            }
                        }, () => {
                            Workspaces.ShippingTable.INSTANCE.Leave();
                        });
                        Quest.GUN_SOLD(mQuest);
                    } else {
                        ManageEvents.ShowQuestEndWindow.Invoke(mQuest, () => {
                            Workspaces.ShippingTable.INSTANCE.Leave();
                        });
                        mCollider.enabled = true;
                    }
                });
                if (onComplete != null) onComplete();
            });
        }
    }

    public bool PlayerLeftSTTryTakeGun() {
        Debug.Log($"Player left ST tries to take gun, with effect: {CanTakeGun}");
        // When the gun can't leave yet, PlayerLeft is set, the attachments are deactivated and
        // false is returned.
        if (!CanTakeGun) {
            Debug.Log("Can't take " + mGun.GunName + " out now!");
            PlayerLeftST();
            mGun.ActivateAttachments(false);
            return false;
        }
        CaseAnimator.SetBool(animBoolPlayerLeft, false);
        CaseAnimator.enabled = false;

        // The root mesh's world pose is copied onto the gun and the mesh's local pose is zeroed,
        // so the gun object carries the animated pose before it is taken.
        Transform meshT = mGun.mRootPart.mMesh.transform;
        mGun.transform.position = meshT.position;
        mGun.transform.rotation = meshT.rotation;
        meshT.localPosition = Vector3.zero;
        meshT.localRotation = Quaternion.Euler(0,0,0);


        return true;
    }
    public void PlayerEnterST() {
        // Undoes PlayerLeftST and allows taking the gun again.
        CaseAnimator.SetBool(animBoolPlayerLeft, false);
        mGun.ActivateAttachments(true);
        CanTakeGun = true;
    }
    public void PlayerLeftST() {
        CaseAnimator.SetBool(animBoolPlayerLeft, true);
    }

    void UserTryShelve() {
        Debug.Log($"{this} shelve.");
        ManageEvents.ShowConfirmWindowEvent.Invoke(new LocalizeConfig("GAME_UI/L_STOP_WORK_ON_QUEST") { 
            localizationParams = {
                new I2.Loc.LocalizationParamsManager.ParamValue {
                    Name = "QUEST_NAME",
                    Value = mQuest.Title,
                },
            },
        }, Shelve, null);
    }

    public void Flash(float time) {
        StartCoroutine(FlashingAction(time));
    }
    /// <summary>
    /// Sets highlighted every frame until the time runs out, since Update clears it each frame; a
    /// time of zero or less never highlights.
    /// </summary>
    IEnumerator FlashingAction(float time) {
        while (time > 0) {
            time -= Time.deltaTime;
            highlighted = true;
            yield return null;
        }
    }

    /// <summary>
    /// Closes the case flag and animator bool without packing the gun, and shelves the quest.
    /// </summary>
    void Shelve() {
        open = false;
        Quest.SHELVE_QUEST(mQuest);
        CaseAnimator.SetBool(animBoolOpen, false);
    }

    public void DestroyGun() {
        Debug.Log("Destroying Gun: "+mGun.gameObject.name);
        // Destroy takes effect at the end of the frame, so mGun and its configuration can still be
        // read in the loop below.
        Destroy(this.gameObject);
        foreach(Part item in mGun.Configuration) {
            // Each part is removed from its paint, if any, before its mesh is destroyed.
            if(item.mInfo.Paint!=null) item.mInfo.Paint.RemovePart(item);
            Destroy(item.mMesh.gameObject);
        }
        Destroy(mGun.gameObject);
    }

    public string OnInspectMessage {
        get { return "Case with: " + mGun.ToString(); }
    }

    /// <summary>
    /// Places the case and shows the clones; an open case then opens instantly with PlayerLeft set.
    /// </summary>
    void Restore(Vector3 position, Quaternion rotation, bool isOpen) {
        transform.position = position;
        transform.rotation = rotation;
        ToggleAnimClones(true);
        if(isOpen) {
            StartCoroutine(OpenAfterLoadSave());
        } 
    }
    public void Restore(Transform locator, bool isOpen) {
        Restore(locator.position, locator.rotation, isOpen);
    }

    public IEnumerator RestoreFromSave(Save.SaveGunContainer save) {
        // A null save only shows the real meshes. Pack poses are restored before opening, so a
        // later Pack uses them.
        ToggleAnimClones(false);
        if (save != null) {
            transform.position = save.casePosition;
            transform.rotation = save.caseRotation;
            PackGunLocalRot = save.packGunLocalRot;
            PackRootLocalRot = save.packRootLocalRot;
            PackGunLocalPos = save.packGunLocalPos;
            PackRootLocalPos = save.packRootLocalPos;
            open = save.caseIsOpen;
            if (open) {
                yield return StartCoroutine(OpenAfterLoadSave(save));
            } else { // case is closed
                // A closed case only applies the saved pause state to the gun.
                OnQuestPause(save.isPaused);
            }
        }
    }
    IEnumerator OpenAfterLoadSave() // for locators placed after saveload
    {
        yield return StartCoroutine(SetCaseOpen());
        CaseAnimator.enabled = true;
        CaseAnimator.SetBool(animBoolPlayerLeft, true); // open case with gun inside
    }
    IEnumerator OpenAfterLoadSave(Save.SaveGunContainer save) {
        yield return StartCoroutine(SetCaseOpen());
        // In the NONE phase the animator is left enabled with PlayerLeft set, as for the
        // parameterless overload.
        if (save.phase == Phase.NONE) {
            CaseAnimator.enabled = true;
            CaseAnimator.SetBool(animBoolPlayerLeft, true); // open case with gun inside
        }
        if(save.phase == Phase.CarryField || save.phase == Phase.FieldTestCompleted) {
            // In these phases the case is parked at the same far position that SetCaseOpen uses.
            transform.position = new Vector3(1000, -1000, 1000);
        }
        OnQuestPause(save.isPaused);
    }

    private FMOD.Studio.EventInstance caseSoundEvent;

    public void PlayCaseSound (string soundPath) {
        // Each call creates a new instance attached to the gun and releases it right away; FMOD
        // frees a released instance once it stops. StopCaseSound reaches only the latest instance.
        caseSoundEvent = RuntimeManager.CreateInstance(soundPath);
        caseSoundEvent.AttachInstanceToGameObject(mGun.transform);
        caseSoundEvent.start();
        caseSoundEvent.release();
    }

    public void StopCaseSound () {
        caseSoundEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    public void OnQuestPause(bool pause) {
        // Pausing freezes the gun; unpausing unfreezes it.
        if(pause) mGun.Freeze();
        else mGun.UnFreeze();
    }
    /// <summary>
    /// meshRenderers and cloneRenderers are matched by index and must have equal counts.
    /// </summary>
    [System.Serializable]
    public class MeshOfPartToGO {
        public MeshOfPart mMesh;
        public GameObject mCloneForAnimation;
        public List<Renderer> meshRenderers;
        public List<GameObject> cloneRenderers;
    }

    public Sprite GetGoalSprite() {
        return caseIcon;
    }

    public Transform GetGoalTransformOverride()
    {
        return this.transform;
    }
}
