/*
 * First-person movement through a CharacterController, with jumping, scaled gravity, a one-frame
 * snap toward a target, and FMOD footstep and jump/land sounds. Update exits early while snapping,
 * while FPP control is off or while a workspace is open. Otherwise it adds up distance travelled
 * to trigger footsteps, then applies a capped, smoothed horizontal move plus the vertical jump
 * velocity. CheckMaterial picks the ground sound parameter, with a fallback default set on each
 * scene load.
 */
using UnityEngine;
using FMODUnity;
using static Extensions;
using FMOD.Studio;
using UnityEngine.SceneManagement;

namespace Controllers{
	[RequireComponent(typeof(CharacterController))]
	public class CtrlFPP : Controller
	{
		public float MoveSpeed = 1;
		public float RunSpeed = 1;
		public float WalkSpeed = 1;
		public float JumpMaxHeight = 1.2f;
		public float gravity = -9.81f;
		public float gravityScale = 1.65f;
		public Transform YRotationPivot;
		public float SnapSpeed = 10;
		public float jumpVelocity = 0;
		[SerializeField] float MaxMoveMagnitudePerFrame = 1;
		private bool canJump = true;
		private CombatPlayer combatPlayer;



		#region footsteps
		string FoostepsPath = "event:/Character/FootstepController";
		string JumpLandPath = "event:/Character/JumpLandController";
		[Header("Footstep settings")]
		[SerializeField] float NormalStepVelocity = 3.5f;
		[SerializeField] float ShortStepVelocity = 0.5f;

		[SerializeField] float NormalStepDistance = 2;
		[SerializeField] float ShortStepDistance = 0.35f;
		[SerializeField] float RayDistance = 1f;
		[SerializeField] float runVelocity= 4.6f;
		[SerializeField] float MaxRandom = 0.25f;
		[Header("Footstep variables")]
		Vector3 prevPos;
		float DistanceT = 0;
		float CharacterVelocity;
		float currentStepDistance;
		RaycastHit hit;
		int MaterialValue;
		[SerializeField] FootstepsMaterials DefaultMaterialValue;
		int PlayerRunning;
		/// <summary>
		/// Random extra length from 0 to MaxRandom added to each step, rerolled after every
		/// footstep so that step timing varies.
		/// </summary>
		float StepRandom;
		LayerMask checkMaterialLayer;
		#endregion



		public CharacterController mCharC
		{
			get;
			private set;
		}

		public bool Active
		{
			get
			{
				return Player.FPP_CONTROL_ENABLED;
			}
		}

		void Awake() 
		{
			checkMaterialLayer = LayerMask.GetMask("PlayerIgnoreCollision");
			mCharC = GetComponent<CharacterController>();
			SceneManager.sceneLoaded += SetDefaultFootstepMaterial;
		}

		void Start()
		{
			prevPos =  transform.position;
			StepRandom = Random.Range(0f, MaxRandom);
			combatPlayer = CombatPlayer.INSTANCE;
		}

		Transform SnapTo;
		void Update()
		{	

			if(SnapTo)
			{
				// Moves at most SnapSpeed*deltaTime toward the target and then clears it, so each
				// Snap call pulls for one frame and replaces normal movement for that frame.
				mCharC.Move(Vector3.MoveTowards(transform.position, SnapTo.position, Time.deltaTime * SnapSpeed) - transform.position);
				SnapTo = null;
				return;
			}

			if(!Active) return;
			if(Player.CURRENT_WORKSPACE != null) return;

			// Running speed applies only while grounded; in the air WalkSpeed is always used.
			MoveSpeed = combatPlayer.isRunningPos ? (mCharC.isGrounded ? RunSpeed : WalkSpeed) : WalkSpeed;

			CharacterVelocity = mCharC.velocity.magnitude;
			// Distance accumulates above ShortStepVelocity; between the two thresholds the shorter
			// step length is used.
			if(CharacterVelocity > NormalStepVelocity)
			{
				currentStepDistance = NormalStepDistance;
				DistanceT += (transform.position - prevPos).magnitude;
			}
			else if(CharacterVelocity > ShortStepVelocity)
			{
				currentStepDistance = ShortStepDistance;
				DistanceT += (transform.position - prevPos).magnitude;
			}
			// With the defaults, a normal step fires after 2 to 2.25 units. Below
			// ShortStepVelocity the distance stops growing but is kept, and currentStepDistance
			// keeps its last value.
			if(DistanceT >= (currentStepDistance + StepRandom))
			{
				// The footstep MoveSpeed parameter is 1 at or above runVelocity and 0 otherwise.
				if(mCharC.velocity.magnitude >= runVelocity)
				{
					PlayerRunning = 1;
				}
				else
				{
					PlayerRunning = 0;
				}
				CheckMaterial();
				PlayFootsteps();
				StepRandom = Random.Range(0f, MaxRandom);
				DistanceT = 0;
			}
			prevPos = transform.position;
			
			var v = YRotationPivot.transform.forward * InputAxis.GET(RedefinableID.Vertical).SmoothValue + YRotationPivot.transform.right * InputAxis.GET(RedefinableID.Horizontal).SmoothValue;
			// Input is clamped to unit length before scaling, so diagonals are not faster;
			// MoveSpeed 4 at 60 fps allows about 0.067 units.
			v = Vector3.ClampMagnitude(v, 1) * Time.deltaTime * MoveSpeed;
			v = Vector3.ClampMagnitude(v, MaxMoveMagnitudePerFrame);

			//Grounding
			if(mCharC.isGrounded)
			{
				if(!canJump)
				{
					// canJump is cleared only by a jump, so the landing sound follows jumps but
					// not walking off ledges.
					canJump = true;
					CheckMaterial();
					PlayJumpLand(false);
				}
				if(InputAxis.GET(RedefinableID.Jump).Down && !PersistingSceneSwitcher.IS_WORKSHOP_LOADED)
				{	
					canJump = false;

					CheckMaterial();
					PlayJumpLand(true);

					// Launch speed comes from v = sqrt(2gh) with scaled gravity: 1.2 × 2 × 16.19 ≈
					// 38.85, which gives about 6.23 upward.
					jumpVelocity = Mathf.Sqrt(JumpMaxHeight * -2 * (gravity*gravityScale));
				}
			}
			// Velocity falls each frame until it first reaches gravity (-9.81 by default), which
			// acts as the fall speed; on the ground it rests there, pressing the controller down.
			if(jumpVelocity > gravity)
			{
				jumpVelocity += gravity * gravityScale * Time.deltaTime;
			}
			// Horizontal motion eases toward v by at most deltaTime*MoveSpeed per frame, while
			// vertical motion comes straight from jumpVelocity.
			smoothedMove = Vector3.MoveTowards(smoothedMove, v, Time.deltaTime * MoveSpeed);
			mCharC.Move(new Vector3(smoothedMove.x, jumpVelocity * Time.deltaTime, smoothedMove.z));
		}

		public void Snap(Transform t)
		{
			SnapTo = null;
			SnapTo = t;
		}

		Vector3 smoothedMove;

		void CheckMaterial(){
			if(PersistingSceneSwitcher.IS_WORKSHOP_LOADED){
				MaterialValue = (int) DefaultMaterialValue;
				return;
			}
			// Priority order: the workshop always uses the default, then any collider below with a
			// MaterialSetter, then a ray limited to the PlayerIgnoreCollision layer, and otherwise
			// the default.
			if(Physics.Raycast(transform.position, Vector3.down, out hit, RayDistance) && hit.collider.gameObject.GetComponent<MaterialSetter>()){
				MaterialValue = (int)hit.collider.gameObject.GetComponent<MaterialSetter>().materialValue;
				return;
			}
			if(Physics.Raycast(transform.position, Vector3.down, out hit, RayDistance, checkMaterialLayer)){
				
				if(hit.collider.gameObject.GetComponent<MaterialSetter>()){
					MaterialValue = (int)hit.collider.gameObject.GetComponent<MaterialSetter>().materialValue;
				}
				else{
					MaterialValue = (int)DefaultMaterialValue;
				}
			}
			else{
				MaterialValue = (int)DefaultMaterialValue;
			}
		}
		void PlayJumpLand(bool Jump_Land){
			var JumpLandInstance = RuntimeManager.CreateInstance(JumpLandPath);
			JumpLandInstance.AttachInstanceToGameObject(transform);
			JumpLandInstance.setParameterByName("Ground",MaterialValue);
			// 0 marks a jump and 1 a landing; releasing right after start lets FMOD free the
			// instance once playback ends.
			JumpLandInstance.setParameterByName("JumpLand",Jump_Land ? 0f : 1f);
			JumpLandInstance.start();
			JumpLandInstance.release();
		}
		void PlayFootsteps(){
			if(mCharC.isGrounded){
				var FootstepsInstance = RuntimeManager.CreateInstance(FoostepsPath);
				FootstepsInstance.AttachInstanceToGameObject(transform);
				FootstepsInstance.setParameterByName("Ground",MaterialValue);
				FootstepsInstance.setParameterByName("MoveSpeed",PlayerRunning);
				FootstepsInstance.start();
				FootstepsInstance.release();
			}
		}
		void SetDefaultFootstepMaterial(Scene scene, LoadSceneMode mode)
		{
			// Any other scene leaves the previous default unchanged.
			if(scene.name == PersistingSceneSwitcher.WorkshopSceneName)
			{
				DefaultMaterialValue = FootstepsMaterials.Tile;
			}
			else if(scene.name == PersistingSceneSwitcher.ShootingRangeSceneName)
			{
				DefaultMaterialValue = FootstepsMaterials.Grass;
			}
		}
		void OnControllerColliderHit(ControllerColliderHit hit)
		{
			
			if(!PersistingSceneSwitcher.IS_WORKSHOP_LOADED)
			{
				var pScript = hit.gameObject.GetComponent<PlayerCatcher>();
				if(pScript)
				{
					Player.INSTANCE.Teleport(pScript.teleportPosition, true);			
				}
			}
		}
	}
}
