/*
 * A clickable range button. A click toggles every linked foldable target, plays a sound and
 * animates a press down and back up, then starts a cooldown of ClickDelay seconds measured in
 * level time. Scans and clicks during the cooldown are refused. Focus locks interaction to this
 * button until the next accepted click releases it.
 */
using UnityEngine;
using System.Collections.Generic;
using UserInterface;
using FMODUnity;
using System;
using static Extensions;


namespace Shooting {
	internal class RangeButton : MonoHighlightable, IClickable {

		public List <FoldableTarget> Targets;

		/// <summary>
		/// An offset in local space; Awake converts it to a world-space pushed position once.
		/// </summary>
		public Vector3 ClickDelta = new Vector3 (0, -0.01f, 0);
		public float ClickDelay = 0.5f;

		public Action ExtraActionOnClick;

		/// <summary>
		/// The level time after which clicks and scans are accepted again. It starts at 0, so the
		/// first click works.
		/// </summary>
		private float timeReady;
		private string UIInfo = "GAME_UI/L_CURSOR_HINT_TARGET_BUTTON";
		private Vector3 originalPos;
		private Vector3 pushedPos;
		private bool focused = false;

		protected override void Awake () {
			base.Awake ();
			if (Targets.Count == 0) {
				Debug.LogError (string.Format ("{0} doesn't have dependencies!", this));
			}
			originalPos = transform.position;
			pushedPos = transform.position + transform.TransformVector (ClickDelta);
		}

		public void SetInteractive (bool lockTo) {
			// true enables the collider, false disables it.
			GetComponent <Collider> ().enabled = lockTo;
		}

		public void Focus () {
			ManageEvents.InteractionLockEvent.Invoke (this);
			focused = true;
		}

		public bool OnClick () {
			if (Time.timeSinceLevelLoad > timeReady) {
				foreach (FoldableTarget trg in Targets) {
					trg.Toggle ();
				}
				RuntimeManager.PlayOneShot ("event:/ShootingRange/Targets/TargetsButton", transform.position);
				// Press down for 70% of ClickDelay and return for 30%. With 0.5 that is 0.35 s
				// down and 0.15 s up, so the whole motion matches the cooldown.
				transform.LeanMove (pushedPos, ClickDelay * 0.7f).setEaseInOutSine ().setOnComplete (() => {transform.LeanMove (originalPos, ClickDelay * 0.3f).setEaseInOutExpo ();});
				timeReady = Time.timeSinceLevelLoad + ClickDelay;

				if (focused) {
					focused = false;
					ManageEvents.InteractionUnlockEvent.Invoke (this);
				}

				if (ExtraActionOnClick != null) {
					ExtraActionOnClick ();
				}
				return true;
			}
			return false;
		}

		public bool OnGrab () {
			return false;
		}

		public bool OnPress (int id) {
			return false;
		}

		public bool OnScan (bool cursorPointing = true) {
			if (Time.timeSinceLevelLoad > timeReady) {
				Highlight ();
				if (cursorPointing) {
					ManageEvents.SetCursorActive.Invoke ();
					ManageEvents.ShowCursorHints.Invoke (new List<KeyDisplayData> (){ new KeyDisplayData (RedefinableID.Use, new LocalizeConfig (UIInfo))});
				}
				return true;
			}
			return false;
		}
	}
}
