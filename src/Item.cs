/*
 * Makes a rigidbody object pickable by the player. OnScan shows a pick-up hint and OnClick tries
 * Pick, but only when Carryable is set and the grab cooldown has passed. OnGrabbed switches
 * physics and layer and restarts that cooldown, while FreezeAt and Unfreeze pin the item to a
 * transform and toggle Carryable. The getters at the end look through a Container's contained
 * object for its attachment, part info or gun.
 */
using Controllers;
using FMODUnity;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UserInterface;

[RequireComponent( typeof( Rigidbody ) )]
public class Item : MonoBehaviour, IClickable, IGoalSprite
{
	public bool Carryable { get; private set; }
	public Rigidbody mRB { get; private set; }

	[TextArea]
	public string UIInfo = "Item";

	public WorkshopSounds pickUpSound = WorkshopSounds.NONE;

	internal Press mOnBeingPressed = new Press( 1f );

	[SerializeField]
	private Sprite itemIcon;

	[SerializeField]
	private float RotationToZeroSpeed;

	private float timeWhenCanBeGrabbed = 0f;
	/// <summary>
	/// OnGrabbed sets timeWhenCanBeGrabbed to now plus this delay, so OnScan and Pick refuse for
	/// 0.4 s after each grab or release.
	/// </summary>
	private float delayBetweenGrabs = 0.4f;

	private List<IClickable> lockTo = new List<IClickable>();

	private bool blockAnyInteractions;
	private System.Action onPickAction = null;

	private MonoHighlightable highlightable;

	protected virtual void Awake( )
	{
		mRB = GetComponent< Rigidbody >();
		highlightable = GetComponent<MonoHighlightable>();
		Carryable = true;
	}

	void Update( )
	{
		// Straightening runs only while the player carries this exact item and a positive speed is
		// set.
		if( RotationToZeroSpeed > 0 && Player.INSTANCE.CarriedItem == this )
        {
			Quaternion beforeRotation = transform.localRotation;
			// LookAt with forward set to world up yields the target orientation; the old rotation
			// is kept so the next line can ease toward it.
			transform.LookAt(transform.position + Vector3.up, Vector3.up);
			// Quaternion.Lerp clamps t to [0,1]; e.g. speed 6 at 60 fps gives t = 0.1, covering a
			// tenth of the remaining turn each frame.
			transform.localRotation = Quaternion.Lerp(beforeRotation, transform.localRotation, Time.deltaTime * RotationToZeroSpeed);
        }
	}

	public void OnAddedToOutgoing( )
	{
		Carryable = false;
	}

	public virtual bool OnScan( bool cursorPointing = true )
	{
		// All three conditions must hold; unlike Pick, this also requires the cursor to be
		// pointing.
		if (((Time.timeSinceLevelLoad > timeWhenCanBeGrabbed) & Carryable) && cursorPointing)
		{
			ManageEvents.SetCursorActive.Invoke( );

			if (highlightable)
            {
				highlightable.Highlight();
			}

			ManageEvents.ShowCursorHints.Invoke(new List<KeyDisplayData>()
			{
				new KeyDisplayData(RedefinableID.Use, "GAME_UI/L_CURSOR_HINT_CAN_PICK_UP")
			});

			return true;
		}

		return false;
	}

	public virtual bool OnClick( )
	{
		return Pick( );
	}

	protected bool Pick()
	{
		Debug.Log($"Pick {this}: time: {Time.timeSinceLevelLoad - timeWhenCanBeGrabbed} carryable: {Carryable}");

		if( ( Time.timeSinceLevelLoad > timeWhenCanBeGrabbed ) && Carryable )
		{
			// The player decides whether the pick succeeds; sound, unlock event and callback
			// follow only on success.
			bool pick = Player.INSTANCE.PickItem( this );

			if (pick)
			{
				PlaySound(pickUpSound);
				ManageEvents.InteractionUnlockEvent.Invoke(this);
				onPickAction?.Invoke();
				// The callback is one-shot: it is cleared after a successful pick, but kept when
				// the pick fails.
				onPickAction = null;
			}

			return pick;
		}

		return false;
	}

	public virtual bool OnPress( int id )
	{
		return false;
    }

	public bool OnGrab( )
	{
		return false;
	}

	public void SetOnPick(System.Action a)
    {
		onPickAction = a;
    }

	protected void PlaySound( WorkshopSounds sound )
	{
		if ( sound != WorkshopSounds.NONE )
			RuntimeManager.PlayOneShot( AudioController.workshopSoundsDictionary[ sound ] );
	}

	public void FreezeAt(Transform target, bool gravity = true)
	{
		// Clearing Carryable makes OnScan and Pick refuse until Unfreeze sets it again.
		Carryable = false;
		transform.SetParent( target );
		mRB.useGravity = gravity;
		mRB.constraints = RigidbodyConstraints.FreezeAll;
		// Kinematic with all constraints frozen keeps physics from moving the item away from the
		// target it was snapped to.
		mRB.isKinematic = true;
		mRB.ResetInertiaTensor();

		transform.position = target.position;
		transform.rotation = target.rotation;
	}
	
	public void Unfreeze()
	{
		Carryable = true;
		transform.SetParent( null );
		mRB.useGravity = true;
		mRB.constraints = RigidbodyConstraints.None;
		mRB.isKinematic = false;
	}

	public void LockToInteractions(List<IClickable> newLock)
	{
		// The list is copied, so later changes to the caller's list don't alter the lock.
		lockTo = new List<IClickable>(newLock);
	}

	/// <summary>
	/// The stored lock is handed out once: a copy is returned and the field is cleared. When the
	/// lock is empty, a fresh empty list and false are returned.
	/// </summary>
	public bool GetLockOnInteractions(out List<IClickable> result)
	{
		if (lockTo.Count > 0)
		{
			result = new List<IClickable>(lockTo);
			lockTo.Clear();
			return true;
		}

		result = new List<IClickable>();
		return false;
	}

	public void OnGrabbed(bool isGrabbedNow)
	{
		if (isGrabbedNow)
		{
			mRB.isKinematic = true;
			// While grabbed the body is kinematic and sits on layer 16; release restores layer 9.
			gameObject.layer = 16;
		}
		else
		{
			var col = GetComponent<Collider>();
			if (col)
			{
				col.enabled = true;
			}

			mRB.isKinematic = false;
			// Zeroing velocity on release stops the item from keeping motion it had before it was
			// grabbed.
			mRB.velocity = Vector3.zero;
			mRB.ResetInertiaTensor();
			gameObject.layer = 9;
		}

		// Both grab and release restart the cooldown.
		timeWhenCanBeGrabbed = Time.timeSinceLevelLoad + delayBetweenGrabs;
	}
	
	public virtual string OnInspectMessage( )
	{
		// For a contained gun with a quest, the title is written first and IsGunGoodEnoughForQuest
		// appends to the same builder through ref; otherwise the object's name is used.
		var gun = GetMyGun;

		if (gun != null && gun.mQuest)
		{
			var sb = new StringBuilder($"Gun from quest {gun.mQuest.Title}");
			gun.mQuest.IsGunGoodEnoughForQuest(ref sb);
			return sb.ToString();
		}

		return gameObject.name;
	}
	
	public Sprite GetGoalSprite() 
	{
		return itemIcon;
	}

	public Transform GetGoalTransformOverride()
	{
		return transform;
	}
	
	public Attachment GetMyAttachment
	{
		get
		{
			// Non-containers and empty containers return null from all three getters.
			// GetMyInfoOnPart also needs a Cloner on the contained object.
			if (this as Container)
			{
				if (((Container)this).mContained == null)
				{
					return null;
				}

				return ((Container)this).mContained.GetComponent<Attachment>();
			}

			return null;
		}
	}
	
	public InfoOnPart GetMyInfoOnPart
	{
		get
		{
			if (this as Container)
			{
				if (((Container)this).mContained == null)
				{
					return null;
				}

				var cloner = ((Container)this).mContained.GetComponent<Cloner>();

				if (cloner)
				{
					return cloner.mInfoOnPart;
				}
			}

			return null;
		}
	}
	
	public Gun GetMyGun
	{
		get
		{
			if (this as Container)
			{
				if (((Container)this).mContained == null)
				{
					return null;
				}

				return ((Container)this).mContained.GetComponent<Gun>();
			}

			return null;
		}
	}
}
