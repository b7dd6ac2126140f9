/*
 * Tracks one client or player-owned gun job as a Unity component, moves it through a chain of work
 * phases, and turns the gun's live state into status tables and task lists for the interface.
 * Static lists and the CURRENT_QUEST slot hold every quest in the session, and static helpers
 * take, pause, restore, shelve, cancel, sell and finish quests, keeping those lists, the case
 * links and autosaves in step. When a gun is unpacked, SetGunRequiredPhases decides which phases
 * the job needs. Workspace code then calls the Gun* handlers, most of which advance CurrentPhase
 * only from the phase they expect and raise an event. GetProgress, SetQuestPhasesStatus and
 * QuestTaskData read the gun on every call, so they expect mCase and its gun to be set.
 * RestoreDataFromSave rebuilds the fields from a save container and keeps the global quest counter
 * ahead of loaded numbers.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FMODUnity;
using I2.Loc;
using Quests;
using Save;
using Shooting;
using Steamworks;
using UnityEngine;
using Workspaces;

public class Quest : MonoBehaviour {
	/// <summary>
	/// Backing field for CURRENT_QUEST. OnDestroy writes it directly, so clearing it there raises
	/// no QuestChangedEvent.
	/// </summary>
	private static Quest currentQuest = null;

	public static Quest CURRENT_QUEST {
		get { return currentQuest; }
		set {
			// The event fires only on a real change, so assigning the same quest or null twice
			// notifies listeners once.
			if (currentQuest != value) {
				currentQuest = value;
				ManageEvents.QuestChangedEvent.Invoke(value);
			}
		}
	}

	/// <summary>
	/// Null when no quest is current, and also when the current quest has no case, because mGun
	/// returns null without one.
	/// </summary>
	public static Gun CURRENT_GUN {
		get {
			if (CURRENT_QUEST == null) return null;
			return CURRENT_QUEST.mGun;
		}
	}

	public static Phase CURRENT_PHASE {
		get {
			// Uses Unity's object truth test, so a destroyed quest that is still referenced counts
			// as absent and yields Phase.NONE.
			if (CURRENT_QUEST) return CURRENT_QUEST.CurrentPhase;
			return Phase.NONE;
		}
	}

	private static Coroutine RECONFIG_IN_PROGRESS { get; set; }

	/// <summary>
	/// True only when a gun exists, the subconfiguration matches any target that is set, every
	/// desired attachment is present, and every configured part is good and assembled. A target of
	/// -1 skips the subconfiguration check.
	/// </summary>
	public bool IsFinished {
		get {
			if (mGun == null) return false;
			if (DesiredSubConfigIndex > -1 && DesiredSubConfigIndex != SubConfigIndex) return false;
			if (!IsAttachmentComplete) return false;
			// Any single part that is not good, or not yet assembled, fails the whole check at
			// once.
			foreach (Part p in mGun.Configuration) {
				if (!p.IsGood) return false;
				if (p.mStatus != StatusOfPart.Assembled) return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Checks presence only, so a desired attachment listed twice passes with one installed copy.
	/// It reads mGun without a guard, so it expects a case with a gun.
	/// </summary>
	public bool IsAttachmentComplete {
		get {
			foreach (AtTemplate desiredAtConfig in DesiredAtConfig) {
				if (!mGun.AtConfiguration.Contains(desiredAtConfig)) return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Fills the caller's list with required attachments that are neither on the gun nor in
	/// storage, and reports whether there are any. Together with AreAttachmentsToInstal it splits
	/// every uninstalled requirement by whether storage already holds it. The list is cleared
	/// first, so one list can be reused across calls.
	/// </summary>
	public bool NeedToBuyAttachments(ref List<AtTemplate> attachmentsToBuy) {
		attachmentsToBuy.Clear();
		for (int i = 0; i < RequiredAttachments.Count; i++) {
			if (!CURRENT_GUN.IsAttachmentInstalled(RequiredAttachments[i].RequiredAttachment)
			    && !Inventory.IS_ATTACHMENT_IN_STORAGE(RequiredAttachments[i].RequiredAttachment)) {
				attachmentsToBuy.Add(RequiredAttachments[i].RequiredAttachment);
			}
		}
		return attachmentsToBuy.Count > 0;
	}

	/// <summary>
	/// Counterpart of NeedToBuyAttachments: it collects uninstalled required attachments that
	/// storage already holds, so they only need fitting.
	/// </summary>
	public bool AreAttachmentsToInstal(ref List<AtTemplate> attachmentsToInstal) {
		attachmentsToInstal.Clear();
		for (int i = 0; i < RequiredAttachments.Count; i++) {
			if (!CURRENT_GUN.IsAttachmentInstalled(RequiredAttachments[i].RequiredAttachment)
			    && Inventory.IS_ATTACHMENT_IN_STORAGE(RequiredAttachments[i].RequiredAttachment)) {
				attachmentsToInstal.Add(RequiredAttachments[i].RequiredAttachment);
			}
		}
		return attachmentsToInstal.Count > 0;
	}

	/// <summary>
	/// Collects each attachment on the current gun that no requirement names. When a quest has no
	/// requirements, every installed attachment is reported.
	/// </summary>
	public bool AttachmentsNeedToBeRemoved(ref List<AtTemplate> attachmentsToRemove) {
		attachmentsToRemove.Clear();
		List<AtTemplate> cfg = CURRENT_GUN.AtConfiguration;
		for (int i = 0; i < cfg.Count; i++) {
			if (NeedToBeRemoved(cfg[i])) {
				attachmentsToRemove.Add(cfg[i]);
			}
		}
		return attachmentsToRemove.Count > 0;
	}

	/// <summary>
	/// Rebuilds the list of required templates on every call, so the cost grows with the installed
	/// count times the requirement count.
	/// </summary>
	private bool NeedToBeRemoved(AtTemplate attachmentToCheck) {
		List<AtTemplate> curCfg = new List<AtTemplate>();
		for (int i = 0; i < RequiredAttachments.Count; i++) {
			curCfg.Add(RequiredAttachments[i].RequiredAttachment);
		}
		return !curCfg.Contains(attachmentToCheck);
	}

	/// <summary>
	/// Linear scan of the requirements; returns false when RequiredAttachments is empty.
	/// </summary>
	public bool IsAttachmentRequired(AtTemplate attachment) {
		for (int i = 0; i < RequiredAttachments.Count; i++) {
			if (RequiredAttachments[i].RequiredAttachment == attachment) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Complete only when nothing needs buying, installing or removing. The three checks can share
	/// one list because each clears it first, and the &amp;&amp; chain stops at the first kind of
	/// pending work.
	/// </summary>
	public bool IsCustomizationCompleted() {
		List<AtTemplate> attachmetnsToInstal = new List<AtTemplate>();
		if (!NeedToBuyAttachments(ref attachmetnsToInstal) && !AreAttachmentsToInstal(ref attachmetnsToInstal) 
		                                                   && !AttachmentsNeedToBeRemoved(ref attachmetnsToInstal)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// True when any substance rule targets this part's substance and asks for a different specific
	/// variant. A part whose substance no rule names never needs replacement.
	/// </summary>
	public bool IsPartSubstanceInNeedOfReplacement(Substance partSubstance, SpecificSubstance specific) {
		foreach (SubstanceFeature s in RequiredSubstances){
			if (partSubstance == s.AffectedSubstance && specific != s.RequiredSubstance) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A negative DesiredSubConfigIndex means any subconfiguration is acceptable. Example: a target
	/// of 2 with gun subconfig 1 gives false, and SetGunRequiredPhases then adds Configuration.
	/// </summary>
	public bool IsCorrectSubconfig {
		get {
			return DesiredSubConfigIndex == mGun.Subconfig || DesiredSubConfigIndex < 0;
		}
	}

	/// <summary>
	/// Appends one reason per failing part per check, so a part that is both broken and dirty adds
	/// two entries. Without a gun the check passes and appends nothing.
	/// </summary>
	public bool IsGunGoodEnoughForQuest(ref StringBuilder sb) {
		bool passed = true;
		if (mGun) {
			foreach (Part p in mGun.Configuration.Where(p => p.IsBroken)) {
				passed = false;
				sb.Append(p.mTemplate.PartName + " too worn off ");
			}

			foreach (Part p in mGun.Configuration.Where(p => p.IsDirty)) {
				passed = false;
				sb.Append(p.mTemplate.PartName + " too dirty ");
			}

			// Root parts are exempt from the assembled check; every other part must be Assembled.
			foreach (Part p in mGun.Configuration.Where(p => !p.IsRootPart && p.mStatus != StatusOfPart.Assembled)) {
				passed = false;
				sb.Append(p.mTemplate.PartName + " not assembled ");
			}
		}
		return passed;
	}

	/// <summary>
	/// Compares installed and desired attachments as multisets, where each installed item consumes
	/// one matching desired entry. Example: desired A, A with installed A, B gives B as unwanted
	/// and one A as missing, so the result is false with two messages.
	/// </summary>
	public bool IsGunCustomizedForQuest(ref StringBuilder sb) {
		bool passed = true;

		if (mGun) {
			List<AtTemplate> desiredAttachments = new List<AtTemplate>(DesiredAtConfig);
			foreach (AtTemplate t in mGun.AtConfiguration) {
				if (desiredAttachments.Contains(t)) {
					desiredAttachments.Remove(t);
				} else {
					passed = false;
					sb.Append($"Unwanted attachment: {t} ");
				}
			}

			if (desiredAttachments.Count > 0) {
				passed = false;
				foreach (AtTemplate t in desiredAttachments) {
					sb.Append($"Missing attachment: {t} ");
				}
			}
		}
		return passed;
	}

	/// <summary>
	/// Same multiset comparison as the StringBuilder overload, without building messages;
	/// SetGunRequiredPhases and the status tables use this one.
	/// </summary>
	public bool IsGunCustomizedForQuest() {
		bool passed = true;

		if (mGun) {
			List<AtTemplate> desiredAttachments = new List<AtTemplate>(DesiredAtConfig);
			foreach (AtTemplate t in mGun.AtConfiguration) {
				if (desiredAttachments.Contains(t)) {
					desiredAttachments.Remove(t);
				} else {
					passed = false;
				}
			}

			if (desiredAttachments.Count > 0) {
				passed = false;
			}
		}
		return passed;
	}

	/// <summary>
	/// Player-owned guns and quests without painting data always pass; otherwise the gun's own
	/// painted flag decides.
	/// </summary>
	public bool IsGunPaintedForQuest() {
		if (IsOwnedGun) return true;
		if (RequiredPainting.requiredPaintingData.Count == 0) return true;
		if (mGun.IsGunPainted()) return true;
		return false;
	}

	/// <summary>
	/// Lifetime starts at 1, so the first call drops it to 0 and returns true.
	/// </summary>
	public bool DecreaseLifetime() {
		Lifetime--;
		return Lifetime < 1;
	}

	/// <summary>
	/// Ratio of earned to required shooting points, clamped to 0..1. Example: 30 of 120 points
	/// gives 0.25, and 150 of 120 gives 1, which the status tables treat as done.
	/// </summary>
	public float FieldTestProgress() {
		return Mathf.Clamp(PointsFromShooting / RequirePoints, 0f, 1);
	}

	/// <summary>
	/// Translated on every read, so a change of language or a key swap by UpdateQuestDescription
	/// shows at once.
	/// </summary>
	public string Title =>
		LocalizationManager.GetTranslation(localizationKeyTitle);

	public string Description =>
		LocalizationManager.GetTranslation(localizationKeyDescription);

	public string CongratsMail =>
		LocalizationManager.GetTranslation(localizationKeyCongratsMail);

	/// <summary>
	/// True while the job has not started, is starting up, or is being disassembled.
	/// </summary>
	public bool BeforeInspection {
		get {
			if (CurrentPhase == Phase.NONE ||
			    CurrentPhase == Phase.Startup ||
			    CurrentPhase == Phase.Disassembly) return true;
			return false;
		}
	}

	/// <summary>
	/// True if any required skill appears in the filter; an empty RequiredSkills list gives false.
	/// </summary>
	public bool HasSelectedSkill(List<Skill> filteredSkills) {
		for (int i = 0; i < RequiredSkills.Count; i++) {
			if (filteredSkills.Contains(RequiredSkills[i])) {
				return true;
			}
		}
		return false;
	}

	[TextArea]
	public string DeveloperCommentary;

	public NPC QuestGiver;
	public string GunName =>
		LocalizationManager.GetTranslation(localizationKeyGunName);

	public ClientSet RandomQuestGiver;
	[Tooltip("Key must start with Quests/")]
	[LocalizedString]
	public string localizationKeyTitle;
	[Tooltip("Key must start with Quests/")]
	[LocalizedString]
	public string localizationKeyDescription;
	[Tooltip("Key must start with Quests/")]
	[LocalizedString]
	public string localizationKeyCongratsMail;

	public int PartsBudget;
	/// <summary>
	/// Hidden in the Inspector; RestoreDataFromSave restores it together with PartsBudget.
	/// </summary>
	[HideInInspector]
	public int PartsBudgetUsed;

	public int MoneySpent;
	public int Reward = 100;
	public float XPReward = 1.0f;

	public PaintingFeature RequiredPainting;
	/// <summary>
	/// Entries whose RequiredAttachment is AtTemplate.None still count toward CustomizationProgress
	/// and IsGunCustomized, but DesiredAtConfig leaves them out.
	/// </summary>
	public List<AttachmentFeature> RequiredAttachments = new List<AttachmentFeature>();
	public List<SubstanceFeature> RequiredSubstances = new List<SubstanceFeature>();
	public bool requiresCompleteDisassembly;

	/// <summary>
	/// Keyed by part template. RestoreDataFromSave rebuilds it from saved parallel lists of keys
	/// and values.
	/// </summary>
	public Dictionary<Template, ClientsPartStatus> PartStatuses = new Dictionary<Template, ClientsPartStatus>();
	public PartsQuality PartsInitialQuality = new PartsQuality();

	[LocalizedString]
	public string localizationKeyGunName;

	public string GunID;
	public ExtraProperty GunSpecialDamage;
	public int SubConfigIndex;
	/// <summary>
	/// GunConfigurationChange overwrites this with the ID of the chosen variant.
	/// </summary>
	[Tooltip("-1 for no desired configuration")]
	public int DesiredSubConfigIndex = -1;

	public Surface DesiredSurface = Surface.Polished;

	public List<Skill> RequiredSkills;

	public enum Skill {
		Maintenance,
		Repair,
		Customization,
		Modification,
		Woodworking,
		Metalworking,
		Latheworking,
		Milling,
		Configuration,
		Oxidation,
		WoodFinishing,
		/// <summary>
		/// The value -1 places none outside the zero-based run of real skills.
		/// </summary>
		none = -1
	}

	/// <summary>
	/// When true, SetGunRequiredPhases adds TestOperation and the status tables mark it as
	/// required.
	/// </summary>
	public bool RequireWorkshopTesting = true;
	public float PointsFromShooting;
	/// <summary>
	/// A value above zero adds the CarryField phase and makes field testing required.
	/// FieldTestProgress divides by this value.
	/// </summary>
	public float RequirePoints;

	/// <summary>
	/// Builds a new list on every read and skips None placeholders, so callers may change the
	/// result freely.
	/// </summary>
	public List<AtTemplate> DesiredAtConfig {
		get {
			List<AtTemplate> retList = new List<AtTemplate>();
			foreach (AttachmentFeature aF in RequiredAttachments) {
				if (aF.RequiredAttachment != AtTemplate.None) {
					retList.Add(aF.RequiredAttachment);
				}
			}
			return retList;
		}
	}
	public QuestID mQuestID;
	public Contract mContract;

	/// <summary>
	/// Session-wide registries. SET_QUEST and SET_ACTIVE place an accepted quest in ACTIVE_QUESTS
	/// or OWNED_QUESTS, and FINISH_QUEST moves it to FINISHED_QUESTS.
	/// </summary>
	public static List<Quest> ACTIVE_QUESTS = new List<Quest>();
	public static List<Quest> FINISHED_QUESTS = new List<Quest>();
	public static List<Quest> OWNED_QUESTS = new List<Quest>();
	/// <summary>
	/// Next number handed out by TAKE_QUEST; RestoreDataFromSave raises it past the numbers it
	/// loads.
	/// </summary>
	public static int QUEST_ID = 0;

	/// <summary>
	/// Phase shown in task lists. It normally mirrors CurrentPhase, but EndWorkingOnGun and
	/// RestoreDataFromSave set it without going through the setter.
	/// </summary>
	public Phase PhaseToDisplay;
	/// <summary>
	/// Not serialized, so it starts empty and RestoreDataFromSave rebuilds it from the saved giver
	/// fields.
	/// </summary>
	[System.NonSerialized]
	public Client QuestClient = new Client("", "", "");

	public List<AtTemplate> AtConfig = new List<AtTemplate>();

	/// <summary>
	/// private fields vvvv
	/// </summary>
	private List<QuestPhaseStatus> questPhasesStatus = null;
	private Phase currentPhase;
	/// <summary>
	/// Ordered phase list filled by SetGunRequiredPhases. AddRequiredPhase checks membership, so it
	/// holds no duplicates.
	/// </summary>
	private List<Phase> requiredPhases = new List<Phase>();
	private int Lifetime = 1;
    /// <summary>
    /// Created on demand by mDiary, replaced by SetGunRequiredPhases, and overwritten by saved
    /// data.
    /// </summary>
    private Diary diary = null;

	/// <summary>
	/// PROPS vvvv
	/// </summary>
	public Diary mDiary {
		get {
			// Lazy creation ensures mDiary never returns null.
			if (diary == null) {
				diary = new Diary(this);
			}
			return diary;
		}
	}

	/// <summary>
	/// Always reaches the gun through the case, so clearing mCase, as FINISH_QUEST does, makes the
	/// gun unreachable from the quest.
	/// </summary>
	public Gun mGun {
		get {
			if (mCase != null) {
				return mCase.mGun;
			}
			return null;
		}
	}

	public ItemGunCase mCase { get; set; }
	public bool IsPaused { get; private set; }
	public bool IsOwnedGun { get; private set; }
	public bool IsGunSold { get; private set; }

	public Phase CurrentPhase {
		get => currentPhase;
		// Every assignment, even of the same phase, updates PhaseToDisplay and raises
		// AssemblyPhaseEvent.
		private set {
			currentPhase = value;
			PhaseToDisplay = value;
			ManageEvents.AssemblyPhaseEvent.Invoke(value);
		}
	}

	public List<QuestPhaseStatus> QuestPhasesStatus {
		get {
			// Recomputes from the live gun when there is one. Without a gun it returns the last
			// computed or saved list, which may be null.
			if (mGun != null) {
				SetQuestPhasesStatus();
			}
			return questPhasesStatus;
		}
	}

	public List<Phase> RequiredPhases => requiredPhases;
	public int QuestID { get; private set; }
	public string GunBuyer { get; private set; }

	/// <summary>
	/// METHODS vvvv
	/// </summary>
	public void PlayerReenteredAT(AssemblyTable at) {
	}

	/// <summary>
	/// Bypasses the phase guards that the Gun* handlers apply.
	/// </summary>
	public void DEV_ForcePhase(Phase p) {
		Debug.LogWarning($"Forcing phase to {p}!");
		CurrentPhase = p;
	}

	public void UpdateQuestDescription() {
		// Only owned guns rewrite their text: the title key becomes the gun's name, and the
		// description key depends on whether the gun works.
		if (IsOwnedGun) {
			localizationKeyTitle = mGun.GunName;
			localizationKeyDescription = mGun.IsFunctional ? "Quests/OWNED_FUNCTIONAL_GUN" : "Quests/OWNED_BROKEN_GUN";
		}
	}

	/// <summary>
	/// Expects mGun to be set, and appends phases in a fixed order. Example: a broken gun on the
	/// wrong subconfiguration, with workshop testing on and no point target, yields Configuration,
	/// Disassembly, Maintenance, TestOperation.
	/// </summary>
	public void SetGunRequiredPhases() {
		// Each rebuild of the requirements starts a fresh diary.
		diary = new Diary(this);
		requiredPhases.Clear();

		if (IsOwnedGun) {
			Debug.Log($"<color=red>{this} gun {mGun} unpacked. It is players owned gun.");
		}

		mGun.SetNeedToProcure();
		if (!IsCorrectSubconfig) AddRequiredPhase(Phase.Configuration);
		if (!mGun.IsFunctional) {
			AddRequiredPhase(Phase.Disassembly);
			AddRequiredPhase(Phase.Maintenance);
		}

		if (!IsGunPaintedForQuest()) AddRequiredPhase(Phase.CustomPainting);

		if (!IsGunCustomizedForQuest()) AddRequiredPhase(Phase.Customization);


		if (RequireWorkshopTesting) AddRequiredPhase(Phase.TestOperation);


		if (RequirePoints > 0) {
			AddRequiredPhase(Phase.CarryField);
		}
	}

	/// <summary>
	/// Keeps requiredPhases free of duplicates and preserves the order of first insertion.
	/// </summary>
	private void AddRequiredPhase(Phase phase) {
		if (!requiredPhases.Contains(phase)) {
			requiredPhases.Add(phase);
		}
	}

	/// <summary>
	/// Unfreezes the gun, which SHELVE_QUEST froze, and puts it in the player's hands.
	/// </summary>
	public void GunTakenFromStorage() {
		Debug.LogWarning("RECHECK THIS!");
		mGun.UnFreeze();
		Player.INSTANCE.PickGun(mGun, Vector3.zero);
		GunStartWork();
	}

	/// <summary>
	/// Coroutine that blocks player transitions for this quest and waits one frame at a time until
	/// CarriedItem is non-null, then unblocks them.
	/// </summary>
	public IEnumerator GunTakeToPresentation() {
		Player.INSTANCE.PickGun(mGun, Vector3.zero);
		Player.BLOCK_TRANSITIONS(this);
		while (Player.INSTANCE.CarriedItem == null) {
			yield return null;
		}
		Player.UNBLOCK_TRANSITIONS(this);
	}

	public void GunStartWork() {
		Debug.Log($"<color=red>{this} gun {mGun} start work.</color>");
	}

	public void GunTestStarted() {
		// Skips the phase change once testing progress already reads exactly 1.
		if (mGun.TestingProgress() != 1) {
			Debug.Log($"<color=red>{this} gun {mGun} start test of gun's operations.</color>");
			CurrentPhase = Phase.TestOperation;
		}
	}

	public void GunTestedOperation() {
		Debug.Log($"<color=red>{this} gun {mGun} finished testing.</color>");
		mDiary.GunTestedOperations(this);
		CurrentPhase = Phase.TestOperationCompleted;
	}

	public void GunPutOnTable(AssemblyTable at) {
		Debug.Log($"<color=red>{this} gun {mGun} was put on the assembly table. Phase: {CurrentPhase}</color>");
	}

	public void StartReconfiguration() {
		Debug.Log($"<color=red>{this} gun {mGun} Start Reconfiguration. Phase: {CurrentPhase}.</color>");
		CurrentPhase = Phase.Configuration;
	}

	public void GunStartDisassembly() {
		Debug.Log($"<color=red>{this} {mGun} start disassembly</color>");
		CurrentPhase = Phase.Disassembly;
	}

	/// <summary>
	/// Starts a subconfiguration swap. Every attachment goes into inventory, the target index and
	/// swap variant are recorded, and disassembly begins. GunDisassembled then sees
	/// SubconfigToSwapTo set and routes to DumpToConfig or RemoveModify instead of Procurement.
	/// </summary>
	public void GunConfigurationChange(TemplGun.ConfigForGun newVariant, TemplGun.ConfigForGun oldVariant) {
		Debug.Log($"<color=red>{this} gun configuration chosen. Old config: {oldVariant} -> New config: {newVariant}.</color>");
		//Store all of current attachments.
		foreach (Port p in mGun.Ports) {
			if (p.AttachedToMe) {
				Inventory.STORE(p.AttachedToMe.PortTemplate);
			}
		}
		//Set parameters for move to the new config
		DesiredSubConfigIndex = newVariant.ID;
		mGun.GunAsessDisassembly(newVariant, oldVariant);
		mGun.SubconfigToSwapTo = newVariant;
		mDiary.GunReConfigured(newVariant, oldVariant);
		GunStartDisassembly();
	}

	/// <summary>
	/// Acts only in the Disassembly phase, so a repeated or late call changes nothing.
	/// </summary>
	public void GunDisassembled() {
		Debug.Log($"<color=red>{this} {mGun} was disassembled. Needs to swap config: {mGun.SubconfigToSwapTo != null}.</color>");
		if (currentPhase == Phase.Disassembly) {
			mDiary.GunDisassembled();

			if (mGun.SubconfigToSwapTo != null) {
				// ok we need to clean up it's parts
				if (mGun.NeedToDumpParts.Count > 0) {
					CurrentPhase = Phase.DumpToConfig;
				} else {
					CurrentPhase = Phase.RemoveModify;
				}
			} else {
				CurrentPhase = Phase.Procurement;
			}
		}
	}

	public void GunDumpedToConfig() {
		if (currentPhase == Phase.DumpToConfig) {
			Debug.Log($"<color=red>{this} unnecessary parts removed from: {mGun}.</color>");
			CurrentPhase = Phase.RemoveModify;
		}
	}

	/// <summary>
	/// Runs after RemoveModify. It applies the stored variant and clears it, so later disassemblies
	/// go straight to Procurement, then shows the task window. Without a stored variant it logs and
	/// still moves to Procurement.
	/// </summary>
	public void GunReconfigured() {
		if (mGun.SubconfigToSwapTo == null) {
			Debug.LogError(
				$"<color=red>{this} can't reconfigure without subconfig to swap to!</color>");
			CurrentPhase = Phase.Procurement;
			return;
		}

		Debug.Log(
			$"<color=red>{this} changed configuration of: {mGun} to: {mGun.SubconfigToSwapTo.ID}.</color>");
		mGun.SetToConfiguration(mGun.SubconfigToSwapTo.ID, true);
		mGun.SubconfigToSwapTo = null;

		CurrentPhase = Phase.Procurement;
		ManageEvents.ShowCurrentQuestTasksWindow.Invoke(CURRENT_QUEST);
	}

	/// <summary>
	/// Procurement, Maintenance and Assembly form a chain in which each handler acts only in its
	/// own phase, so the calls must arrive in that order.
	/// </summary>
	public void GunPartsProcured() {
		if (currentPhase == Phase.Procurement) {
			Debug.Log($"<color=red>{this} all parts for {mGun} procured.</color>");
			CurrentPhase = Phase.Maintenance;
			mDiary.GunPartsProcured();
		}
	}

	public void GunMaintenanceDone() {
		if (currentPhase == Phase.Maintenance) {
			Debug.Log($"<color=red>{this} maintenance of {mGun} is done.</color>");
			CurrentPhase = Phase.Assembly;
			mDiary.GunMaintenanceDone();
		}
	}

	public void GunAssembled() {
		if (currentPhase == Phase.Assembly) {
			Debug.Log($"<color=red>{this} assembly of {mGun} finished.</color>");
			CurrentPhase = Phase.AssemblyComplete;
			mDiary.GunAssembled();
		}
	}

	public void GunCustomizationStarted() {
		// Starts only while CustomizationProgress is below 1, that is while a requirement is
		// uninstalled or an unwanted extra sits on a client gun.
		if (CustomizationProgress < 1f) {
			Debug.Log($"<color=red>{this} gun {mGun} customization started.</color>");
			CurrentPhase = Phase.Customization;
		}
	}

	public void GunFullyCustomized() {
		if (currentPhase == Phase.Customization) {
			Debug.Log($"<color=red>{this} gun {mGun} fully customized.</color>");
			CurrentPhase = Phase.CustomizationComplete;
			mDiary.GunCustomized(RequiredAttachments);
		}
	}

	/// <summary>
	/// Unlike customization, the start and finish of painting are not guarded by phase or progress.
	/// </summary>
	public void GunPaintingStarted() {
		Debug.Log($"<color=red>{this} gun {mGun} customization started.</color>");
		CurrentPhase = Phase.CustomPainting;
	}

	public void GunPainted() {
		Debug.Log($"<color=red>{this} gun {mGun} fully customized.</color>");
		CurrentPhase = Phase.CustomPaintingComplete;
		mDiary.GunPainted();
	}

	public void RetryCarryback() {
		Debug.Log($"<color=red>{this} retry carryback decision.</color>");
	}

	public void GunFieldTested() {
		mDiary.GunFieldTested();
	}

	/// <summary>
	/// Sets Ending while the quest is still current, so listeners to the phase event can read it,
	/// then clears CURRENT_QUEST, which raises QuestChangedEvent with null.
	/// </summary>
	public void GunPutIntoCase() {
		Debug.Log($"<color=red>{this} gun {mGun} put back into case.</color>");
		ManageEvents.InteractionLockEvent.Invoke(null);
		ManageEvents.CaseShippedEvent.Invoke(mGun);
		Player.INSTANCE.SetNotification(PcNotificationType.finishedQuest);
		CurrentPhase = Phase.Ending;
		CURRENT_QUEST = null;
	}

	public void PutIntoPickup() {
		Debug.Log($"<color=red>{this} gun {mGun} in pickup.</color>");
		CurrentPhase = Phase.CarryField;
	}

	/// <summary>
	/// Only checks and logs the first pick; the phase list is not stored.
	/// </summary>
	public void UserOpenEndedPhasePicked(List<Phase> newPhases) {
		if (newPhases.Count < 1) {
			Debug.LogError("UserOpenEndedPhasesPicked has empty phase list!");
			return;
		}
		Debug.Log(
			$"<color=red>{this} user picked open ended phase, chose: {newPhases[0]}.</color>");
	}

	public void EndWorkingOnGun() {
		Debug.Log(
			$"<color=red>No more work on gun {mGun} is required.</color>");
		// Changes only the displayed phase; CurrentPhase stays as it is and no event fires.
		PhaseToDisplay = Phase.Ending;
	}

	public void ResetPhase() {
		CurrentPhase = Phase.NONE;
	}

	/// <summary>
	/// Refuses, returning false, while another quest is current.
	/// </summary>
	public static bool ACTIVATE_QUEST(Quest q) {
		if (CURRENT_QUEST != null) return false;
		CURRENT_QUEST = q;
		return true;
	}

	/// <summary>
	/// Numbers quests in order of acceptance: the quest takes the current QUEST_ID, then the
	/// counter moves on.
	/// </summary>
	public static void TAKE_QUEST(Quest quest, ItemGunCase gunCase, bool isActive = true) {
		quest.QuestID = QUEST_ID;
		QUEST_ID++;
		SET_QUEST(quest, gunCase, isActive);

		Internetz.INSTANCE.OnCaseSpawned.Invoke(quest);
	}

	public void SetQuestOwner(bool player) {
		IsOwnedGun = player;
	}

	/// <summary>
	/// Links quest, case and gun in both directions, parents the quest under the player, then
	/// passes the quest to the gun's SetSubconfig.
	/// </summary>
	public static void SET_QUEST(Quest quest, ItemGunCase gunCase, bool addActive = true) {
		if (addActive) {
			ACTIVE_QUESTS.Add(quest);
		}
		else {
			OWNED_QUESTS.Add(quest);
		}
		gunCase.mGun.mQuest = quest;
		gunCase.mQuest = quest;
		quest.mCase = gunCase;
		quest.transform.SetParent(Player.INSTANCE.transform);
		gunCase.mGun.SetSubconfig(quest);
	}

	public static void SET_QUEST_FINISHED(Quest quest) {
		FINISHED_QUESTS.Add(quest);
		quest.transform.SetParent(Player.INSTANCE.transform);
		quest.gameObject.SetActive(false);
	}

	/// <summary>
	/// Relinks quest, case and gun like SET_QUEST, but adds the quest to no list and skips
	/// SetSubconfig.
	/// </summary>
	public static void RESTORE_QUEST(Quest quest, ItemGunCase gunCase) {
		gunCase.mGun.mQuest = quest;
		gunCase.mQuest = quest;
		quest.mCase = gunCase;
		quest.transform.SetParent(Player.INSTANCE.transform);
	}

	/// <summary>
	/// Moves a quest between ACTIVE_QUESTS and OWNED_QUESTS; a request that matches its current
	/// membership does nothing.
	/// </summary>
	public static void SET_ACTIVE(Quest quest, bool active) {
		if (active && !ACTIVE_QUESTS.Contains(quest)) {
			ACTIVE_QUESTS.Add(quest);
			if (OWNED_QUESTS.Contains(quest)) {
				OWNED_QUESTS.Remove(quest);
			}
		}
		else if (!active && ACTIVE_QUESTS.Contains(quest)) {
			ACTIVE_QUESTS.Remove(quest);
			if (!OWNED_QUESTS.Contains(quest)) {
				OWNED_QUESTS.Add(quest);
			}
		}
	}

	public static void CLEAR_ACTIVE_QUESTS() {
		// Walks backwards because DestroyImmediate runs OnDestroy at once, and OnDestroy removes
		// the quest from ACTIVE_QUESTS; a forward loop would skip entries as indices shift.
		for (int i = ACTIVE_QUESTS.Count - 1; i >= 0; i--) {
			DestroyImmediate(ACTIVE_QUESTS[i].gameObject);
		}
		ACTIVE_QUESTS.Clear();
	}

	/// <summary>
	/// Picks the first active quest that is unpaused, not player-owned and already in a phase. Does
	/// nothing if a quest is already current or none qualifies.
	/// </summary>
	public static void TRY_TO_SET_CURRENT_QUEST_FOR_SAFETY() {
		if (CURRENT_QUEST != null) return;
		for (int i = 0; i < ACTIVE_QUESTS.Count; i++) {
			if (!ACTIVE_QUESTS[i].IsPaused && !ACTIVE_QUESTS[i].IsOwnedGun && ACTIVE_QUESTS[i].currentPhase != Phase.NONE) {
				CURRENT_QUEST = ACTIVE_QUESTS[i];
				break;
			}
		}
	}

	public float GetPhaseStatus() {
		return GetPhaseStatus(CurrentPhase);
	}

	/// <summary>
	/// Phases without a progress source, such as Maintenance or Configuration, report 0.
	/// </summary>
	public float GetPhaseStatus(Phase p) {
		switch (p) {
			case Phase.TestOperation:
				return mGun.TestingProgress();
			case Phase.Disassembly:
				return mGun.DisassemblyProgress();
			case Phase.Inspection:
				return mGun.InspectionProgress(0);
			case Phase.DumpToConfig:
				return mGun.ConfigurationDumpingProgress();
			case Phase.Procurement:
				return mGun.ProcurementProgress();
			case Phase.Assembly:
				return mGun.AssemblyProgress();
			case Phase.Customization:
				return CustomizationProgress;
		}
		return 0f;
	}

	public float CustomizationProgress {
		get {
			// Copy of the installed attachments. Each installed requirement removes its match, so
			// anything left over is an extra that no requirement names.
			List<AtTemplate> actalCfg = new List<AtTemplate>(mGun.AtConfiguration);
			int customizationCount = RequiredAttachments.Count;
			int tempInstalledCount = 0;
			foreach (AttachmentFeature attachmentFeature in RequiredAttachments) {
				if (attachmentFeature.IsInstalled) {
					tempInstalledCount++;
					if (attachmentFeature.RequiredAttachment != AtTemplate.None) {
						actalCfg.Remove(attachmentFeature.RequiredAttachment);
					}
				}
			}

			// A client gun carrying extras with every requirement met gets one more step in the
			// denominator, which keeps progress below 1. Example: 3 of 3 installed plus one extra
			// gives 3 / 4 = 0.75.
			if (customizationCount == tempInstalledCount && actalCfg.Count > 0 && !IsOwnedGun) {
				customizationCount++;
			}

			// The cast makes the division floating point; integer division would give only 0 or 1.
			return (float) tempInstalledCount / customizationCount;
		}
	}

	/// <summary>
	/// Reads each AttachmentFeature's own IsInstalled flag, not the gun's attachment list; true
	/// when there are no requirements.
	/// </summary>
	public bool IsGunCustomized {
		get {
			for (int i = 0; i < RequiredAttachments.Count; i++) {
				if (!RequiredAttachments[i].IsInstalled) return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Builds a phase-to-status table from the live gun. Client guns get each required phase as
	/// Done or Required, with TestOperation and CarryField always present. Carryback is added only
	/// when no entry is Required.
	/// </summary>
	public Dictionary<Phase, PhaseStatus> GetProgress() {
		Debug.Log($"Get Progress for {this}");
		Dictionary<Phase, PhaseStatus> progress = new Dictionary<Phase, PhaseStatus>();
		// Owned guns get Disassembly when it was required, and every optional phase once the gun
		// works; a broken owned gun offers no optional work.
		if (IsOwnedGun) {
			if (requiredPhases.Contains(Phase.Disassembly)) {
				if (mGun.IsFunctional) {
					progress.Add(Phase.Disassembly, PhaseStatus.Done);
				}
				else {
					progress.Add(Phase.Disassembly, PhaseStatus.Required);
				}
			}

			if (mGun.IsFunctional) {
				progress.Add(Phase.Configuration, PhaseStatus.Optional);
				progress.Add(Phase.CustomPainting, PhaseStatus.Optional);
				progress.Add(Phase.Customization, PhaseStatus.Optional);
				progress.Add(Phase.TestOperation, PhaseStatus.Optional);
				progress.Add(Phase.CarryField, PhaseStatus.Optional);
				progress.Add(Phase.Carryback, PhaseStatus.Optional);
			}
		}
		else {
			if (requiredPhases.Contains(Phase.Configuration)) {
				progress.Add(Phase.Configuration, StatusFor(IsCorrectSubconfig));
			}

			if (requiredPhases.Contains(Phase.Disassembly)) {
				progress.Add(Phase.Disassembly, StatusFor(mGun.IsFunctional));
			}

			if (requiredPhases.Contains(Phase.CustomPainting)) {
				progress.Add(Phase.CustomPainting, StatusFor(IsGunPaintedForQuest()));
			}

			if (requiredPhases.Contains(Phase.Customization)) {
				progress.Add(Phase.Customization, StatusFor(IsGunCustomizedForQuest()));
			}

			if (RequireWorkshopTesting) {
				progress.Add(Phase.TestOperation, StatusFor(mGun.TestingProgress() == 1f));
			}
			else {
				progress.Add(Phase.TestOperation, PhaseStatus.Optional);
			}


			if (RequirePoints > 0) {
				progress.Add(Phase.CarryField, StatusFor(FieldTestProgress() == 1f));
			}
			else {
				progress.Add(Phase.CarryField, PhaseStatus.Optional);
			}

			// ContainsValue scans all entries, so Carryback appears only once every listed phase
			// is done or optional.
			if (!progress.ContainsValue(PhaseStatus.Required)) {
				progress.Add(Phase.Carryback, PhaseStatus.Optional);
			}
		}

		return progress;
	}

	/// <summary>
	/// Makes the same choices as GetProgress, but each entry keeps its mandatory flag and its done
	/// state apart, so a finished required phase stays Required with IsDone true.
	/// </summary>
	public void SetQuestPhasesStatus() {
		questPhasesStatus = new List<QuestPhaseStatus>();
		if (IsOwnedGun) {
			if (requiredPhases.Contains(Phase.Disassembly)) {
				questPhasesStatus.Add(new QuestPhaseStatus(Phase.Disassembly, PhaseStatus.Required, mGun.IsFunctional));
			}

			if (mGun.IsFunctional) {
				questPhasesStatus.Add(new QuestPhaseStatus(Phase.Configuration, PhaseStatus.Optional, false));
				questPhasesStatus.Add(new QuestPhaseStatus(Phase.CustomPainting, PhaseStatus.Optional, false));
				questPhasesStatus.Add(new QuestPhaseStatus(Phase.Customization, PhaseStatus.Optional, false));
				questPhasesStatus.Add(new QuestPhaseStatus(Phase.TestOperation, PhaseStatus.Optional, false));
				questPhasesStatus.Add(new QuestPhaseStatus(Phase.CarryField, PhaseStatus.Optional, false));
				questPhasesStatus.Add(new QuestPhaseStatus(Phase.Carryback, PhaseStatus.Optional, false));
			}
		}
		else {
			if (requiredPhases.Contains(Phase.Configuration)) {
				questPhasesStatus.Add(new QuestPhaseStatus(Phase.Configuration, PhaseStatus.Required,
					IsCorrectSubconfig));
			}

			if (requiredPhases.Contains(Phase.Disassembly)) {
				questPhasesStatus.Add(new QuestPhaseStatus(Phase.Disassembly, PhaseStatus.Required,
					mGun.IsFunctional));
			}

			if (requiredPhases.Contains(Phase.CustomPainting)) {
				questPhasesStatus.Add(new QuestPhaseStatus(Phase.CustomPainting, PhaseStatus.Required,
					IsGunPaintedForQuest()));
			}

			if (requiredPhases.Contains(Phase.Customization)) {
				questPhasesStatus.Add(new QuestPhaseStatus(Phase.Customization, PhaseStatus.Required,
					IsGunCustomizedForQuest()));
			}

			if (RequireWorkshopTesting) {
				questPhasesStatus.Add(new QuestPhaseStatus(Phase.TestOperation, PhaseStatus.Required,
					mGun.TestingProgress() == 1f));
			}
			else {
				questPhasesStatus.Add(new QuestPhaseStatus(Phase.TestOperation, PhaseStatus.Optional,
					mGun.TestingProgress() == 1f));
			}

			if (RequirePoints > 0) {
				questPhasesStatus.Add(
					new QuestPhaseStatus(Phase.CarryField, PhaseStatus.Required, FieldTestProgress() == 1f));
			}
			else {
				questPhasesStatus.Add(
					new QuestPhaseStatus(Phase.CarryField, PhaseStatus.Optional, FieldTestProgress() == 1f));
			}

			// Carryback is offered once no required phase is left undone.
			if (!ContainsRequiredPhase(questPhasesStatus)) {
				questPhasesStatus.Add(new QuestPhaseStatus(Phase.Carryback, PhaseStatus.Optional, false));
			}
		}
	}

	private bool ContainsRequiredPhase(List<QuestPhaseStatus> status) {
		for (int i = 0; i < status.Count; i++) {
			if (status[i].Status == PhaseStatus.Required && !status[i].IsDone) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Maps a check to Done or Required, never to Optional.
	/// </summary>
	private PhaseStatus StatusFor(bool isDone) {
		if (isDone) {
			return PhaseStatus.Done;
		}
		return PhaseStatus.Required;
	}

	/// <summary>
	/// Locks interactions to this quest's case, or only warns when there is no case.
	/// </summary>
	public void LockInteractionsOnCase() {
		if (mCase) {
			ManageEvents.InteractionLockEvent.Invoke(mCase);
		}
		else {
			Debug.LogWarning("Can't lock interactions to " + name + " case as there's no case!");
		}
	}

	/// <summary>
	/// Writes the fields directly, so no phase event fires, and the diary and phase lists are the
	/// saved objects themselves.
	/// </summary>
	public void RestoreDataFromSave(SaveGunContainer save) {
		Debug.Log($"quest restored from save: {save.questObjectName}, was active: {save.wasActiveAtSave}, " +
		          $"phase: {save.phase}.");

		/**
		 * Load data directly into quest
		 */
		IsPaused = save.isPaused;
		IsOwnedGun = save.isGunOwned;
		IsGunSold = save.isGunSold;
		requiresCompleteDisassembly = save.requiresCompleteDisassembly;
		currentPhase = save.phase;
		PhaseToDisplay = save.phase;
		requiredPhases = save.requiredPhases;
		questPhasesStatus = save.questPhasesStatus;
		diary = save.diary;
		name = save.questObjectName;
		localizationKeyTitle = save.localizationKeyTitle;
		localizationKeyDescription = save.localizationKeyDescription;
		localizationKeyCongratsMail = save.localizationKeyCongratsMail;
		QuestClient = new Client(save.QuestGiverName, save.QuestGiverSurname, save.QuestGiverMail);
		GunBuyer = save.gunBuyer;
		mQuestID = save.questID;
		// Example: loading quest number 7 while QUEST_ID is 3 raises the counter to 8, so the next
		// TAKE_QUEST cannot reuse 7.
		QuestID = save.questNumber;
		if (QuestID >= QUEST_ID) {
			QUEST_ID = QuestID + 1;
		}
		PartsBudget = save.partsBudget;
		PartsBudgetUsed = save.partsBudgetUsed;
		Reward = save.reward;
		MoneySpent = save.moneySpent;
		XPReward = save.xpReward;
		RequiredAttachments = save.requiredAttachments;
		RequiredSubstances = save.requiredSubstances;
		RequiredPainting = save.requiredPainting;
		//Initial parts state
		if (save.partsInitialQualityDamaged != null &&
		    save.partsInitialQualityRusted != null &&
		    save.partsInitialQualityDirty != null &&
		    save.partsInitialQualityMissing != null) {
			// Part statuses and initial quality are rebuilt only when all four saved quality
			// containers exist; otherwise the current values stay.
			List<Template> gunParts = GunPartsTemplates(save.gunID);

			// Zip pairs items by position, and the filtered templates come in the prefab's part
			// order, so values match only if the keys were saved in that order. Surplus items on
			// either side are dropped, and ToDictionary needs each matched template to be
			// distinct.
			PartStatuses = GunPartsTemplates(gunParts, save.partStatusesKeys)
				.Zip(save.partStatusesValues, (k, v) => new {k, v})
				.ToDictionary(x => x.k, x => x.v);

			PartsInitialQuality.DamagedParts = new PartsQualContainer(GunPartsTemplates(gunParts,
				save.partsInitialQualityDamaged.affectedPartsID),
				save.partsInitialQualityDamaged.affectedPartsAmount);

			PartsInitialQuality.RustedParts = new PartsQualContainer(GunPartsTemplates(gunParts, 
				save.partsInitialQualityRusted.affectedPartsID),
				save.partsInitialQualityRusted.affectedPartsAmount);

			PartsInitialQuality.DirtyParts = new PartsQualContainer(GunPartsTemplates(gunParts, 
				save.partsInitialQualityDirty.affectedPartsID),
				save.partsInitialQualityDirty.affectedPartsAmount);

			PartsInitialQuality.MissingParts = new PartsQualContainer(GunPartsTemplates(gunParts, 
				save.partsInitialQualityMissing.affectedPartsID),
				save.partsInitialQualityMissing.affectedPartsAmount);
		}

		localizationKeyGunName = save.localizationKeyGunName;
		GunID = save.gunID;
		SubConfigIndex = save.subConfigIndex;
		DesiredSubConfigIndex = save.desiredSubConfigIndex;
		DesiredSurface = save.desiredSurface;
		RequiredSkills = save.requiredSkills;
		RequireWorkshopTesting = save.requireWorkshopTest;
		RequirePoints = save.requirePoints;
		PointsFromShooting = save.pointsFromShooting;
	}

	/// <summary>
	/// Gathers the part templates of every catalog gun whose GunID matches, reading the gun
	/// configuration of its case prefab; an unknown ID yields an empty list.
	/// </summary>
	private List<Template> GunPartsTemplates(string gunID) {
		List<Template> gunPartsTemplates = new List<Template>();
		for (int i = 0; i < DeliveryService.INSTANCE.AllGuns.Count; i++) {
			if (DeliveryService.INSTANCE.AllGuns[i].GunID == gunID) {
				List<Part> gunConfigParts = DeliveryService.INSTANCE.AllGuns[i].Prefab.GetComponent<ItemGunCase>().mGun.Configuration;
				if (gunConfigParts != null &&
				    gunConfigParts.Count > 0) {
					for (int j = 0; j < gunConfigParts.Count; j++) {
						gunPartsTemplates.Add(gunConfigParts[j].mTemplate);
					}
				}
			}
		}
		return gunPartsTemplates;
	}

	/// <summary>
	/// Keeps catalog order and filters by PartID membership, so a duplicate ID in the request list
	/// adds nothing extra.
	/// </summary>
	private List<Template> GunPartsTemplates(List<Template> allPartsTemplates, List<string> partsRequiredIDs) {
		List<Template> gunPartsTemplates = new List<Template>();
		for (int j = 0; j < allPartsTemplates.Count; j++) {
			if (partsRequiredIDs.Contains(allPartsTemplates[j].PartID)) {
				gunPartsTemplates.Add(allPartsTemplates[j]);
			}
		}
		return gunPartsTemplates;
	}

	/// <summary>
	/// Expects a case and a gun. Clears the gun's workspace, resets the case on the shipping table,
	/// drops the quest from CURRENT_QUEST, then autosaves.
	/// </summary>
	public static void PAUSE_QUEST(Quest quest) {
		quest.IsPaused = true;
		quest.mCase.OnQuestPause(true);
		if (quest.mGun.CurrentWorkspace) {
			quest.mGun.CurrentWorkspace.Clear();
		}
		ShippingTable.INSTANCE.ResetGuncase(quest.mGun, false);

		if (CURRENT_QUEST == quest) {
			CURRENT_QUEST = null;
		}

		SaveLoadManager.INSTANCE.AutoSave();
	}

	public static void RESTORE_QUEST(Quest quest) {
		// Only a quest that has begun a phase and has required phases becomes current, and it
		// replaces any quest already in the slot.
		if (quest.currentPhase != Phase.NONE && quest.RequiredPhases.Count > 0) {
			CURRENT_QUEST = quest;
		}
		quest.IsPaused = false;
		quest.mCase.OnQuestPause(false);

		if (quest.mGun.CurrentWorkspace) {
			quest.mGun.CurrentWorkspace.SetupGun(quest.mGun);
		}
		ShippingTable.INSTANCE.SetGunCase(quest.mCase);

		SaveLoadManager.INSTANCE.AutoSave();
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, so OnDestroy has not run yet. The explicit
	/// CURRENT_QUEST check clears the slot now and raises its event.
	/// </summary>
	public static void CANCEL_QUEST(Quest quest) {
		ACTIVE_QUESTS.Remove(quest);
		if (quest.mGun.CurrentWorkspace) {
			quest.mGun.CurrentWorkspace.Clear();
		}
		quest.mCase.DestroyGun();
		Destroy(quest.gameObject);
		if (CURRENT_QUEST == quest) {
			CURRENT_QUEST = null;
		}
		Player.INSTANCE.OnQuestCancelled(quest);
		SteamManager.STATS.QuestsCancelled.Increment(1);
		SaveLoadManager.INSTANCE.AutoSave();
		Resources.UnloadUnusedAssets();
	}

	public static void DESTROY_ALL_QUESTS() {
		DESTROY_QUESTS(ACTIVE_QUESTS);
		DESTROY_QUESTS(OWNED_QUESTS);
		DESTROY_QUESTS(FINISHED_QUESTS);
		CURRENT_QUEST = null;
	}

	/// <summary>
	/// Destroy is deferred, so OnDestroy does not change the list during this forward loop; the
	/// list is cleared afterwards. Part meshes are destroyed apart from the gun object.
	/// </summary>
	private static void DESTROY_QUESTS (List<Quest> quests) {
		for (int i = 0; i < quests.Count; i ++){
			if (quests[i].mGun != null) {
				foreach (Part part in quests[i].mGun.Configuration) {
					Destroy(part.mMesh.gameObject);
				}
				Destroy(quests[i].mGun.gameObject);
			}
			Destroy(quests[i].gameObject);
		}
		quests.Clear();
	}

	public static void DEV_SHELVE_CURRENT() {
		CURRENT_QUEST = null;
	}

	public static void DEV_UNSHELVE(Gun g) {
		CURRENT_QUEST = g.mQuest;
		if (g.CurrentWorkspace) {
			g.CurrentWorkspace.Restore(g);
		}
	}

	/// <summary>
	/// Freezes the gun and clears its workspace but leaves CurrentPhase unchanged; only the
	/// broadcast AssemblyPhaseEvent reports Shelved.
	/// </summary>
	public static void SHELVE_QUEST(Quest q) {
		Debug.Log($"Shelving quest {q}, gun is owned: {q.IsOwnedGun}");
		ManageEvents.InteractionLockEvent.Invoke(null);
		q.mGun.Freeze();

		if (q == CURRENT_QUEST) {
			CURRENT_QUEST = null;
		}

		if (q.mGun.CurrentWorkspace) {
			q.mGun.CurrentWorkspace.Clear();
		}
		ManageEvents.AssemblyPhaseEvent.Invoke(Phase.Shelved);
	}

	/// <summary>
	/// Returns null for any phase other than the five listed. QuestTaskData calls it only for those
	/// phases, and ProcurementData calls it while PhaseToDisplay is Procurement to get the
	/// put-in-table task.
	/// </summary>
	public UserInterface.QuestTaskDisplayData AssemblyTableTaskData {
		get {
			switch (PhaseToDisplay) {
				case Phase.Disassembly:
					return new UserInterface.QuestTaskDisplayData(
						new LocalizeConfig("PhaseData/PHASE_QUEST_DISASSEMBLY"),
						new LocalizeConfig("PhaseData/PHASE_QUEST_DISASSEMBLY_DESCRIPTION"));
				case Phase.Assembly:
					return new UserInterface.QuestTaskDisplayData(
						new LocalizeConfig("PhaseData/PHASE_QUEST_ASSEMBLY"),
						new LocalizeConfig("PhaseData/PHASE_QUEST_ASSEMBLY_DESCRIPTION"));
				case Phase.Maintenance:
					return new UserInterface.QuestTaskDisplayData(
						new LocalizeConfig("PhaseData/PHASE_QUEST_OIL"),
						new LocalizeConfig("PhaseData/PHASE_QUEST_OIL_DESCRIPTION"));
				case Phase.Procurement:
					return new UserInterface.QuestTaskDisplayData(
						new LocalizeConfig("PhaseData/PHASE_QUEST_PUT_IN_TABLE"),
						new LocalizeConfig("PhaseData/PHASE_QUEST_PUT_IN_TABLE_DESCRIPTION"));
				case Phase.DumpToConfig:
					return new UserInterface.QuestTaskDisplayData(
						new LocalizeConfig("PhaseData/PHASE_QUEST_REMOVE_PARTS"),
						new LocalizeConfig("PhaseData/PHASE_QUEST_REMOVE_PARTS_DESCRIPTION"));
			}
			return null;
		}
	}

	/// <summary>
	/// Fixed task texts for single workspaces, built fresh on every read.
	/// </summary>
	public UserInterface.QuestTaskDisplayData CleaningTableTaskData {
		get {
			return new UserInterface.QuestTaskDisplayData(
				new LocalizeConfig("PhaseData/PHASE_QUEST_CLEAN"),
				new LocalizeConfig("PhaseData/PHASE_QUEST_CLEAN_DESCRIPTION"));
		}
	}

	public UserInterface.QuestTaskDisplayData SandblastingTaskData {
		get {
			return new UserInterface.QuestTaskDisplayData(
				new LocalizeConfig("PhaseData/PHASE_QUEST_SAND"),
				new LocalizeConfig("PhaseData/PHASE_QUEST_SAND_DESCRIPTION"));
		}
	}

	public UserInterface.QuestTaskDisplayData OxidationBathTaskData {
		get {
			return new UserInterface.QuestTaskDisplayData(
				new LocalizeConfig("PhaseData/PHASE_QUEST_OXIDIZE"),
				new LocalizeConfig("PhaseData/PHASE_QUEST_OXIDIZE_DESCRIPTION"));
		}
	}

	public UserInterface.QuestTaskDisplayData WoodFinishTaskData {
		get {
			return new UserInterface.QuestTaskDisplayData(
				new LocalizeConfig("PhaseData/PHASE_QUEST_FINISH_WOOD"),
				new LocalizeConfig("PhaseData/PHASE_QUEST_FINISH_WOOD_DESCRIPTION"));
		}
	}

	public UserInterface.QuestTaskDisplayData WoodCustomMakeData {
		get {
			return new UserInterface.QuestTaskDisplayData(
				new LocalizeConfig("PhaseData/PHASE_QUEST_CUSTOM_WOOD"),
				new LocalizeConfig("PhaseData/PHASE_QUEST_CUSTOM_WOOD_DESCRIPTION"));
		}
	}

	public UserInterface.QuestTaskDisplayData CleanRustedWoodTaskData {
		get {
			return new UserInterface.QuestTaskDisplayData(
				new LocalizeConfig("PhaseData/PHASE_QUEST_CLEAN_RUSTED_WOOD"),
				new LocalizeConfig("PhaseData/PHASE_QUEST_CLEAN_RUSTED_WOOD_DESCRIPTION"));
		}
	}

	public UserInterface.QuestTaskDisplayData PutPaintRemoverOnRustedWoodTaskData {
		get {
			return new UserInterface.QuestTaskDisplayData(
				new LocalizeConfig("PhaseData/PHASE_QUEST_PUT_PAINT_REMOVER"),
				new LocalizeConfig("PhaseData/PHASE_QUEST_PUT_PAINT_REMOVER_DESCRIPTION"));
		}
	}

	/// <summary>
	/// The displayed phase counts as finished when nothing is under way or a stage has just
	/// completed; QuestTaskData uses this for owned guns.
	/// </summary>
	private bool IsWorkCompleted =>
		PhaseToDisplay == Phase.NONE ||
		PhaseToDisplay == Phase.AssemblyComplete ||
		PhaseToDisplay == Phase.CustomizationComplete ||
		PhaseToDisplay == Phase.CustomPaintingComplete ||
		PhaseToDisplay == Phase.TestOperationCompleted ||
		PhaseToDisplay == Phase.FieldTestCompleted;

	/// <summary>
	/// Builds the Procurement task list together with a parallel list of workspaces to pin, one
	/// check per kind of pending part work. A workspace can appear more than once when two checks
	/// share it.
	/// </summary>
	private List<UserInterface.QuestTaskDisplayData> ProcurementData(ref List<IClickable> requiredWorkspaces) {
		requiredWorkspaces.Clear();
		List<UserInterface.QuestTaskDisplayData> questTaskDataData = new List<UserInterface.QuestTaskDisplayData>();
		if (GunManager.INSTANCE.AreDirtyParts(mGun)) {
			questTaskDataData.Add(CleaningTableTaskData);
			requiredWorkspaces.Add(Cleaning.INSTANCE);
		}
		if (GunManager.INSTANCE.AreRustedMetalParts(mGun)) {
			questTaskDataData.Add(SandblastingTaskData);
			requiredWorkspaces.Add(Sandblasting.INSTANCE);
		}
		if (GunManager.INSTANCE.AreRustedWoodenParts(mGun)) {
			questTaskDataData.Add(CleanRustedWoodTaskData);
			requiredWorkspaces.Add(WoodFinishTable.INSTANCE);
		}
		if (GunManager.INSTANCE.ArePartsToOxidize(mGun)) {
			questTaskDataData.Add(OxidationBathTaskData);
			requiredWorkspaces.Add(OxidationBath.INSTANCE);
		}
		// CNC tasks appear only after the player unlocks the machine, and the text switches to
		// collecting once a created part is ready.
		if (Player.INSTANCE.IsCNCUnlocked && GunManager.INSTANCE.ArePartsToCreateInCNC(mGun)) {
			if (CNCOps.INSTANCE.IsPartReady(MachineWorkMode.create)) {
				questTaskDataData.Add(
					new UserInterface.QuestTaskDisplayData(
						new LocalizeConfig("PhaseData/PHASE_QUEST_COLLECT_CREATED_CNC"), null));
			} else {
				questTaskDataData.Add(
					new UserInterface.QuestTaskDisplayData(
						new LocalizeConfig("PhaseData/PHASE_QUEST_CREATE_CNC"), null));
			}
			requiredWorkspaces.Add(CNCOps.INSTANCE);
		}
		if (GunManager.INSTANCE.ArePartsToFixOrModifyInLathe(mGun)) {
			// The lathe check runs without an unlock test, and its text switches to collecting
			// once a fixed part is ready.
			if (LatheOps.INSTANCE.IsPartReady(MachineWorkMode.fix)) {
				questTaskDataData.Add(
					new UserInterface.QuestTaskDisplayData(
						new LocalizeConfig("PhaseData/PHASE_QUEST_COLLECT_FIXED_LATHE"), null));
			} else {
				questTaskDataData.Add(
					new UserInterface.QuestTaskDisplayData(
						new LocalizeConfig("PhaseData/PHASE_QUEST_FIX_LATHE"), null));
			}
			requiredWorkspaces.Add(LatheOps.INSTANCE);
		}

		if (GunManager.INSTANCE.ArePartsToWoodCustomMake(mGun)) {
			questTaskDataData.Add(WoodCustomMakeData);
			requiredWorkspaces.Add(WoodworkingOps.INSTANCE.mWorkspace);
		}
		if (GunManager.INSTANCE.AreDestroyedWoodenParts(mGun)) {
			questTaskDataData.Add(
				new UserInterface.QuestTaskDisplayData(
					new LocalizeConfig("PhaseData/PHASE_QUEST_MAKE_WOODEN_PARTS"), 
					new LocalizeConfig("PhaseData/PHASE_QUEST_MAKE_WOODEN_PARTS_DESCRIPTION")));
			requiredWorkspaces.Add(WoodworkingOps.INSTANCE.mWorkspace);
		}
		if (GunManager.INSTANCE.ArePartsToWoodFinish(mGun)) {
			questTaskDataData.Add(WoodFinishTaskData);
			requiredWorkspaces.Add(WoodFinishTable.INSTANCE);
		}
		//buying what we not have
		if (GunManager.INSTANCE.ArePartsToBuy(mGun)) {
			questTaskDataData.Add(
				new UserInterface.QuestTaskDisplayData(
					new LocalizeConfig("PhaseData/PHASE_QUEST_BUY"),
					new LocalizeConfig("PhaseData/PHASE_QUEST_BUY_DESCRIPTION")));
			requiredWorkspaces.Add(PCTable.INSTANCE);
		}
		//taking bought parts from the box
		if (GunManager.INSTANCE.ArePartsBought(mGun)) {
			questTaskDataData.Add(
				new UserInterface.QuestTaskDisplayData(
					new LocalizeConfig("PhaseData/PHASE_QUEST_TAKE_PARTS"),
					new LocalizeConfig("PhaseData/PHASE_QUEST_TAKE_PARTS_DESCRIPTION")));
			requiredWorkspaces.Add(ShippingTable.INSTANCE.boxWithParts);
		}
		//if there are parts in the inventory we should place them on assembly table
		if (GunManager.INSTANCE.ArePartsInInventory(mGun)) {
			questTaskDataData.Add(AssemblyTableTaskData);
			requiredWorkspaces.Add(AssemblyTable.INSTANCE);
		}
		//oil on the axle part
		if (questTaskDataData.Count == 0) {
			questTaskDataData.Add(
				new UserInterface.QuestTaskDisplayData(
					new LocalizeConfig("PhaseData/PHASE_QUEST_OIL"),
					new LocalizeConfig("PhaseData/PHASE_QUEST_OIL_DESCRIPTION")));
			requiredWorkspaces.Add(AssemblyTable.INSTANCE);
		}

		return questTaskDataData;
	}

	private UserInterface.QuestTaskDisplayData NextPhaseData {
		get {
			// Takes the first Required entry of GetProgress in enumeration order. When there is
			// none, FirstOrDefault gives a default pair whose key is the enum's zero value; phases
			// outside the switch give null.
			KeyValuePair<Phase, PhaseStatus> requiredPhase = GetProgress().FirstOrDefault(a => a.Value == PhaseStatus.Required);
			switch (requiredPhase.Key) {
				case Phase.Configuration:
					return new UserInterface.QuestTaskDisplayData(
						new LocalizeConfig("PhaseData/PHASE_QUEST_CONFIGURATION"),
						new LocalizeConfig("PhaseData/PHASE_QUEST_CONFIGURATION_DESCRIPTION"));
				case Phase.TestOperation:
					return new UserInterface.QuestTaskDisplayData(
						new LocalizeConfig("PhaseData/PHASE_QUEST_TEST_GUN"),
						new LocalizeConfig("PhaseData/PHASE_QUEST_TEST_GUN_DESCRIPTION"));
				case Phase.Disassembly:
					return new UserInterface.QuestTaskDisplayData(
						new LocalizeConfig("PhaseData/PHASE_QUEST_DISASSEMBLY"),
						new LocalizeConfig("PhaseData/PHASE_QUEST_DISASSEMBLY_DESCRIPTION"));
				case Phase.Customization:
					return new UserInterface.QuestTaskDisplayData(
						new LocalizeConfig("PhaseData/PHASE_QUEST_CUSTOMIZE"),
						new LocalizeConfig("PhaseData/PHASE_QUEST_CUSTOMIZE_DESCRIPTION"));
				case Phase.CustomPainting:
					return new UserInterface.QuestTaskDisplayData(
						new LocalizeConfig("PhaseData/PHASE_QUEST_PAINT"),
						new LocalizeConfig("PhaseData/PHASE_QUEST_PAINT_DESCRIPTION"));
				case Phase.CarryField:
					return new UserInterface.QuestTaskDisplayData(
						new LocalizeConfig("PhaseData/PHASE_QUEST_GO_TO_SHOOTING_RANGE"),
						new LocalizeConfig("PhaseData/PHASE_QUEST_GO_TO_SHOOTING_RANGE_DESCRIPTION"));
				case Phase.Carryback:
				case Phase.NONE:
					return new UserInterface.QuestTaskDisplayData(
						new LocalizeConfig("PhaseData/PHASE_QUEST_SEND_TO_CLIENT"),
						new LocalizeConfig("PhaseData/PHASE_QUEST_SEND_TO_CLIENT_DESCRIPTION"));
				default:
					return null;
			}
		}
	}

	/// <summary>
	/// Short untranslated tags. The StringBuilder only satisfies the overload, and its messages are
	/// dropped.
	/// </summary>
	public List<string> QuestTasks() {
		List<string> questTasksList = new List<string>();
		StringBuilder stringBuilder = new StringBuilder();
		if (!IsCorrectSubconfig) {
			questTasksList.Add("Reconfig");
		}
		if (!mGun.IsFunctional) {
			questTasksList.Add("Repair");
		}
		if (!IsGunCustomizedForQuest(ref stringBuilder)) {
			questTasksList.Add("Customize");
		}
		if (!IsGunPaintedForQuest()) {
			questTasksList.Add("Paint");
		}
		return questTasksList;
	}

	/// <summary>
	/// Chooses tasks by one of two paths. A working owned gun with no stage under way gets a fixed
	/// menu of optional work; every other case follows PhaseToDisplay. Each task adds its workspace
	/// for pins.
	/// </summary>
	public List<UserInterface.QuestTaskDisplayData> QuestTaskData() {
		List<UserInterface.QuestTaskDisplayData> questTaskDataData = new List<UserInterface.QuestTaskDisplayData>();
		List<IClickable> requiredWorkspaces = new List<IClickable>();
		if (IsOwnedGun && mGun.IsFunctional && IsWorkCompleted) {
			if (IsGunSold) {
				questTaskDataData.Add(new UserInterface.QuestTaskDisplayData(new LocalizeConfig("PhaseData/PHASE_QUEST_SEND_TO_BUYER"), new LocalizeConfig("PhaseData/PHASE_QUEST_SEND_TO_BUYER_DESCRIPTION")));
				requiredWorkspaces.Add(ShippingTable.INSTANCE);
			}
			else {
				questTaskDataData.Add(new UserInterface.QuestTaskDisplayData(new LocalizeConfig("PhaseData/PHASE_QUEST_CONFIGURATION"), new LocalizeConfig("PhaseData/PHASE_QUEST_CUSTOM_CONFIGURATION_DESCRIPTION")));
				requiredWorkspaces.Add(AssemblyTable.INSTANCE);
				// Customization is offered only for guns that have attachment ports.
				if (mGun.Ports.Count > 0) {
					questTaskDataData.Add(new UserInterface.QuestTaskDisplayData(new LocalizeConfig("PhaseData/PHASE_QUEST_CUSTOMIZE"), new LocalizeConfig("PhaseData/PHASE_QUEST_CUSTOMIZE_DESCRIPTION")));
					requiredWorkspaces.Add(CustomizationTable.INSTANCE);
				}
				questTaskDataData.Add(new UserInterface.QuestTaskDisplayData(new LocalizeConfig("PhaseData/PHASE_QUEST_PAINT"), new LocalizeConfig("PhaseData/PHASE_QUEST_PAINT_DESCRIPTION")));
				questTaskDataData.Add(new UserInterface.QuestTaskDisplayData(new LocalizeConfig("PhaseData/PHASE_QUEST_TEST_GUN"), new LocalizeConfig("PhaseData/PHASE_QUEST_TEST_GUN_DESCRIPTION")));

				requiredWorkspaces.Add(PaintingTable.INSTANCE);
				requiredWorkspaces.Add(TestingTable.INSTANCE);

				questTaskDataData.Add(new UserInterface.QuestTaskDisplayData(new LocalizeConfig("PhaseData/PHASE_QUEST_PUT_IN_SAFE"), new LocalizeConfig("PhaseData/PHASE_QUEST_PUT_IN_SAFE_DESCRIPTION")));
				requiredWorkspaces.Add(Storage.INSTANCE);

				// The field-test task depends on the loaded scene: in the workshop it points to
				// the pickup storage, at the range to the range pickup.
				if (PersistingSceneSwitcher.IS_WORKSHOP_LOADED) {
					questTaskDataData.Add(new UserInterface.QuestTaskDisplayData(new LocalizeConfig("PhaseData/PHASE_QUEST_GO_TO_SHOOTING_RANGE"), new LocalizeConfig("PhaseData/PHASE_QUEST_GO_TO_SHOOTING_RANGE_DESCRIPTION")));

					requiredWorkspaces.Add(PickupStorage.INSTANCE);
				}
				else {
					questTaskDataData.Add(new UserInterface.QuestTaskDisplayData(new LocalizeConfig("PhaseData/PHASE_QUEST_TEST_SHOOTING"), new LocalizeConfig("PhaseData/PHASE_QUEST_TEST_SHOOTING_DESCRIPTION")));

					requiredWorkspaces.Add(ShootingRangePickup.INSTANCE);
				}
			}
		}

		else {
			// Phases not listed here add no task.
			switch (PhaseToDisplay) {
				case Phase.Disassembly:
					questTaskDataData.Add(AssemblyTableTaskData);
					requiredWorkspaces.Add(AssemblyTable.INSTANCE);
					break;
				case Phase.Assembly:
					questTaskDataData.Add(AssemblyTableTaskData);
					requiredWorkspaces.Add(AssemblyTable.INSTANCE);
					break;
				case Phase.AssemblyComplete:
					questTaskDataData.Add(NextPhaseData);
					requiredWorkspaces.Add(AssemblyTable.INSTANCE);
					break;
				case Phase.Configuration:
					questTaskDataData.Add(new UserInterface.QuestTaskDisplayData(new LocalizeConfig("PhaseData/PHASE_QUEST_CONFIGURATION"), new LocalizeConfig(IsOwnedGun ? "PhaseData/PHASE_QUEST_CUSTOM_CONFIGURATION_DESCRIPTION" : "PhaseData/PHASE_QUEST_CONFIGURATION_DESCRIPTION")));
					requiredWorkspaces.Add(AssemblyTable.INSTANCE);
					break;
				case Phase.DumpToConfig:
					questTaskDataData.Add(AssemblyTableTaskData);
					requiredWorkspaces.Add(AssemblyTable.INSTANCE);
					break;
				case Phase.RemoveModify:
					if (GunManager.INSTANCE.ArePartsToModifyInCNC(mGun)) {
						if (CNCOps.INSTANCE.IsPartReady(MachineWorkMode.modify)) {
							questTaskDataData.Add(
								new UserInterface.QuestTaskDisplayData(
									new LocalizeConfig("PhaseData/PHASE_QUEST_COLLECT_MODIFIED_CNC"), null));
						} else {
							questTaskDataData.Add(
								new UserInterface.QuestTaskDisplayData(
									new LocalizeConfig("PhaseData/PHASE_QUEST_MODIFY_CNC"), null));
						}
						requiredWorkspaces.Add(CNCOps.INSTANCE);
					}
					if (GunManager.INSTANCE.ArePartsToModifyInLathe(mGun)) {
						if (LatheOps.INSTANCE.IsPartReady(MachineWorkMode.modify)) {
							questTaskDataData.Add(
								new UserInterface.QuestTaskDisplayData(
									new LocalizeConfig("PhaseData/PHASE_QUEST_COLLECT_MODIFIED_LATHE"), null));
						} else {
							questTaskDataData.Add(
								new UserInterface.QuestTaskDisplayData(
									new LocalizeConfig("PhaseData/PHASE_QUEST_MODIFY_LATHE"), null));
						}
						requiredWorkspaces.Add(LatheOps.INSTANCE);
					}
					break;
				case Phase.Customization:
					List<AtTemplate> tempToInstal = new List<AtTemplate>();
					// The buy and take-from-box tasks appear only when the real phase, not just
					// the displayed one, is Customization.
					if (currentPhase == Phase.Customization && GunManager.INSTANCE.AreAttachmentsToBuy(CURRENT_GUN, RequiredAttachments)) {
						questTaskDataData.Add(new UserInterface.QuestTaskDisplayData(new LocalizeConfig("PhaseData/PHASE_QUEST_CUSTOMIZE_BUY_ATTACHMENT"), new LocalizeConfig("PhaseData/PHASE_QUEST_CUSTOMIZE_BUY_ATTACHMENT_DESCRIPTION")));
						requiredWorkspaces.Add(PCTable.INSTANCE);
					}

					if (currentPhase == Phase.Customization && GunManager.INSTANCE.AreAttachmentsBought(CURRENT_GUN, RequiredAttachments)) {
						questTaskDataData.Add(new UserInterface.QuestTaskDisplayData(new LocalizeConfig("PhaseData/PHASE_QUEST_CUSTOMIZE_TAKE_ATTACHMENT"), new LocalizeConfig("PhaseData/PHASE_QUEST_CUSTOMIZE_TAKE_ATTACHMENT_DESCRIPTION")));
						requiredWorkspaces.Add(ShippingTable.INSTANCE.boxWithAttachments);
					}

					// With the real phase in Customization, the customize task is added only when
					// some required attachment waits in storage. When only the displayed phase
					// says Customization, the task is always added.
					if (currentPhase == Phase.Customization && (currentPhase != Phase.Customization || !AreAttachmentsToInstal(ref tempToInstal))) {
						break;
					}
					questTaskDataData.Add(new UserInterface.QuestTaskDisplayData(new LocalizeConfig("PhaseData/PHASE_QUEST_CUSTOMIZE"), new LocalizeConfig("PhaseData/PHASE_QUEST_CUSTOMIZE_DESCRIPTION")));
					requiredWorkspaces.Add(CustomizationTable.INSTANCE);
					break;
				case Phase.CustomizationComplete:
					questTaskDataData.Add(NextPhaseData);
					requiredWorkspaces.Add(CustomizationTable.INSTANCE);
					break;
				case Phase.Maintenance:
					questTaskDataData.Add(AssemblyTableTaskData);
					requiredWorkspaces.Add(AssemblyTable.INSTANCE);
					break;
				case Phase.CustomPainting:
					questTaskDataData.Add(new UserInterface.QuestTaskDisplayData(new LocalizeConfig("PhaseData/PHASE_QUEST_PAINT"), new LocalizeConfig("PhaseData/PHASE_QUEST_PAINT_DESCRIPTION")));
					requiredWorkspaces.Add(PaintingTable.INSTANCE);
					break;
				case Phase.CustomPaintingComplete:
					questTaskDataData.Add(NextPhaseData);
					requiredWorkspaces.Add(PaintingTable.INSTANCE);
					break;
				case Phase.Procurement:
					questTaskDataData.AddRange(ProcurementData(ref requiredWorkspaces));
					break;
				case Phase.TestOperation:
					questTaskDataData.Add(new UserInterface.QuestTaskDisplayData(new LocalizeConfig("PhaseData/PHASE_QUEST_TEST_GUN"), new LocalizeConfig("PhaseData/PHASE_QUEST_TEST_GUN_DESCRIPTION")));
					requiredWorkspaces.Add(TestingTable.INSTANCE);
					break;
				case Phase.TestOperationCompleted:
					questTaskDataData.Add(NextPhaseData);
					requiredWorkspaces.Add(TestingTable.INSTANCE);
					break;
				case Phase.CarryField:
					if (PersistingSceneSwitcher.IS_WORKSHOP_LOADED) {
						questTaskDataData.Add(new UserInterface.QuestTaskDisplayData(new LocalizeConfig("PhaseData/PHASE_QUEST_GO_TO_SHOOTING_RANGE"), new LocalizeConfig("PhaseData/PHASE_QUEST_GO_TO_SHOOTING_RANGE_DESCRIPTION")));
					}
					else {
						questTaskDataData.Add(new UserInterface.QuestTaskDisplayData(new LocalizeConfig("PhaseData/PHASE_QUEST_TEST_SHOOTING"), new LocalizeConfig("PhaseData/PHASE_QUEST_TEST_SHOOTING_DESCRIPTION")));
					}
					break;
				case Phase.FieldTestCompleted:
					if (PersistingSceneSwitcher.IS_WORKSHOP_LOADED) {
						questTaskDataData.Add(new UserInterface.QuestTaskDisplayData(new LocalizeConfig("PhaseData/PHASE_QUEST_TAKE_FROM_TRUCK"), new LocalizeConfig("PhaseData/PHASE_QUEST_TAKE_FROM_TRUCK_DESCRIPTION")));
						requiredWorkspaces.Add(PickupStorage.INSTANCE);
					}
					else {
						questTaskDataData.Add(new UserInterface.QuestTaskDisplayData(new LocalizeConfig("PhaseData/PHASE_QUEST_GO_TO_WORKSHOP"), new LocalizeConfig("PhaseData/PHASE_QUEST_GO_TO_WORKSHOP_DESCRIPTION")));
						requiredWorkspaces.Add(ShootingRangePickup.INSTANCE);
					}
					break;
				case Phase.Ending:
					// With a point target the client send task is shown without a pickup pin;
					// without one the player may send or test at the range, so the pickup is
					// pinned as well.
					if (RequirePoints > 0) {
						questTaskDataData.Add(new UserInterface.QuestTaskDisplayData(new LocalizeConfig("PhaseData/PHASE_QUEST_SEND_TO_CLIENT"), new LocalizeConfig("PhaseData/PHASE_QUEST_SEND_TO_CLIENT_DESCRIPTION")));
					}
					else {
						questTaskDataData.Add(new UserInterface.QuestTaskDisplayData(new LocalizeConfig("GAME_UI/L_QUEST_TASK_SEND_OR_TEST_IN_SR"), new LocalizeConfig("GAME_UI/L_QUEST_TASK_SEND_OR_TEST_IN_SR_DESCRIPTION")));
						requiredWorkspaces.Add(PickupStorage.INSTANCE);
					}
					requiredWorkspaces.Add(ShippingTable.INSTANCE);
					break;
			}
		}
		// The gas tank reminder is appended on both paths, and it also marks the tank as pickable.
		if (ReplaceableTank.INSTANCE.isDelivered) {
			questTaskDataData.Add(new UserInterface.QuestTaskDisplayData(new LocalizeConfig("Workspace/L_OXIDATION_PREPARE_REPLACE_GAS_TANK"), null));
			requiredWorkspaces.Add(ReplaceableTank.INSTANCE.CarryTank);
			ReplaceableTank.INSTANCE.SetTankPick();
		}
		// Pins are refreshed on every call, even when the list is empty.
		ManageEvents.UpdatePins.Invoke(requiredWorkspaces);
		return questTaskDataData;
	}

	/// <summary>
	/// quest phases translation
	/// </summary>
	public static string PhaseName(Phase phase) {
		// Unlisted phases return an empty string rather than a translated name.
		switch (phase) {
			case Phase.Assembly:
				return LocalizationManager.GetTranslation("PhaseData/PHASE_ASSEMBLY_NAME");
			case Phase.Maintenance:
				return LocalizationManager.GetTranslation("PhaseData/PHASE_MAINTENANCE_NAME");
			case Phase.Carryback:
				return LocalizationManager.GetTranslation("PhaseData/PHASE_CARRYBACK_NAME");
			case Phase.Configuration:
				return LocalizationManager.GetTranslation("PhaseData/PHASE_CONFIGURATION_NAME");
			case Phase.Customization:
				return LocalizationManager.GetTranslation("PhaseData/PHASE_CUSTOMIZATION_NAME");
			case Phase.CustomPainting:
				return LocalizationManager.GetTranslation("PhaseData/PHASE_CUSTOM_PAINTING_NAME");
			case Phase.Disassembly:
				return LocalizationManager.GetTranslation("PhaseData/PHASE_DISASSEMBLY_NAME");
			case Phase.Ending:
				return LocalizationManager.GetTranslation("PhaseData/PHASE_ENDING_NAME");
			case Phase.Inspection:
				return LocalizationManager.GetTranslation("PhaseData/PHASE_INSPECTION_NAME");
			case Phase.Procurement:
				return LocalizationManager.GetTranslation("PhaseData/PHASE_PROCUREMENT_NAME");
			case Phase.Shelved:
				return LocalizationManager.GetTranslation("PhaseData/PHASE_SHELVED_NAME");
			case Phase.TestOperation:
				return LocalizationManager.GetTranslation("PhaseData/PHASE_TEST_OPERATIONS_NAME");
			case Phase.CarryField:
				return LocalizationManager.GetTranslation("PhaseData/PHASE_CARRY_FIELD_NAME");
			default:
				return "";
		}
	}

	/// <summary>
	/// Only the Carryback button depends on ownership: owned guns show selling, client guns show
	/// sending to the client. Unlisted phases pass an empty key to the translator.
	/// </summary>
	public string PhaseButtonName(Phase phase, bool isGunOwned) {
		string phaseButtonName = "";
		switch (phase) {
			case Phase.Configuration:
				phaseButtonName = "PhaseData/GUN_MANAGER_BUTTON_PHASE_CONFIGURATION_TITLE";
				break;
			case Phase.TestOperation:
				phaseButtonName = "PhaseData/GUN_MANAGER_BUTTON_PHASE_TEST_TITLE";
				break;
			case Phase.Disassembly:
				phaseButtonName = "PhaseData/GUN_MANAGER_BUTTON_PHASE_REPAIR_TITLE";
				break;
			case Phase.Customization:
				phaseButtonName = "PhaseData/GUN_MANAGER_BUTTON_PHASE_CUSTOMIZE_TITLE";
				break;
			case Phase.CustomPainting:
				phaseButtonName = "PhaseData/GUN_MANAGER_BUTTON_PHASE_PAINT_TITLE";
				break;
			case Phase.CarryField:
				phaseButtonName = "PhaseData/GUN_MANAGER_BUTTON_PHASE_TAKE_TO_FIELD_TITLE";
				break;
			case Phase.Carryback:
				if (isGunOwned) {
					phaseButtonName = "PhaseData/GUN_MANAGER_BUTTON_PHASE_SALE_TITLE";
				} else {
					phaseButtonName = "PhaseData/GUN_MANAGER_BUTTON_PHASE_SEND_TO_CLIENT_TITLE";
				}
				break;
		}
		return LocalizationManager.GetTranslation(phaseButtonName);
	}

	/// <summary>
	/// The sale price replaces Reward, which GUN_SOLD later pays out.
	/// </summary>
	public void GunSoldToBuyer(int price, string buyerName) {
		IsGunSold = true;
		Reward = price;
		GunBuyer = buyerName;
	}

	/// <summary>
	/// Pays Reward and records earnings, removes the quest and its gun, clears the current slot
	/// when needed, then autosaves; the quest object is destroyed at the end of the frame.
	/// </summary>
	public static void GUN_SOLD(Quest ownedGunQuest) {
		Player.INSTANCE.Money += ownedGunQuest.Reward;
		SteamManager.STATS.Earnings.Increment(ownedGunQuest.Reward);
		ACTIVE_QUESTS.Remove(ownedGunQuest);
		ownedGunQuest.mCase.DestroyGun();
		if (CURRENT_QUEST == ownedGunQuest) {
			CURRENT_QUEST = null;
		}
		Destroy(ownedGunQuest.gameObject);
		SaveLoadManager.INSTANCE.AutoSave();
	}

	/// <summary>
	/// Checks only active and finished quests; owned quests are not searched.
	/// </summary>
	public static bool IsProgressionQuestActive(QuestID id) {
		for (int i = 0; i < ACTIVE_QUESTS.Count; i++) {
			if (ACTIVE_QUESTS[i].mQuestID == id) {
				return true;
			}
		}
		for (int i = 0; i < FINISHED_QUESTS.Count; i++) {
			if (FINISHED_QUESTS[i].mQuestID == id) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Pays the reward and moves the quest to the front of FINISHED_QUESTS, so the newest comes
	/// first. The quest is deactivated rather than destroyed, so the finished list keeps a live
	/// object.
	/// </summary>
	public static void FINISH_QUEST(Quest questToFinish) {
		if (questToFinish == null) {
			Debug.LogError("Trying to finish quest without a quest!");
			return;
		}
		
		Player.INSTANCE.Money += questToFinish.Reward;
		ACTIVE_QUESTS.Remove(questToFinish);
		FINISHED_QUESTS.Insert(0, questToFinish);
		
		// Must run while mCase still leads to the gun, because SetQuestPhasesStatus reads it.
		questToFinish.SetQuestPhasesStatus();
		questToFinish.mCase.DestroyGun();
		// The gun goes at the frame's end: the statuses captured above are the ones kept and saved.
		questToFinish.mCase = null;
		
		if (CURRENT_QUEST == questToFinish) {
			CURRENT_QUEST = null;
		}
		questToFinish.gameObject.SetActive(false);
		
		Internetz.INSTANCE.OnQuestFinished.Invoke(questToFinish);
		// mDiary is read before ResetFinishedData, so the diary field is non-null when that method
		// clears its contents.
		questToFinish.mDiary.Finished();
		questToFinish.ResetFinishedData();
		
		SteamManager.ACHIEVEMENTS.CompleteOneQuest.SetTo(true);
		SteamManager.STATS.Earnings.Increment(questToFinish.Reward);
		SteamManager.STATS.QuestsFinished.Increment(1);
		SaveLoadManager.INSTANCE.AutoSave();
		Resources.UnloadUnusedAssets();
		Debug.LogWarning("Add handling congrats mails here");
	}
	
	/// <summary>
	/// Drops requirement and quality data that a finished quest no longer needs. It reads the diary
	/// field directly, so the diary must already exist.
	/// </summary>
	public void ResetFinishedData() {
		PartsInitialQuality = null;
		RequiredAttachments.Clear();
		RequiredSubstances.Clear();
		RequiredPainting = null;
		diary.diaryContents.Clear();
	}

	void OnDestroy() {
		// Writes the backing field, so destroying the current quest raises no QuestChangedEvent.
		// Only ACTIVE_QUESTS is cleaned here; the other lists keep the reference.
		if (CURRENT_QUEST == this) {
			currentQuest = null;
		}
		if (ACTIVE_QUESTS.Contains(this)) {
			ACTIVE_QUESTS.Remove(this);
		}
	}
}
