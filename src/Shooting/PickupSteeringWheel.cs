/*
 * A clickable steering wheel that raises OnClickEvent when used and reports a workspace icon and a
 * marker transform as its goal sprite. The first instance to wake becomes the static INSTANCE.
 * Later instances keep working but are never registered there.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UserInterface;
using Workspaces;

namespace Shooting
{
    public class PickupSteeringWheel : Interactive, IGoalSprite
    {
        public static PickupSteeringWheel INSTANCE;

        public UnityEvent OnClickEvent = new UnityEvent();

        public Transform goalSpritePosition;
        public Sprite workspaceIcon;

        protected override void Awake()
        {
            base.Awake();

            if (INSTANCE == null)
            {
                INSTANCE = this;
            }
        }

        public override bool OnClick()
        {
            OnClickEvent.Invoke();
            return true;
        }

        /// <summary>
        /// Always highlights the wheel and returns false. When the cursor points at it, it
        /// activates the cursor, shows the pickup hint and widens the outline to 2. Otherwise it
        /// keeps a thinner 0.5 outline.
        /// </summary>
        public override bool OnScan(bool cursorPointing = true)
        {
            Highlight();

            if (cursorPointing)
            {
                ManageEvents.SetCursorActive.Invoke();
                ManageEvents.ShowCursorHints.Invoke(CursorPrompt);
                mOutline.DilateShift = 2;
            }
            else
                mOutline.DilateShift = 0.5f;

            return false;
        }

        public override List<KeyDisplayData> CursorPrompt
        {
            get
            {
                // Builds a fresh single-entry list on every read, holding the Use key and the
                // pickup hint text.
                List<KeyDisplayData> newPrompt = new List<KeyDisplayData>();
                newPrompt.Add(new KeyDisplayData(RedefinableID.Use, new LocalizeConfig("GAME_UI/CURSOR_HINT_PICKUP_WHEEL")));
                return newPrompt;
            }
        }

        public Sprite GetGoalSprite()
        {
            return workspaceIcon;
        }

        public Transform GetGoalTransformOverride()
        {
            return goalSpritePosition;
        }
    }
}
