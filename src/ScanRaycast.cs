using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

using CyriLin;
using BlendTools;

/// <summary>
/// Finds IClickable and IScannable objects under the mouse each frame, hands them to an in-hand
/// tool or starts a ClickEvent, and runs that event's completion when Keep returns false.
/// </summary>
internal class ScanRaycast : MonoBehaviour {

	public Camera mCamera;
	public GraphicRaycaster mRaycaster;
	public bool HitUI = true;
	public float GrabClickDelay = 0.1f;
	public float GrabClickMaxDist = 5f;
	public float DelayPressStart = 0.05f;


	public bool DEBUG = true;
	public bool DEV_Unlock_Interactions = false;
	public bool DEV_Unlock_Block = false;

	/// <summary>
	/// Rays stop at this distance, so anything farther than 3 units is never scanned or clicked.
	/// </summary>
	float maxScanDistance = 3f;
	LayerMask layerMaskAll = -1;
	/// <summary>
	/// Layer indices compared against collider layers; they must match the project's layer settings
	/// for "BlockRays", "Priority", "Item", "GunPart" and "Workspace".
	/// </summary>
	int layerBlockRays = 14;
	int layerPriority = 11;
	int layerItem = 9;
	int layerGunPart = 8;
	int layerWorkspace = 10;

	// Flags
	public bool UIFeatureJustUpdated = false;
	public bool ManipulatingAnObject = false;

	public static ManageEvents.FloatEvent PressingEvent = new ManageEvents.FloatEvent();
	public static ManageEvents.BoolEvent GrabAvailableEvent = new ManageEvents.BoolEvent();

	public string DEBUG_STRING;
	public string DEBUG_TARGETS;

	/// <summary>
	/// The press or drag in progress. While it is set, Update runs its Keep and OnComplete instead
	/// of scanning.
	/// </summary>
	ClickEvent Current = null;
	/// <summary>
	/// A non-empty list restricts targets to its members; an empty list means no lock.
	/// </summary>
	List<IClickable> lockInteractions { get { return ManageEvents.LOCK_INTERACTIONS; } }

	PointerEventData mPointerEventData = null;

    /// <summary>
    /// Pairs a clickable with the raycast hit that found it, so tools receive the exact hit point.
    /// </summary>
    internal struct ClickableHit{

		internal IClickable mClickable;
		internal RaycastHit mHit;

        internal ClickableHit(IClickable c, RaycastHit h) {
			mClickable = c;
			mHit = h;
        }

    }

    /// <summary>
    /// One press of the Use input. Keep runs every frame and a false return ends the event and
    /// calls OnComplete with the targets under the cursor at that moment.
    /// </summary>
    public class ClickEvent {

		public IClickable Target;

		public Vector2 ClickStartPosition;
		public float TimeStarted;
		public Part Part;
		public Func<bool> Keep;
		public Action<List<ClickableHit>> OnComplete;
		public bool Moved = false;

		/// <summary>
		/// Used when the press starts over nothing, so Target and Part stay null.
		/// </summary>
		public ClickEvent(Func<bool> keep, Action<List<ClickableHit>> onComplete) {

			Keep = keep;
			OnComplete = onComplete;

			TimeStarted = Time.timeSinceLevelLoad;
			ClickStartPosition = Input.mousePosition;
		}

		public ClickEvent(IClickable target, Func<bool> keep, Action<List<ClickableHit>> onComplete) {

			// If target is null, you are doing something wrong!
			if (target == null) {
				Debug.LogError("ClickEvent without target should not be created by this constructor!");
			}

			Target = target;
			Keep = keep;
			OnComplete = onComplete;

			TimeStarted = Time.timeSinceLevelLoad;
			ClickStartPosition = Input.mousePosition;

			// Part is only filled for MeshOfPart targets; it drives the part-grab and drop events.
			MeshOfPart m = target as MeshOfPart;
			if (m) Part = m.mPart;
		}

		public override string ToString() {

			if (Target == null) return "Empty ClickEvent";

			return string.Format("ClickEvent Target: {0}, Pos: {1}, Time: {2}", Target, ClickStartPosition, TimeStarted);
		}
    }

	/// <summary>
	/// Without a camera and raycaster the component disables itself before subscribing, so it never
	/// receives any events.
	/// </summary>
	void Awake(){

		if (mCamera == null || mRaycaster == null) {

			Debug.LogError(this +" doesn't have dependencies!");

			enabled = false;
			return;
		} 

		ManageEvents.UIFeatureUpdatesEvent.AddListener(OnUIFeatureUpdates);
		ManageEvents.ManipulatingAnObjectEvent.AddListener(OnManipulatingAnObject);

		ManageEvents.InteractionLockEvent.AddListener(OnInteractionLock);
		ManageEvents.AddInteractionLockEvent.AddListener(AddInteractionLockEvent);
		ManageEvents.InteractionUnlockEvent.AddListener(OnInteractionUnlock);
		ManageEvents.PointsOfInterestLockEvent.AddListener(OnPointOfInterestsLocked);

		ManageEvents.AssemblyPhaseEvent.AddListener(OnAssemblyPhase);

		layerMaskPriority = LayerMask.GetMask("Priority");
		layerMaskItemAndPart = LayerMask.GetMask("Item", "GunPart", "Priority");
		layerMaskWorkspaceOnly = LayerMask.GetMask("Workspace");
		layerMaskAllClickable = LayerMask.GetMask("Item", "GunPart", "Priority", "Workspace", "BlockRays");
	}

	void OnManipulatingAnObject() {
		ManipulatingAnObject = true;
	}

	void OnUIFeatureUpdates() {
		UIFeatureJustUpdated = true;
	}

	/// <summary>
	/// A phase change drops the press in progress without calling its OnComplete.
	/// </summary>
	void OnAssemblyPhase(Phase p) {
		Current = null;
	}

	LayerMask layerMaskPriority;
	LayerMask layerMaskItemAndPart;
	LayerMask layerMaskWorkspaceOnly;
	LayerMask layerMaskAllClickable;

	/// <summary>
	/// Incremented when each ClickEvent completes, so Press can tell a new press from a continuing
	/// one.
	/// </summary>
	int pressID = 0;
	float timerPressStart = 0;

	Vector3 lastMousePos;

	void Update () {

		if ( Current != null ) {
			DEBUG_STRING = Current.ToString();
		} else {
			DEBUG_STRING = "No target";
		}

		// Dev options for unlocking
		if (DEV_Unlock_Interactions) {
			DEV_Unlock_Interactions = false;
			// A null array clears every interaction lock.
			OnInteractionLock(null);
		}
		if (DEV_Unlock_Block) {
			DEV_Unlock_Block = false;
			Player.UNBLOCK_TRANSITIONS();
		}

		// Locked targets are kept un-highlighted every frame.
		if (lockInteractions.Count > 0) {

			foreach (IClickable ic in lockInteractions) {

				if (ic != null) {
					ic.OnScan(false);
					DEBUG_STRING += " interactions locked";
				}
			}
		}

		// Skip this frame if we've had a UI Feature update.
		// Important thing is that OnClick is not called.
		if (UIFeatureJustUpdated || ManipulatingAnObject) {
			// Both flags are cleared and the frame is skipped, so a click that set them cannot
			// also reach OnClick. lastMousePos is still updated so the next pan delta does not
			// jump.
			UIFeatureJustUpdated = false;
			ManipulatingAnObject = false;
			lastMousePos = Input.mousePosition;
			return;
		}

		IScannable scannable;

		List<ClickableHit> targets = FindTargets(out scannable);


		if (Current != null)
		{

			if (Current.Target == null) {
				// The pan delta is the previous position minus the current one, so it points
				// opposite to the mouse movement.
				ManageEvents.CursorGrabPanEvent.Invoke (lastMousePos - Input.mousePosition, new List<IClickable>());
			} else {
				ManageEvents.CursorGrabPanEvent.Invoke (lastMousePos - Input.mousePosition, new List<IClickable>(){Current.Target});
			}

			

			// THIS is the calling of OnClick done after mouse button release
			if (!Current.Keep.Invoke ()) {
				Current.OnComplete.Invoke (targets);

				if (DEBUG) Debug.Log (String.Format ("Dropping: {0}", Current));
				Current = null;
				// The increment happens after OnComplete, so presses during the finished event
				// used the old ID.
				pressID++;
			}

		} else {

			Scan(targets, scannable);

		}
		lastMousePos = Input.mousePosition;
	}

	/// <summary>
	/// Returns true only when a tool was used or a MeshOfPart was highlighted; a highlight from the
	/// general fallback loop returns false.
	/// </summary>
	bool Scan(List<ClickableHit> hits, IScannable scannable) {

		IClickable target = null;

		RaycastHit hit = new RaycastHit();

		// If a tool is in hand, its use has priority and no regular clicks should happen.
		if (CyriLin.Tool.IN_HAND_TOOL && hits.Count > 0) {

			if (hits.Count > 0) {
				target = hits[0].mClickable;
				hit = hits[0].mHit;
			}

			if (target == null) {
				return false;
			}

			target.OnScan(true);

			CyriLin.Tool.IN_HAND_TOOL.Use(target, hit, UseClick);
			return true;
		}
		// If a tool is in hand, its use has priority and no regular clicks should happen.
		else if (BlendTools.Tool.IN_HAND_TOOL && !GrabClick) {

			if (hits.Count > 0) {
				target = hits[0].mClickable;
				hit = hits[0].mHit;
			}

			if (target == null) {
				return false;
			}

			target.OnScan(true);

			BlendTools.Tool.IN_HAND_TOOL.Use(target, hit, UseClick);
			return true;
		}


		if (UseClick) {

			if ( hits.Count > 0 ) {

				// At the assembly table, the first MeshOfPart whose part is active wins over
				// whatever the layer sort put first.
				if (Player.CURRENT_WORKSPACE == Workspaces.AssemblyTable.INSTANCE) {

					MeshOfPart meshOfPart = null;

					foreach (ClickableHit ch in hits) {

						meshOfPart = ch.mClickable as MeshOfPart;

						if (meshOfPart != null) {


							if (meshOfPart.mPart.IsPartActive()) {
								target = meshOfPart;
								break;
							} else {
								meshOfPart = null;
							}
						}
					}

				}

				// Otherwise (if statement above failed) OR if a gun is not on the table, we take the first reasonable hit target
				if (target == null) target = hits [0].mClickable;

				// The lambdas capture the local target, not Current.Target, so OnPress and OnClick
				// go to the target chosen at press time.
				Current = new ClickEvent (target, () => {
					// Return false to successfully clear Current and run OnClick

					// 1. Allow grabbing, if we are not pressing anything.
					if (Current.Moved || Vector3.Distance (Current.ClickStartPosition, Input.mousePosition) > GrabClickMaxDist) {

						Current.Moved = true;
						ManageEvents.GrabEvent.Invoke ();

						if (Current.Part) ManageEvents.PartGrabbedEvent.Invoke (Current.Part);
					} else {

						// Only call press if it's been an awhile
						if ( Time.timeSinceLevelLoad > Current.TimeStarted + DelayPressStart )
							target.OnPress (pressID);
					}
					return UseClick;
				}, (List<ClickableHit> hitsWhenThisCompletes) => {

					// Scan over each target found when mouse was released,
					// if we match the same target we want to over OnClick.
					foreach (ClickableHit ch in hitsWhenThisCompletes) {

						if (ch.mClickable == target) {

							if (target.OnClick ())
								return;
						}

					}

					// If that fails, we didn't match a target
					// Despite this, there's a chance another should be called
					if (Current != null && Current.Moved && Current.Part) {
						// Drag the any part onto another target, send the event and leave!
						foreach (ClickableHit s in hitsWhenThisCompletes) {

							// The loop returns after the first hit that is an IGrabPartTarget,
							// so only the nearest such target is offered the dropped part.
							IGrabPartTarget gpt = s.mClickable as IGrabPartTarget;

							if (gpt != null) {
								gpt.OnGrabEnded (Current.Part);
								return;
							}
						}
					} else {

						// We haven't hit a direct target, or grabbed a part.
						// Scan the same list again and see if anything else catches on.
						foreach (ClickableHit ch in hitsWhenThisCompletes) {

							if (ch.mClickable.OnClick ()) {
								return;
							}
						}

					}
				});

			} else {

				// If we clicked over NOTHING, we want to start checking in case it's a quick drag!

				Current = new ClickEvent(() => {

					return UseClick;

				}, (List<ClickableHit> hitsWhenThisCompletes) => {
					
				});

			}

		} else {

			// Middle mouse pans while no Use press is in progress.
			if (Input.GetMouseButton (2) ) {

				ManageEvents.CursorGrabPanEvent.Invoke (lastMousePos - Input.mousePosition, GetClickables (hits));
			}


			if (hits.Count > 0) {

				if (Player.CURRENT_WORKSPACE == Workspaces.AssemblyTable.INSTANCE) {

					MeshOfPart meshOfPart = null;


					// Go through the first list of hits, stopping if you find an enabled part
					foreach (ClickableHit ch in hits) {

						meshOfPart = ch.mClickable as MeshOfPart;

						if (meshOfPart != null) {

							if (meshOfPart.mPart.IsPartActive()) {
								meshOfPart.OnScan (true);
								return true;
							} else {
								meshOfPart = null;
							}
						}
					}

					// Go through the first list of hits, stopping at any Mesh of part.
					// (This SHOULD be a deactivated gun's parts)
					foreach (ClickableHit ch in hits) {

						meshOfPart = ch.mClickable as MeshOfPart;

						if (meshOfPart != null) {
							meshOfPart.OnScan (true);
							return true;
						}
					}

				}

				// Otherwise (if statement above failed) OR if a gun is not on the table, we take the first reasonable hit target
				foreach (ClickableHit ch in hits) {

					if (ch.mClickable.OnScan (true)) {
						// We've hit an iclickable.
						return false; // it's fine, we will release it immediately after this method.
					}
				}

			}


			// The scannable only scans when no clickable accepted the scan.
			if (scannable != null) {
				scannable.OnScan ();
			}

		}

		return false;
	}

	/// <summary>
	/// Returns all Hits that include an IClickable, and the scannable under the cursor.
	/// </summary>
	List<ClickableHit> FindTargets(out IScannable scannable) {


		Ray ray = mCamera.ScreenPointToRay (Input.mousePosition);

		List<RaycastHit> hits = Raycast (ray);

		scannable = null;

		RaycastHit raycastHit;

		// A separate ray is used because the scannable is looked up only on Item, GunPart and
		// Priority layers and ignores BlockRays.
		if (Physics.Raycast (ray, out raycastHit, maxScanDistance, layerMaskItemAndPart)) {
			scannable = raycastHit.collider.GetComponent<IScannable> ();
		}

		List<ClickableHit> targets = new List<ClickableHit> ();

		IClickable clickable;

		foreach (RaycastHit hit in hits) {
			clickable = hit.collider.GetComponent<IClickable> ();

			// Objects with several colliders are added once, keeping the best-ranked hit.
			if (clickable != null && !HitContains (targets, clickable)) {


				if (lockInteractions.Count > 0)
				{
					if (lockInteractions.Contains (clickable))
						targets.Add (new ClickableHit (clickable, hit));
				} else {
					targets.Add (new ClickableHit (clickable, hit));
				}

			}
		}

		if (DEBUG) {

			StringBuilder builder = new StringBuilder ("Hits: ");
			foreach (ClickableHit h in targets) {

				builder.Append (String.Format ("{0}, ", h.mClickable));
			}

			DEBUG_TARGETS = builder.ToString ();
		}


		return targets;
	}

	List<RaycastHit> Raycast(Ray ray) {

		List<RaycastHit> hits = new List<RaycastHit> ();

		// Hits are ordered by distance so the first BlockRays hit cuts off everything behind it.
		// The BlockRays collider itself is not added.
		foreach (RaycastHit hit in Physics.RaycastAll (ray, maxScanDistance, layerMaskAllClickable).OrderBy(h => Vector3.Distance(h.point , ray.origin))) {

			if (hit.collider.gameObject.layer == layerBlockRays)
				break;

			hits.Add (hit);
		}

		// Higher LayerVal first, so the order is Priority, then GunPart, then Item, then the rest.
		// OrderByDescending is stable, so hits on the same layer keep their distance order.
		hits = hits.OrderByDescending (h => LayerVal (h.collider.gameObject.layer)).ToList ();
		return hits;
	}


	int LayerVal(int layer) {

		if (layer == layerPriority) {
			return 100;
		} else if (layer == layerGunPart) {
			return 50;
		} else if (layer == layerItem) {
			return 10;
		} else {
			return 0;
		}

	}

	void OnInteractionLock(IClickable[] lockTo) {

		if (lockTo == null) {
			Debug.Log ("<color=green>Interactions unlocked.</color>");
			ManageEvents.LOCK_INTERACTIONS.Clear ();
			if (ManageEvents.POINTS_OF_INTERESTS.Count > 0) {
				ManageEvents.UpdatePins.Invoke (ManageEvents.POINTS_OF_INTERESTS);
			} else {
				ManageEvents.UpdatePins.Invoke (null);
			}
		}

		else {

			StringBuilder builder = new StringBuilder ("<color=green>Interaction lock called for:");

			foreach (IClickable click in lockTo) {
				builder.Append (click);
				builder.Append (", ");
			}

			builder.Append (".</color>");
			Debug.Log (builder.ToString ());

			// The array is copied into a new list, replacing the shared list rather than changing
			// it.
			ManageEvents.LOCK_INTERACTIONS = new List<IClickable> (lockTo);
		}
	}

	void AddInteractionLockEvent(IClickable toLock) {

		// Append to the current interaction lock entirely.

		List<IClickable> newLock = ManageEvents.LOCK_INTERACTIONS;
		// This adds to the shared list in place before it is copied again, so listeners also see
		// the change before the lock event.
		newLock.Add (toLock);

		OnInteractionLock (newLock.ToArray ());
	}

	void OnInteractionUnlock(IClickable unlock) {

		if (lockInteractions.Contains (unlock)) {
			ManageEvents.LOCK_INTERACTIONS.Remove (unlock);
		} else {
			Debug.Log (string.Format ("Raycaster Can't unlock {0} as it was not locked!", unlock));
		}

	}

	void OnPointOfInterestsLocked(UserInterface.IPointOfInterest[] pointsOfInterests) {

		if (pointsOfInterests == null) {
			ManageEvents.POINTS_OF_INTERESTS.Clear ();
			if (ManageEvents.LOCK_INTERACTIONS.Count > 0) {
				ManageEvents.UpdatePins.Invoke (ManageEvents.LOCK_INTERACTIONS);
			} else {
				ManageEvents.UpdatePins.Invoke (null);
			}
			return;
		}

		List<IClickable> newPOILock = new List<IClickable> ();

		for (int i = 0; i < pointsOfInterests.Length; i++) {

			IClickable clickable = pointsOfInterests [i] as IClickable;

			if (clickable != null) {
				newPOILock.Add (clickable);
			}
		}

		ManageEvents.POINTS_OF_INTERESTS = newPOILock;
	}



	bool UseClick {
		// The cast relies on InputAxis.GET's bool conversion to read the held state.
		get { return (bool)InputAxis.GET (RedefinableID.Use); }
	}

	bool UseClickUp {
		get { return InputAxis.GET (RedefinableID.Use).Up; }
	}

	bool GrabClick {
		get { return false; }
	}

	bool GrabClickUp {
		get { return false; }
	}

	List<IClickable> GetClickables(List<ClickableHit> hits) {

		List<IClickable> targets = new List<IClickable> ();

		foreach (ClickableHit ch in hits) {

			if (ch.mClickable != null) {
				targets.Add (ch.mClickable);
			}
		}

		return targets;
	}

	static bool HitContains(List<ClickableHit> original, IClickable c) {

		foreach (ClickableHit ch in original) {
			if (ch.mClickable == c) {
				return true;
			}
		}

		return false;
	}
}


/// <summary>
/// Turns repeated per-frame calls sharing an ID into a timed hold.
/// </summary>
public class Press {

	float timeToFinishPress = 0f;
	float delay = 0f;

	int lastID = 0;

	bool usedUp = false;

	public Press (float delayToSuccessfulPress) {
		delay = delayToSuccessfulPress;
	}

	/// <summary>
	/// BeingPressed if: returned 0-1.
	/// Full press: returned 1.
	/// Full press done before being released: returned 2.
	/// </summary>
	/// <returns>The pressed.</returns>
	public float BeingPressed(int id) {

		// We are a continued press. Check how far we along we are.
		if (id == lastID) {

			// With a delay of 2 and 0.5 s left, the ratio is 0.25 and completion is 0.75.
			float completion = 1 - Mathf.Clamp01((timeToFinishPress - Time.timeSinceLevelLoad) / delay);
			ScanRaycast.PressingEvent.Invoke (completion);

			// Clamp01 returns exactly 1 once time passes the deadline, so this exact comparison
			// holds.
			if (completion == 1f) {

				// Return 2 for a fulfilled press where we've already completed the method.
				if (usedUp) {
					return 2;
				} else {
					usedUp = true;
					return 1;
				}


			} else {
				// return the value if we haven't yet hit the target press timer
				return completion;
			}

		}

		// This is a new press. Reset the timer and id.
		timeToFinishPress = Time.timeSinceLevelLoad + delay;
		lastID = id;
		usedUp = false;


		return 0;
	}
}



[Serializable]
public class CursorReservation
{
    public Sprite mCursorSprite;
    public Sprite mCursorIcon;
    public Vector2 mHotspot;
    public int Priority;

    /// <summary>
    /// Decides whether the reservation stays active. The default constructor uses DontKeep, which
    /// never keeps it.
    /// </summary>
    public Func<bool> KeepWhile;

    public CursorReservation()
    {
        Priority = 100;
        KeepWhile = DontKeep;
    }

    public CursorReservation(Sprite cursorSprite, Sprite cursorIcon, Vector2 hotspot, Func<bool> keepWhile, int priority = 10)
    {
        mCursorSprite = cursorSprite;
        mCursorIcon = cursorIcon;
        mHotspot = hotspot;
        Priority = priority;
        KeepWhile = keepWhile;
    }

    bool DontKeep()
    {
        return false;
    }
}
