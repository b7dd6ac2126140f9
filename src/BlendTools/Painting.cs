/*
 * Lets the player start painting at its workspace. A qualifying press while the player is at the
 * workspace runs Init, which records the gun of the first part under the interaction locator,
 * fires InitPainting for the UI and registers a cancel handler. Cancelling calls Deinit, which
 * removes the handler and fires DeinitPainting. Scanning only turns the cursor on.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Workspaces;

namespace BlendTools
{
    //Handles input and raycasting for paint shop
    [Obsolete]
    public class Painting : MonoBehaviour, IClickable
    {
        public Workspace mWorkspace;
        public PaintSkins mPaintTool;
        [Header("Init UI via this event:")]
        public UnityEvent InitPainting = new UnityEvent();
        public UnityEvent DeinitPainting = new UnityEvent();

        public Material CurrentlySetSkin { get; private set; }
        public Gun CurrentlyWorkedOnGun { get; private set; }

        Press mPress = new Press(0.5f);

        void Awake()
        {
            if (mWorkspace == null || mPaintTool == null)
            {
                Debug.LogError(string.Format("{0} doesn't have dependencies assigned!", this));
                return;
            }
        }

        /// <summary>
        /// When no part is found, a warning is logged, but the event still fires and the gun
        /// recorded earlier stays set.
        /// </summary>
        public void Init()
        {
            Part p = mWorkspace.InteractionLocator.GetComponentInChildren<Part>();

            if (p == null)
                Debug.LogWarning(string.Format("Can't Init {0} as there are no parts in: {1}", this, mWorkspace));
            else
                CurrentlyWorkedOnGun = p.mGun;

            InitPainting.Invoke();

            Player.RESERVE_CANCEL(OnUserCancel);
        }

        void OnUserCancel()
        {
            Deinit();
        }

        /// <summary>
        /// Reports whether Init has recorded a gun.
        /// </summary>
        bool CanUseTool(InfoOnPart i)
        {
            return CurrentlyWorkedOnGun;
        }

        void FinishedPainting()
        {
        }

        public void Deinit()
        {
            Player.REMOVE_RESERVATION_FOR_CANCEL(OnUserCancel);

            DeinitPainting.Invoke();
        }

        public bool OnClick()
        {
            return false;
        }

        public bool OnGrab()
        {
            return false;
        }

        /// <summary>
        /// Init runs only when mPress.BeingPressed returns 1 for this id, and other results report
        /// the press as unhandled.
        /// </summary>
        public bool OnPress(int id)
        {
            if (Player.CURRENT_WORKSPACE != mWorkspace)
                return false;

            if (mPress.BeingPressed(id) == 1)
            {
                Init();
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Turns the cursor on only while it points here in this workspace.
        /// </summary>
        public bool OnScan(bool cursorPointing = true)
        {
            if (Player.CURRENT_WORKSPACE != mWorkspace)
                return false;

            if (cursorPointing)
            {
                ManageEvents.SetCursorActive.Invoke();
                return true;
            }
            else
                return false;
        }
    }
}
