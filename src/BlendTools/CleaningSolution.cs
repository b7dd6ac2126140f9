namespace BlendTools
{
	using Controllers;
	using UnityEngine;
	using UnityEngine.AI;

	/// <summary>
	/// Blend controller for soliting that cleans dirty - yellow... materal for example
	/// </summary>
	public class CleaningSolution : BlendTool
	{
		public Transform LocatorForRag;

		/// <summary>
		/// Which Rag object should cleaning solution fill up
		/// </summary>
		public CleaningRagBlend mRag;

		/// <summary>
		/// the speed at which the cleaning fluid should get into the rag
		/// </summary>
		public float FillUpSpeed = 5f;

		/// <summary>
		/// the speed at which the cleaning fluid moves to the rag
		/// </summary>
		public float moveSpeed = 1f;

		/// <summary>
		/// the distance at which the cleaning fluid starts emptying into the rag
		/// </summary>
		public float activeDistance = 0.1f;

		protected override void Awake()
		{
			base.Awake();

			CanBeUsed = CanBeUsedFunc;

			// Clears the inherited use handlers so using the bottle on the rag is the only action.
			FuncsOnUse.Clear();
			FuncsOnUse.Add(PutSolutionOnRag);
		}

		protected override void Update()
		{
			base.Update();
			if(IN_HAND_TOOL == this)
			{
				Debug.Log($"{this.name} is in use: {this.isInUse}");
				if(this.isInUse)
				{
					var distance = Vector3.Distance(transform.position, mRag.transform.position);
					if (DEBUG) Debug.Log($"{ this } is in use, d: { distance }");
					// Moves at moveSpeed units per second and never overshoots the rag's position.
					transform.position = Vector3.MoveTowards(transform.position, mRag.transform.position, Time.deltaTime * moveSpeed);
					// Distance is measured before this frame's move, so filling starts a frame
					// after the bottle gets within activeDistance.
					if (distance < this.activeDistance)
					{
						mRag.FillUp(this);
					}
					// Use has to be set again every frame. Without it the bottle drifts back to
					// the player's carry hand.
					this.isInUse = false;
				}
				else
				{
					transform.position = Vector3.MoveTowards(transform.position, Player.INSTANCE.mCarryHand.position, Time.deltaTime * moveSpeed);
				}
			}
		}

		private bool CanBeUsedFunc(InfoOnPart i)
		{
			if (Player.INSTANCE.CurrentWorkspace != mWorkspace)
			{
				return false;
			}

			// Usable only during the Procurement phase and at this workspace.
			if(Quest.CURRENT_PHASE != Phase.Procurement)
			{
				return false;
			}

			return true;
		}

		private bool PutSolutionOnRag(IClickable target, RaycastHit hit)
		{
			if (DEBUG) Debug.Log($"Put solution on Rag: { target } vs { mRag } = { target == mRag }");
			if (target == mRag)
			{
				return true;
			}
			return false;
		}

		protected override string CursorScanInfo
		{
			get
			{
				return "Cleaning solution";
			}
		}
	}
}
