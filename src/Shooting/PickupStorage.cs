/*
 * Holds guns in a fixed row of trunk slots. Each Slots entry is paired by index with an entry of
 * the guns array, and a null entry marks a free slot. Guns come in through StoreGunInCar (via
 * SetupGun or PutGunInCar), which resets their case, parks them in the first free slot and moves
 * their quest on. They leave through TakeGunFromPickupInHand with GetGunOnLeave, through
 * RestoreGun when a case is shipped, or all together through GetGunsAndGoToShootingRange. Entering
 * opens the trunk and shows tasks worked out from the slots, and Leave closes it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UserInterface;
using Workspaces;
using FMODUnity;
using UnityEngine.SceneManagement;
using Controllers;
using static Extensions;
using System.Linq;
namespace Shooting {
public class PickupStorage: GunworkWorkspace {

	/// <summary>
	/// Set by the first Awake that passes the dependency check; any later instance logs an error
	/// and deactivates its own GameObject.
	/// </summary>
	public static PickupStorage INSTANCE;
	/// <summary>
	/// Duration of the move and rotate tweens that carry a gun into its slot.
	/// </summary>
	[SerializeField] private float putToTrunkTime = 0.1f;
	[SerializeField] private float moveToInteractionSpeed = 1f;
	[SerializeField] private float rotateToInteractionSpeed = 90f;
	/// <summary>
	/// Filled by GetGunsAndGoToShootingRange with every stored gun; SetupGuns later hands this list
	/// to ShootingRange.
	/// </summary>
	private List<Gun> carriedGuns = new List <Gun> ();
	public GameObject GoToRangeClickable;
	public PickupOpener trunkOpener;

	/// <summary>
	/// Slot i positions guns[i]. Awake sizes guns to this array, so both always have the same
	/// length.
	/// </summary>
	public Transform [] Slots;
	private Gun [] guns;
	[SerializeField] List <LocationLoadingData> locationsLoadingData;
	/// <summary>
	/// Written by StoreGunInCar through TryGetFreeSlot's out parameter, so it holds -1 after a
	/// failed attempt.
	/// </summary>
	private int currentSlotIndex = 0;
	public Gun [] Guns {get{return guns;}}


	protected override void Awake () {
		base.Awake ();

		if (Slots.Length == 0 || GoToRangeClickable == null) {
			Debug.LogError (string.Format ("{0} doesn't have dependencies assigned!", this));
			return;
		}

		// Allocated before the singleton check, so a rejected duplicate still has a valid guns
		// array.
		guns = new Gun[Slots.Length];

		if (INSTANCE == null) {
			INSTANCE = this;
		} else {
			Debug.LogError (string.Format ("Second instance of {0}!", this));
			gameObject.SetActive (false);
			return;
		}

		PlayerEnteredEvent.AddListener (OnPickupEnter);
		// Runs on every player entry after OnPickupEnter and snaps the stored guns back onto their
		// slots.
		PlayerEnteredEvent.AddListener (DEV_FixGunsPositions);
		PlayerLeftEvent.AddListener (OnPickupLeft);

		// When a case is shipped, its gun is taken out of the slots.
		ManageEvents.CaseShippedEvent.AddListener (RestoreGun);

	}

	void OnDestroy () {
		// Awake returned before subscribing unless this is the instance.
		if (INSTANCE != this) {
			return;
		}

		ManageEvents.CaseShippedEvent.RemoveListener (RestoreGun);
	}

	protected override void Update () {
		base.Update ();
		// Debug key: logs the current truck contents.
		if (Input.GetKeyDown (KeyCode.Alpha5)) {
			Debug.Log (GunsInTruck ().ToStringElements ());
		}
	}

	void OnPickupEnter () {
		Debug.Log (string.Format ("Pickup: Player enter, carried: {0}.", Player.INSTANCE.CarriedItem));

		ManageEvents.SetWorkspaceButtons.Invoke (false, () => {Leave (); }, null);
		ShowTasks ();
		OpenTrunk ();
	}

	void OnPickupLeft () {
		Debug.Log (string.Format ("Pickup: Player left, gun: {0}.", CurrentlyWorkedOnGun));
		if (CurrentlyWorkedOnGun) {
			Debug.Log (string.Format ("Pickup: Pick: {0}.", CurrentlyWorkedOnGun));
			Player.INSTANCE.PickGun (CurrentlyWorkedOnGun, Vector3.zero);
		}
	}

	void ShowTasks () {
		List <QuestTaskDisplayData> tasks = new List <QuestTaskDisplayData> ();



		// There are three outcomes. Carrying a gun gives only the shooting-range task. In the
		// prologue with fewer than 3 stored guns, the quest window is shown and an empty task list
		// is still sent at the end. Otherwise the tasks come from RefreshTasks.
		if (Player.INSTANCE.CarriedGun) {
			tasks.Add (new QuestTaskDisplayData (new LocalizeConfig ("PhaseData/PHASE_QUEST_GO_TO_SHOOTING_RANGE"), new LocalizeConfig ("PhaseData/PHASE_QUEST_GO_TO_SHOOTING_RANGE_DESCRIPTION")));
		}
		else if (Player.IS_PROLOGUE && GunsInTruck ().Count < 3) {
			ManageEvents.ShowCurrentQuestTasksWindow.Invoke (null);
		} else {
			List <IClickable> pins = new List <IClickable> ();

			tasks.AddRange (RefreshTasks (ref pins));
		}



		ManageEvents.ShowQuestTasksInWorkspace.Invoke (this, tasks, null, null);
	}

	/// <summary>
	/// Sorts the slotted guns into owned, untested (points required but not yet reached) and free
	/// (0 points required). A gun that has reached its required points falls into none of these.
	/// Example: a single gun needing 100 points that has 40 gives only the get-in-truck task. An
	/// empty truck gives only the take-gun task, because !getGuns is true.
	/// </summary>
	public List <QuestTaskDisplayData> RefreshTasks (ref List <IClickable> pins) {
		List <QuestTaskDisplayData> newTasks = new List<QuestTaskDisplayData> ();

		bool putGuns =false;
		bool getGuns = false;
		bool freeGuns = false;

		for (int i = 0; i < guns.Length; i++) {
			if (guns [i] != null && guns [i].mQuest.IsOwnedGun) {
				putGuns = true;
			}
			if (guns [i] != null && !guns [i].mQuest.IsOwnedGun && guns [i].mQuest.RequirePoints > 0 && guns [i].mQuest.PointsFromShooting < guns [i].mQuest.RequirePoints) {
				getGuns = true;
			}
			if (guns [i] != null && !guns [i].mQuest.IsOwnedGun && guns [i].mQuest.RequirePoints == 0) {
				freeGuns = true;
			}
		}

		if (putGuns || getGuns || freeGuns) {

			newTasks.Add (new QuestTaskDisplayData (new LocalizeConfig ("GAME_UI/L_QUEST_TASK_GET_IN_TRUCK"))); 

			// The caller's pins list is appended to, never cleared.
			pins.Add (PickupSteeringWheel.INSTANCE);
		}

		if ((putGuns || !getGuns) || freeGuns) {
			newTasks.Add (new QuestTaskDisplayData (new LocalizeConfig ("GAME_UI/L_QUEST_TASK_TAKE_GUN_FROM_TRUCK")));
			pins.Add (this);
		}

		return newTasks;
	}

	void OpenTrunk () {

		trunkOpener.OpenTrunk (true);

		EnableWorkspaceColliders (false);
	}


	public override bool InteractiveWithGun () {
		if (Player.TRANSITIONS_BLOCKED) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// The free-slot check comes before the transitions check, so a full truck shows its message
	/// even while transitions are blocked. On success the gun is dropped by the player and tweened
	/// to InteractionLocator. Every path returns false.
	/// </summary>
	public override bool OnGunPresented (Gun gun) {
		int slot;
		if (!TryGetFreeSlot (out slot)) {
			ManageEvents.ShowInformationWindowEvent.Invoke (new LocalizeConfig ("Workspace/TO_MUCH_GUNS_IN_TRUCK"), null);
			return false;
		}

		if (Player.TRANSITIONS_BLOCKED) {
			Debug.Log (string.Format ("On Gun Presented at {0} refused, transitions blocked!", this));
			return false;
		}
		Enter ();

		Debug.Log (string.Format ("Pickup, after enter with: {0}.", gun));
		Player.INSTANCE.DropGun ();
		CurrentlyWorkedOnGun = gun;
		CurrentlyWorkedOnGun.transform.LeanMove (InteractionLocator.position, transitionTime);
		CurrentlyWorkedOnGun.transform.LeanRotate (InteractionLocator.eulerAngles, transitionTime);

		return false;
	}

	public override bool InteractiveWithNothing () {
		if (GunsInTruck ().Count > 0) {
			return true;
		}

		return base.InteractiveWithNothing ();
	}

	public override bool OnNothingPresented () {
		Debug.Log (string.Format ("Pickup, nothing presented, current: {0}.", CurrentlyWorkedOnGun));

		if (IsTruckBlockedByQuest) {
			return false;
		}

		if (CurrentlyWorkedOnGun || GunsInTruck ().Count > 0) {
			Enter ();
		}

		return false;
	}


	public override void SetupGun (Gun gun) {

		// Case reset is enabled here as well, the same as in PutGunInCar.
		StoreGunInCar (gun, true);
	}

	public void PutGunInCar (Gun gun) {

		if (StoreGunInCar (gun)) {
			ManageEvents.ShowGunsInTruck.Invoke (GunsInTruck (), CloseTrunk);
			ShowTasks ();

		}
	}

	/// <summary>
	/// The order is: reset the case, shelve the gun if it is the current quest gun, Init, drop it
	/// from the player's hands, put it in a slot, then advance the quest phase unless it is already
	/// CarryField or FieldTestCompleted. When no slot is free, it only logs a warning and returns
	/// false.
	/// </summary>
	public bool StoreGunInCar (Gun gun, bool allowCaseReset = true) {
		if (TryGetFreeSlot (out currentSlotIndex)) {
			Debug.Log (string.Format ("Try store gun: {0} in pickup storage. Allowed.", gun));
			if (allowCaseReset) {
				ShippingTable.INSTANCE.ResetGuncase (gun, false);
			}

			if (Quest.CURRENT_GUN == gun) {
				Quest.DEV_SHELVE_CURRENT ();
			}
			Init (gun);
			if (Player.INSTANCE.CarriedGun) {
				Player.INSTANCE.DropGun ();
			}
			PutGunInSlot (gun, currentSlotIndex);
			var q = gun.mQuest;
			if (q.CurrentPhase != Phase.CarryField && q.CurrentPhase != Phase.FieldTestCompleted) {
				q.PutIntoPickup ();
			}
			
			// Clear is empty in this class, so a paused quest changes nothing here.
			if (q.IsPaused) {
				Clear ();
			}
			return true;
		} else {
			Debug.LogWarning (string.Format ("Try store gun: {0} in pickup storage. Failed!", gun));
			return false;
		}
	}

	/// <summary>
	/// Returns the lowest null index. Example: slots [g, null, null] give slot 1, and a full array
	/// leaves slot at -1.
	/// </summary>
	bool TryGetFreeSlot (out int slot, Gun gun = null) {
		slot = -1;
		for (int i = 0; i < guns.Length; i++) {
			if (guns [i] == null) {
				slot = i;
				return true;
			}
		}
		return false;
	}

	public bool IsPlaceForGun {get {int slotIndex; return TryGetFreeSlot (out slotIndex);}}


	void PutGunInSlot (Gun gun, int slotIndex) {
		// Placing a gun ends work on it; the trailing Leave also closes the trunk.
		CurrentlyWorkedOnGun = null;
		gun.transform.SetParent (Slots [slotIndex]);
		gun.transform.LeanMove (Slots [slotIndex].position, putToTrunkTime);
		gun.transform.LeanRotate (Slots [slotIndex].rotation.eulerAngles, putToTrunkTime);
		guns [slotIndex] = gun;
		Leave ();
	}

	public void SetGun (GameObject gun, Transform slot, float transitionTime) {
		// Cancels running tweens on the gun so they don't fight the new move. The rotation snaps
		// only when the move completes.
		LeanTween.cancel (gun);
		LeanTween.move (gun, slot.position, transitionTime).setEase (LeanTweenType.easeInOutSine).setOnComplete (() => {gun.transform.rotation = slot.rotation;});
	}

	void CloseTrunk () {
		
		trunkOpener.OpenTrunk (false);
		Leave ();
	}

	public void TakeGunFromPickup () {
		
		if (GunsInTruck ().Count > 0) {
			ManageEvents.ShowGunsInTruck.Invoke (GunsInTruck (), CloseTrunk);
		}
	}

	public void TakeGunFromPickupInHand (Gun gun) {
		// The gun stays in its slot entry here; GetGunOnLeave frees it through RestoreGun on the
		// next player-left event. After the tween, Leave runs again with a callback that hands the
		// gun to the player.
		CurrentlyWorkedOnGun = gun;
		CurrentlyWorkedOnGun.transform.LeanMove (InteractionLocator.position, transitionTime).setOnComplete (() =>
			{
				Leave(() =>
				{
					Player.INSTANCE.PickGun (gun, Vector3.zero); 
				});
			}
		);
		CurrentlyWorkedOnGun.transform.rotation = InteractionLocator.rotation;	

		PlayerLeftEvent.AddListener (GetGunOnLeave);


		Quest.DEV_UNSHELVE (CurrentlyWorkedOnGun);
		ShippingTable.INSTANCE.RestoreGunCase (CurrentlyWorkedOnGun);

		Leave ();
	}

	void GetGunOnLeave () {
		// Unsubscribes first so it fires only once per take.
		PlayerLeftEvent.RemoveListener (GetGunOnLeave);

		// The gun is captured before RestoreGun, because RestoreGun reassigns CurrentlyWorkedOnGun
		// to another stored gun or to null.
		var gun = CurrentlyWorkedOnGun;
		RestoreGun (CurrentlyWorkedOnGun);

		// Owned guns go back to the player and reset the current quest phase; other guns are
		// routed to their next workspace.
		if (gun.mQuest.IsOwnedGun) {
			StartCoroutine (GunManager.INSTANCE.PickGun (gun));
			Quest.CURRENT_QUEST.ResetPhase ();
		} else {
			GunManager.INSTANCE.SetNextWorkspace (gun);
		}


	}

	public override bool Leave (Action onComplete = null) {
		// The trunk is closed on every exit path, including base leaves triggered from elsewhere
		// in this class.
		trunkOpener.OpenTrunk (false);
		return base.Leave (onComplete);
	}

	void DEV_FixGunsPositions () {
		for (int i =0; i < guns.Length; i++) {
			if (guns [i] == null) {
				continue;
			}
			Debug.Log ("Fix gun pos: " + guns [i].GunName);

			guns [i].transform.SetPositionAndRotation (Slots [i]);
			// Also clears the root mesh's rotation so the model sits square in its slot.
			guns [i].mRootPart.mMesh.transform.ClearRotation ();

		}
	}

	public override bool OnUserCancel () {
		// Returns false unconditionally.
		return false;
	}

	public override void Deinit () {

		Debug.LogError ("deinit pickup");
	}

	public override void Clear () {
	}

	public void ResetGuns () {
		// Iterates Slots.Length, which equals guns.Length after Awake. It reparents, repositions
		// and reactivates each stored gun.
		for (int i =0; i < Slots.Length; i++) {
			if (guns [i] != null) {
				guns [i].transform.SetParent (Slots [i]);
				guns [i].transform.position = Slots[i].position;
				guns [i].transform.rotation = Slots[i].rotation;
				guns [i].gameObject.SetActive (true);
			}

		}
	}

	public bool IsGunInPickup {get{
			for (int i = 0; i < guns.Length; i++) {
				if (guns [i] != null) {
					return true;
				}
			}
			return false;
		}}

	/// <summary>
	/// Like the three getters below, this needs a gun being worked on, but then tests every slotted
	/// gun, not that gun specifically.
	/// </summary>
	public bool IsGunNotTested { get {
			if (CurrentlyWorkedOnGun == null) {
				return false;
			}

			for (int i = 0; i < guns.Length; i++) {
				if (guns [i] != null && !guns [i].mQuest.IsOwnedGun && guns [i].mQuest.RequirePoints > 0 && guns [i].mQuest.PointsFromShooting < guns [i].mQuest.RequirePoints) {
					return true;
				}
			}
			return false;
		}}

	/// <summary>
	/// Covers guns that have reached their required points, the case RefreshTasks leaves out.
	/// </summary>
	public bool IsGunTested { get {
			if (CurrentlyWorkedOnGun == null) {
				return false;
			}

			for (int i = 0; i < guns.Length; i++) {
				if (guns [i] != null && !guns [i].mQuest.IsOwnedGun && guns [i].mQuest.RequirePoints > 0 && guns [i].mQuest.PointsFromShooting >= guns [i].mQuest.RequirePoints) {
					return true;
				}
			}
			return false;
		}}

	public bool IsGunOwned { get {
			if (CurrentlyWorkedOnGun == null) {
				return false;
			}

			for (int i = 0; i < guns.Length; i++) {
				if (guns [i] != null && guns [i].mQuest.IsOwnedGun) {
					return true;
				}
			}
			return false;
		}}

	public bool IsGunForOptionalTesting {get {
			
			if (CurrentlyWorkedOnGun == null) {
				return false;
			}
			for (int i = 0; i < guns.Length; i++) {
				if (guns [i] != null && !guns [i].mQuest.IsOwnedGun && guns [i].mQuest.RequirePoints == 0) {
					return true;
				}
			}
			return false;
		}}

	/// <summary>
	/// Reading this getter has a side effect: each read while a quest is active shows the
	/// information window.
	/// </summary>
	private bool IsTruckBlockedByQuest {
		get {
			if (Quest.CURRENT_QUEST != null) {
				ManageEvents.ShowInformationWindowEvent.Invoke (new LocalizeConfig ("Workspace/L_NEED_TO_FINISH_CURRENT_GUN"), null);
				return true;
			}
			return false;
		}

	}

	/// <summary>
	/// This is blocked by an active quest, needs at least one stored gun, and in the prologue needs
	/// at least 3.
	/// </summary>
	public void GoToShootingRange () {
		Debug.Log (string.Format ("{0} go to shooting range:", this));
		if (IsTruckBlockedByQuest) {
			return;
		}

		if (IsGunInPickup) {
			if (Player.IS_PROLOGUE) {
				if (GunsInTruck ().Count < 3) {
					ManageEvents.ShowInformationWindowEvent.Invoke (new LocalizeConfig ("Tutorials/NOT_ENOUGH_GUNS"), null);
				} else {
					ManageEvents.ShowLocationsSelection.Invoke (locationsLoadingData, OnSelectLocation);
				}
			}
			else {
				ManageEvents.ShowLocationsSelection.Invoke (locationsLoadingData, OnSelectLocation);
			}
		}
		else {
			ManageEvents.ShowInformationWindowEvent.Invoke (
				new LocalizeConfig ("Workspace/L_PICKUP_NO_GUNS"), null

			);
		}
	}

	void OnSelectLocation (LocationScene location) {
		// Only shootingRange and CQB are handled; any other value does nothing.
		switch (location) {
		case LocationScene.shootingRange:
			{
				GetGunsAndGoToShootingRange (location);
				break;
			}
		case LocationScene.CQB:
			{
				if (Player.IS_PROLOGUE) {
					Debug.LogError ("CQB in prologue should be disabled!");
				} else {
					GetGunsAndGoToShootingRange (location);	
				}
				break;
			}
		}
	}

	void GetGunsAndGoToShootingRange (LocationScene location) {
		// Stored guns are collected and reparented under the player before saving. The active-gun
		// list is then walked from the end, so removals during RemoveAndDestroy would not skip
		// entries, and every gun not carried is destroyed.
		carriedGuns.Clear ();
		for (int i = 0; i < guns.Length; i++) {
			if (guns [i] != null) {
				carriedGuns.Add (guns [i]);
				guns [i].transform.SetParent (Player.INSTANCE.transform);
			}
		}
		SaveLoadManager.INSTANCE.SaveBeforeShootingRange ();
		for (int i = Gun.ACTIVE_GUNS.Count -1 ; i > -1; i--) {
			if (!carriedGuns.Contains (Gun.ACTIVE_GUNS [i])) {
				Gun.ACTIVE_GUNS [i].RemoveAndDestroy ();
			}
		}
		CombatPlayer.INSTANCE.isShootingBlocked = false;
		CombatPlayer.INSTANCE.ResetGun ();
		RuntimeManager.PlayOneShot ("event:/workshop SFX/Car/StartCar");

		if (location == LocationScene.CQB) {
			PersistingSceneSwitcher.INSTANCE.LoadCQBRange ();
		} else if(location == LocationScene.shootingRange) {
			
			PersistingSceneSwitcher.INSTANCE.LoadShootingRange ();
		} else {
			Debug.LogError (string.Format ("Invalid shooting range location: {0}.", location));
		}
	}


	/// <summary>
	/// Builds a new list on each call, in slot order with nulls skipped.
	/// </summary>
	public List<Gun> GunsInTruck () {
		List <Gun> gunList = new List<Gun> ();
		for (int i = 0; i < guns.Length; i++) {
			if (guns[i] != null) {
				gunList.Add (guns [i]);
			}
		}
		return gunList;
	}

	void SetupGuns (Scene scene, LoadSceneMode mode) {
		if (PersistingSceneSwitcher.SHOOTING_SCENES.Contains (scene.name)) {
			ShootingRange.INSTANCE.InitializeGuns (carriedGuns);
			Debug.Log ("Shooting range: " + scene.name + " loaded.");
		}
		// Unsubscribes after the first load, whether or not it was a shooting scene.
		SceneManager.sceneLoaded -= SetupGuns;
	}

	/// <summary>
	/// Removes the gun, then focuses the highest-index gun still stored, or leaves none when the
	/// truck is empty.
	/// </summary>
	public void RestoreGun (Gun removedGun) {
		RemoveGun (removedGun);

		for (int i = guns.Length - 1; i >=0; i--) {
			if (guns[i] != null) {
				CurrentlyWorkedOnGun = null;
				CurrentlyWorkedOnGun = guns [i];
				return;
			}
		}
	}

	void RemoveGun (Gun gun) {
		// Clears every slot holding this gun, so a duplicate entry is cleared too.
		for (int i = 0; i < guns.Length; i++) {
			if (guns [i] == gun) {
				guns [i] = null;
			}
		}
		if (CurrentlyWorkedOnGun == gun) {
			CurrentlyWorkedOnGun = null;
		}
	}

	protected override void PickUp () {
		Debug.Log (string.Format ("{0} pick up. Gun: {1}.", this, CurrentlyWorkedOnGun));

	}

	protected override void PutDown () {
		Debug.Log (string.Format ("{0} pick up. Gun: {1}.", this, CurrentlyWorkedOnGun));
	}

	/// <summary>
	/// The Use hint appears when the player carries a gun or the truck holds one; otherwise a
	/// not-available hint is shown.
	/// </summary>
	public override List<KeyDisplayData> CursorPrompt {
		get {
			if (Player.INSTANCE.CarriedGun || IsGunInPickup) {
				List <KeyDisplayData> prompt = new List<KeyDisplayData> ();
				prompt.Add (new KeyDisplayData (RedefinableID.Use, "GAME_UI/L_CURSOR_HINT_TRUCK_AVAILABLE", true));
				return prompt;
			} else {
				List <KeyDisplayData> prompt = new List<KeyDisplayData> ();
				prompt.Add (new KeyDisplayData ("GAME_UI/L_CURSOR_HINT_TRUCK_NOT_AVAILABLE", true, false));
				return prompt;
			}
		}
	}

	private void RequestNavigation () {
		NavigationRequest request = new NavigationRequest ();
		// The request stays alive only while this is the player's current workspace.
		request.KeepAlive = () => {return Player.CURRENT_WORKSPACE == this;};
		request.Priority = 2100;
		request.KeyDescriptions.Add (KeyDisplayData.LEAVE);
		ManageEvents.RequestNavigation.Invoke (request);
	}
}
}
