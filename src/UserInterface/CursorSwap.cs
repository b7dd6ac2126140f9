/*
 * Drives a software cursor built from a sprite image and an icon image under ParentTr. Each frame
 * it picks the sprites from UI hover, a priority list of cursor reservations, and per-frame flags
 * set by events: grab available, over something and press. Event handlers only set flags or edit
 * Reservations. Update reads them, chooses one cursor, then clears the flags, so senders must
 * raise their events every frame. The system cursor stays hidden while this component exists and
 * is shown again on destroy. Camera zoom is blocked while the pointer is over UI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    internal class CursorSwap : MonoBehaviour
    {
        private void Awake()
        {
            if (this.CursorSpriteImg == null || this.DefaultCursor == null || this.GrabCursor == null || this.ParentTr == null || this.MenusCursor == null || this.MenusActiveCursor == null)
            {
                Debug.LogError($"{this} doesn't have dependencies.");
            }
            ManageEvents.PartGrabbedEvent.AddListener(OnPartGrabbed);
            ManageEvents.GrabEvent.AddListener(OnAnyGrab);
            ManageEvents.ReseveCursor2.AddListener(OnReservation);
            ManageEvents.DeleteCursorReservation.AddListener(OnDeleteReservation);
            ManageEvents.ResetCursorReservations.AddListener(() => Reservations.Clear());
            ManageEvents.SetCursorActive.AddListener(OnCursorContext);
            ManageEvents.ManipulatingAnObjectEvent.AddListener(OnObjectManipulated);
            ManageEvents.UIFeatureUpdatesEvent.AddListener(OnUIFeatureUpdating);
            ScanRaycast.PressingEvent.AddListener((float f) => this.press = f > 0f);
            ScanRaycast.GrabAvailableEvent.AddListener(OnGrabAvailable);
            Cursor.visible = false;
        }

        private void Start()
        {
            // Applies the current cursor size now and subscribes to later changes of the setting.
            this.SetCursorSize(Settings.CURSOR_SIZE);
            Settings.CURSOR_SIZE_.Subscribe(this.SetCursorSize, callImmediately : false);
        }

        private void OnDestroy()
        {
            Cursor.visible = true;
            // Releases the zoom block in case the component is destroyed while the pointer is over
            // UI.
            ManageEvents.BlockCameraZoom.Invoke(this, false);
        }
        private void OnCursorContext() => overSomething = true;
        private void OnUIFeatureUpdating() => this.uiFeaturesUpdating = true;
        /// <summary>
        /// Manipulation, part grabs and any grab all set grabAvailable for this frame, the same
        /// flag that GrabAvailableEvent can set or clear.
        /// </summary>
        private void OnObjectManipulated() => ReserveGrabCursor();

        private void OnPartGrabbed(Part p) => ReserveGrabCursor();

        private void OnAnyGrab() => ReserveGrabCursor();

        private void ReserveGrabCursor() => this.grabAvailable = true;

        private void OnGrabAvailable(bool b) => this.grabAvailable = b;

        private void OnReservation(CursorReservation r)
        {
            // Keeps Reservations in ascending Priority order. A reservation whose Priority is not
            // above the first entry's goes to the front, and any other is appended and the list is
            // stably re-sorted. For example, [2,5] plus 3 gives [2,3,5], and plus 1 gives [1,2,5].
            if (Reservations.Count > 0 && Reservations[0].Priority < r.Priority)
            {
                Reservations.Add(r);
                List<CursorReservation> sorted = Reservations.OrderBy(a => a.Priority).ToList();
                Reservations.Clear();
                Reservations.AddRange(sorted);
            }
            else
				Reservations.Insert(0, r);
        }

        /// <summary>
        /// List.Remove drops only the first matching entry and ignores one that is absent.
        /// </summary>
        private void OnDeleteReservation(CursorReservation reservation) => Reservations.Remove(reservation);

        private void Update()
        {
            // Over UI, the menu cursors win and reservations are left untouched. Holding Use
            // switches to the pressed menu sprite.
            if (UiScan.IsCursorOnUI())
            {
                ManageEvents.BlockCameraZoom.Invoke(this, true);
                uiFeaturesUpdating = false;
                this.overSomething = false;
                if (InputAxis.GET(RedefinableID.Use))
                {
                    this.SetCursor(this.MenusActiveCursor, this.InvisibleCursor, this.MenusActiveHotspot);
                }
                else
                {
                    this.SetCursor(this.MenusCursor, this.InvisibleCursor, this.MenusHotspot);
                }
            }
            else
            {
                ManageEvents.BlockCameraZoom.Invoke(this, false);
                // Front reservations whose KeepWhile returns false are dropped until one still
                // holds. That one sets the cursor and returns early, so it clears the per-frame
                // flags itself because the end of Update is skipped.
                while (this.Reservations.Count > 0)
                {
                    if (this.Reservations[0].KeepWhile.Invoke())
                    {
                        Sprite cSprite = this.Reservations[0].mCursorSprite;
                        Sprite cIcon = this.Reservations[0].mCursorIcon;
                        // A reservation with only an icon gets activeTool or inactiveTool as its
                        // sprite, depending on whether something is under the cursor.
                        if (cSprite == null && cIcon != null)
                            cSprite = (this.overSomething ? activeTool : inactiveTool);
                        this.SetCursor(cSprite, cIcon, this.Reservations[0].mHotspot);
                        this.grabAvailable = false;
                        this.overSomething = false;
                        this.press = false;
                        return;
                    }
                    Reservations.RemoveAt(0);
                }
                // Without a reservation, the fallback order is press, then grab available, then
                // over something, then the default. Press hides the cursor. Grab available shows
                // the grab sprite while Use is held and the hand sprite otherwise. Over something
                // shows the active sprite.
                if (this.press)
                {
                    this.SetCursor(this.InvisibleCursor, this.InvisibleCursor, this.DefaultHotspot);
                }
                else
                {
                    if (this.grabAvailable)
                    {
                        if (InputAxis.GET(RedefinableID.Use))
                        {
                            this.SetCursor(this.GrabCursor, this.InvisibleCursor, this.HandHotspot);
                        }
                        else
                        {
                            this.SetCursor(this.HandCursor, this.InvisibleCursor, this.HandHotspot);
                        }
                    }
                    else if (this.overSomething)
                    {
                        if (InputAxis.GET(RedefinableID.Use))
                        {
                            this.SetCursor(this.ActiveCursor, this.InvisibleCursor, this.ActiveHotspot);
                        }
                        else
                        {
                            this.SetCursor(this.ActiveCursor, this.InvisibleCursor, this.ActiveHotspot);
                        }
                    }
                    else
                    {
                        this.SetCursor(this.DefaultCursor, this.InvisibleCursor, this.DefaultHotspot);
                    }
                }
            }
            // These flags describe only the current frame, so senders must raise them again next
            // frame.
            this.grabAvailable = false;
            this.overSomething = false;
            this.press = false;
        }

        private void SetCursor(Sprite cursorSprite, Sprite cursorIcon, Vector3 hotspot, float scale = 1f)
        {
            // A null sprite shows ProgressCursor and a null icon shows InvisibleCursor. The sprite
            // image is moved so the hotspot lands on ParentTr. For example, a parent at (100,200)
            // with hotspot (8,4) puts the image at (92,196).
            this.CursorSpriteImg.sprite = (!(cursorSprite != null) ? ProgressCursor : cursorSprite);
            cursorIconImg.sprite = !cursorIcon ? InvisibleCursor : cursorIcon;
            this.CursorSpriteImg.transform.position = this.ParentTr.position - hotspot;
        }

        /// <summary>
        /// Scales the whole cursor uniformly, so a size of 1.5 gives localScale (1.5,1.5,1.5).
        /// </summary>
        private void SetCursorSize(float size) => this.ParentTr.localScale = Vector3.one * size;
        
        public Transform ParentTr;
        public Image CursorSpriteImg;
        public Image cursorIconImg;
        public Sprite DefaultCursor;
        public Sprite ProgressCursor;
        public Sprite ActiveCursor;
        public Sprite GrabCursor;
        public Sprite HandCursor;
        public Sprite MenusCursor;
        public Sprite MenusActiveCursor;
        public Sprite InvisibleCursor;
        public Sprite activeTool;
        public Sprite inactiveTool;
        public Vector2 DefaultHotspot;
        public Vector2 ActiveHotspot;
        public Vector2 GrabHotspot;
        public Vector2 HandHotspot;
        public Vector2 MenusHotspot;
        public Vector2 MenusActiveHotspot;
        /// <summary>
        /// Kept in ascending Priority order, and index 0 is the reservation Update tries first.
        /// </summary>
        public List<CursorReservation> Reservations = new List<CursorReservation>();

        private Func<bool> KeepLastReservation;
        private bool grabAvailable;
        private bool grab;
        private bool overSomething;
        private bool uiFeaturesUpdating;
        private bool press;
    }
}
