/*
 * A clickable tour area. Scanning it adjusts the outline width. Clicking fires BeforeClickEvent,
 * then the inspector-set OnClickEvent, then deactivates its GameObject. It also supplies an icon
 * and an optional position override for goal markers.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Workspaces;

namespace UserInterface
{
	public class TutInteractive : Interactive, IGoalSprite
	{
		public override bool OnScan(bool cursorPointing = true)
		{
			this.highlighted = true;
			// Pointing the cursor at it shows the cursor and widens the outline to 2. Otherwise
			// the outline is 0.5 and the method returns false.
			if (cursorPointing)
			{
				ManageEvents.SetCursorActive.Invoke();
				this.mOutline.DilateShift = 2f;
				return true;
			}
			this.mOutline.DilateShift = 0.5f;
			return false;
		}

		public override bool OnClick()
		{
			this.BeforeClickEvent.Invoke();
			this.OnClickEvent.Invoke();
			base.gameObject.SetActive(false);
			return true;
		}

		public Sprite GetGoalSprite()
		{
			return this.icon;
		}

		public Transform GetGoalTransformOverride()
		{
			return this.goalSpritePosition;
		}

		/// <summary>
		/// Not serialized, so listeners are added only in code, as SetOfTutorials does in its Init.
		/// </summary>
		[NonSerialized]
		public UnityEvent BeforeClickEvent = new UnityEvent();

		public Workspace mWorkspace;

		[SerializeField]
		private Sprite icon;

		[SerializeField]
		private Transform goalSpritePosition;

		[Tooltip("Load up whatever should happen after user clicks it. This GameObject will disable itself after firing the event.")]
		public UnityEvent OnClickEvent;
	}
}
