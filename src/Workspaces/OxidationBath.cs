/*
 * Runs the bluing bath workspace: when preparation is ready, the player picks bare parts, which
 * are dropped into a basket and taken through five dunks in a fixed chain, each dunk's completion
 * callback starting the next. The list inTheBath is shared state: ThrowIntoBath fills it, every
 * tank receives it, Update keeps its parts moving and inside the basket, and either
 * InstantResetPartsInBath (abort) or ResetPartsInBathOnTake (basket clicked) empties it. The
 * player entering and leaving the workspace starts the process and resets tanks, preparation,
 * basket and sound. Gas is consumed only on finish or abort, by 0.1 each time.
 */
using UnityEngine;
using Controllers;
using CyriLin;
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using FMODUnity;

namespace Workspaces
{
	public class OxidationBath : Workspace
	{
		/// <summary>
		/// Set by the first instance to run Awake; later instances do not replace it.
		/// </summary>
		public static OxidationBath INSTANCE;

		/// <summary>
		/// Groups what one dunked part needs: the container that moves, the cloner holding its
		/// renderer and part info, the added ShaderCtrl, and the gun Part, which may be missing.
		/// </summary>
		public class BathingPartData
		{
			public Container mContainer;
			public Cloner mCloner;
			public ShaderCtrl mShader;
			public Part mPart;

			public BathingPartData(Container c, Cloner cl, ShaderCtrl s, Part p)
			{
				mContainer = c;
				mCloner = cl;
				mShader = s;
				mPart = p;
			}
		}


		public AnimateWorkspace mAnimCtr;
		public ModifyVertexColors ModifyVC;
		public Transform PartSpawnLocator;
		public DunkTank HotWaterTank;
		public DunkTank ColdWaterTank;
		public DunkTank CausticSoapTank;
		public DunkTank OxidationTank;
		public Transform Basket;
		public Transform BasketBottom;
		public Transform ClonedPartsPool;
		[Header("Basket")]
		public Collider BasketCollider;
		public EventOnClick BasketEoC;
		public Collider BasketThrowInCollider;
		public EPOOutline.Outlinable BasketOutline;

		public float MaxSpawnScatterX = 0.2f;
		public float MaxSpawnScatterZ = 0.2f;
		public float ShakeRotateSpeed = 0.1f;
		public float UserShakePower = 2f;
		public Vector3 UserShakeTorque = new Vector3(0.0f, 1.0f, 0.0f);

		public string InventoryWindowDescription =
			"Bluing can be applied to bare steel parts.\n";

		[Header("Preparations")]
		public OxidationPrep preparation;
		/// <summary>
		/// Duration in seconds of every part and basket tween in this class.
		/// </summary>
		float tweenTime = 0.3f;
		LeanTweenType tweenEase = LeanTweenType.easeInOutSine;
		Vector3 basketPos;
		Vector3 basketPosRaised;
		/// <summary>
		/// Shared by all steps of the run; see the overview for who fills and empties it.
		/// </summary>
		List<BathingPartData> inTheBath = new List<BathingPartData>();
		FMOD.Studio.EventInstance oxidationBathBubbles;

		/// <summary>
		/// With the basket resting at y 1.0, basketPosRaised sits at y 1.3.
		/// </summary>
		Vector3 basketHoverHeight = new Vector3(0.0f, 0.3f, 0.0f);

		UserInterface.TaskDisplayData taskRinseHot;
		UserInterface.TaskDisplayData taskSoap;
		UserInterface.TaskDisplayData taskRinseCold;
		UserInterface.TaskDisplayData taskOxidate;
		UserInterface.TaskDisplayData taskRinseColdAgain;
		UserInterface.TaskDisplayData taskTakeParts;
		/// <summary>
		/// Each Begin step sets this before readying its tank, because DunkFinished crosses out
		/// whatever it holds when the dunk ends.
		/// </summary>
		UserInterface.TaskDisplayData currentTaskDisplay;

		protected override void Awake()
		{
			// When any reference is missing, the component turns itself off before registering
			// listeners or reading the basket position.
			if (!PartSpawnLocator ||
				!mAnimCtr ||
				!HotWaterTank ||
				!CausticSoapTank ||
				!ColdWaterTank ||
				!OxidationTank ||
				!Basket ||
				!BasketBottom ||
				!BasketThrowInCollider)
			{
				Debug.LogError(string.Format("{0} doesn't have dependancies!", this));

				enabled = false;

				return;
			}

			if (INSTANCE == null)
			{
				INSTANCE = this;
			}

			base.Awake();
			PlayerEnteredEvent.AddListener(BeginOxidationProcess);
			PlayerLeftEvent.AddListener(LeaveOxidationTanks);

			basketPos = Basket.position;
			basketPosRaised = Basket.position + basketHoverHeight;

			// Clicking the basket only matters once MoveBasketToStart turns its collider back on.
			BasketEoC.OnClickEvent.AddListener(FinishOxidation);

			BasketCollider.enabled = false;

			taskSoap = new UserInterface.TaskDisplayData("Workspace/L_OXIDATION_PROCEDURE_CLEAN_PARTS");
			taskRinseCold = new UserInterface.TaskDisplayData("Workspace/L_OXIDATION_PROCEDURE_RINSE_COLD_WATER");
			taskOxidate = new UserInterface.TaskDisplayData("Workspace/L_OXIDATION_PROCEDURE_OXIDATE_PARTS");
			taskRinseHot = new UserInterface.TaskDisplayData("Workspace/L_OXIDATION_PROCEDURE_RINSE_HOT_WATER");
			taskRinseColdAgain = new UserInterface.TaskDisplayData("Workspace/L_OXIDATION_PROCEDURE_RINSE_COLD_WATER_AGAIN");
			taskTakeParts = new UserInterface.TaskDisplayData("Workspace/L_OXIDATION_PROCEDURE_FINISHED");
		}

		void OnEnable()
		{
			ResetTanks(false, false);
		}

		public override bool OnNothingPresented()
		{
			// Returns true when the request was handled: parts selection if preparation is done,
			// otherwise a prompt whose confirmation starts preparation.
			if (CanOxidationBePerformed() && !preparation.InPreparation)
			{
				if (preparation.IsReady)
				{
					ShowPartsSelection();
				}
				else
				{
					LocalizeConfig question = new LocalizeConfig("Workspace/L_OXIDATION_NEED_PREPARE");

					ManageEvents.ShowConfirmWindowEvent.Invoke(question, BeginPreparation, null);
				}

				return true;
			}
			else
			{
				return false;
			}
		}

		public override bool CanBeUsed()
		{
			return CanOxidationBePerformed() && !preparation.InPreparation;
		}

		public override bool InteractiveWithNothing()
		{
			return CanOxidationBePerformed();
		}

		bool CanOxidationBePerformed()
		{
			// True only when the player is in no workspace, a quest is in its Procurement phase,
			// and at least one part of the current gun is bare and not broken.
			if (Player.INSTANCE.CurrentWorkspace == null &&
				Quest.CURRENT_QUEST &&
				Quest.CURRENT_PHASE == Phase.Procurement)
			{
				foreach (Part part in Quest.CURRENT_GUN.Configuration)
				{
					if (part.IsBare && !part.IsBroken)
					{
						return true;
					}
				}
			}

			return false;
		}

		void ShowPartsSelection()
		{
			List<Part> parts = GunManager.INSTANCE.PartsToOxidize(Quest.CURRENT_GUN);

			if (parts != null && parts.Count > 0)
			{
				var questConfig = "GAME_UI/L_BARE_PARTS_SELECTION_HEADER";
				var description = "GAME_UI/L_BARE_PARTS_SELECTION_DESCRIPTION";

				UserInterface.SelectionData data = new UserInterface.SelectionData(
					I2.Loc.LocalizationManager.GetTranslation(questConfig),
					I2.Loc.LocalizationManager.GetTranslation(description),
					parts,
					PartsSelected,
					null
				);

				ManageEvents.ShowPartsSelection.Invoke(data);
			}
		}

		/// <summary>
		/// Each selected entry gets a container from its part info before being dropped in; with an
		/// empty selection Enter is not called.
		/// </summary>
		void PartsSelected(Dictionary<InfoOnPart, Part> selection)
		{
			BasketThrowInCollider.enabled = true;

			foreach (var data in selection)
			{
				ThrowIntoBath(Container.GET_AND_INIT(data.Key), data.Value);
			}

			if (selection.Count > 0)
			{
				Enter();
			}
		}

		void BeginPreparation()
		{
			preparation.StartPreparation(this);
		}

		/// <summary>
		/// Disables the container's own clicking and scanning and parents it under Basket so it
		/// follows basket tweens. Its rigidbody constraints are lifted only after the drop tween
		/// ends, so physics takes over from the scattered spawn point.
		/// </summary>
		void ThrowIntoBath(Container container, Part part)
		{
			Cloner containerCloner = container.GetComponentInChildren<Cloner>();
			ShaderCtrl shader = containerCloner.gameObject.AddComponent<ShaderCtrl>();
			shader.IsUsingInput = false;
			shader.mWorkspace = this;

			container.transform.SetParent(Basket);
			container.OnClickAction = () => { };
			container.SetCanScan(false);

			BathingPartData data = new BathingPartData(container, containerCloner, shader, part);
			inTheBath.Add(data);

			// Random.value is in [0,1], so each offset is in [-half, +half] of the scatter limit:
			// with 0.2 a part lands up to 0.1 from the locator on X and on Z.
			Vector3 pos = PartSpawnLocator.position +
			              Vector3.right * MaxSpawnScatterX * (0.5f - UnityEngine.Random.value) +
			              Vector3.forward * MaxSpawnScatterZ * (0.5f - UnityEngine.Random.value);

			Debug.Log(string.Format("{0} throwing into bath", container));

			LeanTween.move(container.gameObject, pos, tweenTime).setEase(tweenEase).setOnComplete(() =>
			{
				Rigidbody body = container.GetComponent<Rigidbody>();

				if (body)
				{
					body.ResetCenterOfMass();
					body.ResetInertiaTensor();
					body.constraints = RigidbodyConstraints.None;
				}
			});
		}

		void BeginOxidationProcess()
		{
			// Tanks are enabled but not yet ready; each becomes ready only when its step in the
			// chain calls Ready.
			ResetTanks(false, true);
			ManageEvents.SetWorkspaceButtons.Invoke(false, () => { TryLeaveOxidationProcess(); }, null);


			// Display order matches the run: soap, cold rinse, oxidation, second cold rinse, hot
			// rinse.
			List<UserInterface.TaskDisplayData> prepareTasks = new List<UserInterface.TaskDisplayData>();

			AddPrepareTask(taskSoap, prepareTasks);
			AddPrepareTask(taskRinseCold, prepareTasks);
			AddPrepareTask(taskOxidate, prepareTasks);
			AddPrepareTask(taskRinseColdAgain, prepareTasks);
			AddPrepareTask(taskRinseHot, prepareTasks);

			Action onNotificationCompleted = () =>
			{
				ManageEvents.OverrideQuestTask.Invoke(
					new UserInterface.QuestTaskDisplayData(
						new LocalizeConfig("GAME_UI/L_LEAVE_TABLE"), null));
			};

			// Passed with the task list to the workspace window, after which the leave-table task
			// replaces the quest task.
			Action onOxidationFinished = () =>
			{
				ManageEvents.ShowQuestNotification.Invoke(onNotificationCompleted,
					"PhaseData/PHASE_COMPLETED_BLUING", true);
			};

			ManageEvents.ShowQuestTaskWithSubTasksInWorkspaceWindow.Invoke(this,
				Quest.CURRENT_QUEST.OxidationBathTaskData, prepareTasks, onOxidationFinished);
			BeginSoapTank();
		}

		void AddPrepareTask(UserInterface.TaskDisplayData task, List<UserInterface.TaskDisplayData> tasks)
		{
			// Uncrossing clears marks left by an earlier run, since the same task objects are
			// reused.
			task.Task.Uncross();
			tasks.Add(task);
		}

		void BeginSoapTank()
		{
			currentTaskDisplay = taskSoap;

			CausticSoapTank.Ready(() => { DunkFinished(BeginColdRinse); }, inTheBath);
		}

		void BeginColdRinse()
		{
			currentTaskDisplay = taskRinseCold;

			ColdWaterTank.Ready(() => { DunkFinished(BeginOxidation); }, inTheBath);
		}

		void BeginOxidation()
		{
			currentTaskDisplay = taskOxidate;

			// The material swap happens after the oxidation dunk and before the second cold rinse
			// starts.
			OxidationTank.Ready(() => { DunkFinished(() => { OxidateParts(); BeginSecondColdRinse(); }); },
				inTheBath);
		}

		void BeginSecondColdRinse()
		{
			currentTaskDisplay = taskRinseColdAgain;

			ColdWaterTank.Ready(() => { DunkFinished(BeginHotRinse); }, inTheBath);
		}

		void BeginHotRinse()
		{
			currentTaskDisplay = taskRinseHot;

			HotWaterTank.Ready(() => { DunkFinished(MoveBasketToStart); }, inTheBath);
		}

		void OxidateParts()
		{
			Debug.Log("<b>" + string.Format("Oxidation started for {0} parts!", inTheBath.Count) + "</b>");

			foreach (BathingPartData data in inTheBath)
			{
				// Blends the part's current material with its template's base material.
				data.mCloner.mRenderer.material =
					BlendTools.CreateBlendMaterial.GET_BLEND_MATERIAL(data.mCloner.mRenderer.material,
						data.mCloner.mInfoOnPart.mTemplate.mMatSet.MatBase, false);
				Debug.Log(string.Format("Oxidation material set for: {0}, to: {1}", data.mCloner,
					data.mCloner.mRenderer.material.shader));
			}
		}

		void MoveBasketToStart()
		{
			ManageEvents.AddQuestTask.Invoke(taskTakeParts);

			// The first tween targets the basket's current position and so only waits tweenTime;
			// it is followed by a rise to the hover height and a drop back to rest. Only then can
			// parts be scanned and the basket clicked.
			LeanTween.move(Basket.gameObject, Basket.position, tweenTime).setEase(tweenEase).setOnComplete(() =>
			{
				Basket.LeanMove(basketPosRaised, tweenTime).setEase(tweenEase).setOnComplete(() =>
				{
					Basket.LeanMove(basketPos, tweenTime).setEase(tweenEase).setOnComplete(() =>
					{
						foreach (BathingPartData data in inTheBath)
						{
							data.mContainer.SetCanScan(true);
						}

						BasketCollider.enabled = true;
						BasketOutline.enabled = true;
					});
				});
			});
		}

		/// <summary>
		/// Crosses out the current step, then runs the next one, if any.
		/// </summary>
		void DunkFinished(Action actionOnFinish)
		{
			ManageEvents.CrossOutTask.Invoke(currentTaskDisplay, null);

			if (actionOnFinish != null)
			{
				actionOnFinish();
			}
		}

		void TryLeaveOxidationProcess()
		{
			// With parts in the bath, leaving needs confirmation and aborts the run; otherwise the
			// player leaves directly.
			if (inTheBath.Count > 0)
			{
				LocalizeConfig question = new LocalizeConfig("Workspace/L_OXIDATION_PROCEDURE_ABORT");

				ManageEvents.ShowConfirmWindowEvent.Invoke(question, AbortOxidation, null);
			}
			else
			{
				Leave(null);
			}
		}

		public override bool OnUserCancel()
		{
			return false;
		}

		/// <summary>
		/// Parts vanish without their finish being applied, yet gas is still consumed.
		/// </summary>
		void AbortOxidation()
		{
			InstantResetPartsInBath();

			preparation.GasTank.mConsumer.Value -= 0.1f;

			Leave(null);
		}

		/// <summary>
		/// Runs on basket click: hides the basket interaction, consumes gas and hands the treated
		/// parts back.
		/// </summary>
		void FinishOxidation()
		{
			BasketCollider.enabled = false;
			BasketOutline.enabled = false;

			preparation.GasTank.mConsumer.Value -= 0.1f;

			ResetPartsInBathOnTake();

			ManageEvents.CrossOutTask.Invoke(taskTakeParts, null);
		}

		/// <summary>
		/// Runs on PlayerLeftEvent and also resets the preparation, so wearables come off and
		/// heating turns off.
		/// </summary>
		void LeaveOxidationTanks()
		{
			ResetTanks(false, false);
			preparation.ResetPreparationState();
			ResetBasket();
			OxidationBackgroundSound(false);
		}

		void ResetTanks(bool ready, bool enable)
		{
			HotWaterTank.SetReady(ready, enable);
			ColdWaterTank.SetReady(ready, enable);
			CausticSoapTank.SetReady(ready, enable);
			OxidationTank.SetReady(ready, enable);
		}

		/// <summary>
		/// Puts containers and cloners back in the pool inactive without touching material or part
		/// data.
		/// </summary>
		void InstantResetPartsInBath()
		{
			foreach (var data in inTheBath)
			{
				data.mContainer.transform.SetParent(ClonedPartsPool);
				data.mContainer.gameObject.SetActive(false);
				data.mContainer.OnClickAction = null;
				data.mCloner.transform.SetParent(ClonedPartsPool);
				data.mCloner.gameObject.SetActive(false);
			}

			inTheBath.Clear();
		}

		void ResetPartsInBathOnTake()
		{
			foreach (BathingPartData part in inTheBath)
			{
				// Marks the paint as treated and applies the matching material; when a gun Part
				// exists it is synced to that info, set on the table, cleared of its Bare fault
				// and set as not oiled.
				part.mCloner.mInfoOnPart.mMainPaint = MainPaint.Treated;
				part.mCloner.mRenderer.material = InfoOnPart.MATERIAL_CORRECT_FOR_INFO(part.mCloner.mInfoOnPart, null);

				if (part.mPart)
				{
					part.mPart.SetToInfo(part.mCloner.mInfoOnPart);
					part.mPart.PutOnTableImmediate();
					part.mPart.mInfo.SetFaultFixed(ExtraProperty.Bare);
					part.mPart.SetNotOiled();
				}

				part.mContainer.transform.SetParent(ClonedPartsPool);
				
				// Each closure captures its own loop variable, so every container flies to the
				// carry hand and is then hidden with its own cloner, even though the list is
				// cleared at once.
				part.mContainer.transform.LeanMove(Player.INSTANCE.mCarryHand.position, 0.3f).setOnComplete(() =>
				{
					part.mContainer.gameObject.SetActive(false);
					part.mCloner.transform.SetParent(ClonedPartsPool);
					part.mCloner.gameObject.SetActive(false);
				});
				
				part.mContainer.OnClickAction = null;
			}

			inTheBath.Clear();
		}

		void ResetBasket()
		{
			BasketCollider.enabled = false;
			BasketOutline.enabled = false;
			BasketThrowInCollider.enabled = false;

			// Running tweens are cancelled without their callbacks fired, so a pending completion
			// cannot move the basket after the reset.
			LeanTween.cancel(Basket.gameObject, false);

			// When the basket is away from rest it is raised from where it is, moved to the hover
			// point, then lowered to rest.
			if (Basket.position != basketPos)
			{
				LeanTween.move(Basket.gameObject, Basket.position + basketHoverHeight, tweenTime).setEase(tweenEase)
					.setOnComplete(() =>
					{
						Basket.LeanMove(basketPosRaised, tweenTime).setEase(tweenEase).setOnComplete(() =>
						{
							Basket.LeanMove(basketPos, tweenTime).setEase(tweenEase);
						});
					});
			}
		}

		public override bool OnScan(bool cursorPointing = true)
		{
			return base.OnScan(cursorPointing);
		}

		protected override void Update()
		{
			base.Update();

			// Parts above the basket's pivot spin around Y at ShakeRotateSpeed degrees per second;
			// a part that falls below BasketBottom is put back at the spawn locator.
			foreach (BathingPartData data in inTheBath)
			{
				Transform partTransform = data.mContainer.transform;
				{
					if (partTransform.position.y > Basket.position.y)
					{
						partTransform.Rotate(Vector3.up, Time.deltaTime * ShakeRotateSpeed);
					}

					if (partTransform.position.y < BasketBottom.position.y)
					{
						partTransform.position = PartSpawnLocator.position;
					}
				}
			}
		}

		/// <summary>
		/// Turning on creates, attaches to the oxidation tank and starts a new bubble sound
		/// instance; turning off fades out and releases the stored instance.
		/// </summary>
		public void OxidationBackgroundSound(bool turnOn)
		{
			if (turnOn)
            {
				oxidationBathBubbles = FMODUnity.RuntimeManager.CreateInstance(Controllers.AudioController.workshopSoundsDictionary[WorkshopSounds.tanksBubbles]);
				Extensions.AttachInstanceToGameObject(oxidationBathBubbles, OxidationTank.LocatorForBasket, null);
				oxidationBathBubbles.start();
            }
            else
            {
				oxidationBathBubbles.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
				oxidationBathBubbles.release();
            }
		}
		
	}
}
