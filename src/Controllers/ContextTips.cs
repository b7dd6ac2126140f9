/*
 * Runs the player camera's focus point, the post-process toggles, the work cameras and gun aim,
 * and turns key codes into prompt labels. PlayerFocus, RedefinableKeys and ShootingDirection each
 * keep their first instance in a static INSTANCE. WorkCamera reads PlayerFocus.INSTANCE in its own
 * Awake, so the focus must wake first. Pan offsets flow one way: Pan and IncrementPanAdjustment
 * add to panAdjustment, and Move clamps it and adds it to the target the focus point eases toward.
 * PostProcessing and PlayerFocus read Settings values once and then subscribe, so later changes
 * reach their cached fields or effect switches.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace Controllers
{
    public class PlayerFocus : MonoBehaviour
    {
        /// <summary>
        /// The first PlayerFocus to wake is stored here; a later one logs an error in Awake but
        /// does not replace it.
        /// </summary>
        public static PlayerFocus INSTANCE;
        /// <summary>
        /// Multiplies edge-pan speed; Start overwrites the default of 1 with the stored setting and
        /// a subscription keeps it in step.
        /// </summary>
        private float userPrefMouseSens = 1f;
        /// <summary>
        /// Radius that OnTarget checks against; 0.1 units.
        /// </summary>
        private float distanceToBeOnTarget = 0.1f;
        /// <summary>
        /// True while Cancel is handed to Player, so IncrementPanAdjustment registers it only once;
        /// Cancel, ResetFocus and SetPanAdjustment clear it.
        /// </summary>
        private bool requestedCancel;

        /// <summary>
        /// TargetToFocusOn is what Move eases toward. InFrontOfPlayer is the resting target it
        /// falls back to. Awake requires both.
        /// </summary>
        public Transform TargetToFocusOn, InFrontOfPlayer;
        public bool DEBUG, DEV_AllowMove = true;
        /// <summary>
        /// Move's speed is FocusMoveSpeed plus FocusDistanceSpeed per unit of distance. PanEdgeSize
        /// is a fraction of the screen that counts as an edge.
        /// </summary>
        public float FocusMoveSpeed, FocusDistanceSpeed, FocusSnappingTime = .2f, PanSpeed = 2f, PanEdgeSize = 0.1f;
        /// <summary>
        /// Offset added to the target's position in Move; Move clamps it to MaxPanMagnitude in
        /// place each call.
        /// </summary>
        public Vector3 panAdjustment;
        /// <summary>
        /// LockPanSpeed is how fast, per second, the offset decays while panning is locked;
        /// MinDistToMoveFocus is a dead zone below which Move leaves the focus still.
        /// </summary>
        public float MaxPanMagnitude = 1f, LockPanSpeed = 1f, MinDistToMoveFocus = 0.01f;

        /// <summary>
        /// Set by IncrementPanAdjustment and consumed by the next Move, which then jumps straight
        /// to the target instead of easing.
        /// </summary>
        private bool isBeingPanned;
        private Camera mCamera;
        private bool panScreenEdgeEnabled;
        /// <summary>
        /// When true, Move aims at the bare target and ignores panAdjustment.
        /// </summary>
        public bool DEV_DiscardPan;

        private void Awake()
        {
            if (INSTANCE == null)
            {
                INSTANCE = this;
            }
            else
            {
                Debug.LogError("Duplicate Player Focus!");
            }
            // Without either transform the component disables itself and returns before caching
            // the camera or subscribing to the edge-pan setting.
            if (TargetToFocusOn == null || InFrontOfPlayer == null)
            {
                Debug.LogError(this + " doesn't have dependencies!");
                enabled = false;
                return;
            }
            // Pan reads this camera's field of view and uses its orientation to map screen
            // directions into world space.
            mCamera = Camera.main;
            // Read the current value first, because the subscription only reports later changes.
            panScreenEdgeEnabled = Settings.PAN_SCREEN_EDGE;
            Settings.PAN_SCREEN_EDGE_.Subscribe(PanScreenEdgeChanged);
        }

        private void PanScreenEdgeChanged(bool b)
        {
            panScreenEdgeEnabled = b;
        }

        private void Start()
        {
            // The stored sensitivity is copied now, and the delegate below keeps the field current
            // afterward.
            userPrefMouseSens = Settings.MOUSE_SENSITIVITY;

            Settings.MOUSE_SENSITIVITY_.Subscribe(delegate (float f)
            {
                userPrefMouseSens = f;
            });
        }

        /// <summary>
        /// Moves the focus point one frame's step toward its target, plus the clamped pan offset. A
        /// caller must call it each frame.
        /// </summary>
        public void Move(bool limitedLook, float focusFactor)
        {
            if (!DEV_AllowMove)
            {
                return;
            }

            // With unrestricted look and a focus factor of exactly 0, any custom target is dropped
            // and the focus relaxes back to the point in front of the player.
            if (!limitedLook && focusFactor == 0 && TargetToFocusOn != InFrontOfPlayer)
            {
                Debug.Log(string.Format("Relaxing focus, previous target: {0}, limited: {1}, focus factor: {2}", TargetToFocusOn, limitedLook, focusFactor));
                TargetToFocusOn = null;
                TargetToFocusOn = InFrontOfPlayer;
            }
            else if (TargetToFocusOn == null)
            {
                // A missing target is refilled from the player before it is used below.
                TargetToFocusOn = Player.INSTANCE.GetObjectToFocusCamera();
            }

            // Farther targets are approached faster; e.g. FocusMoveSpeed 1, FocusDistanceSpeed 2
            // and 3 units away give 7 units per second, about 0.117 per frame at 60 fps.
            float distanceMod = FocusMoveSpeed + FocusDistanceSpeed * Vector3.Distance(transform.position, TargetToFocusOn.position);
            float step = Time.deltaTime * distanceMod;
            if (isBeingPanned)
            {
                // A step of 1000 lets MoveTowards reach any target closer than 1000 units in this
                // call, so a manual pan takes effect at once; the flag is cleared so only one
                // frame jumps.
                step = 1000;
                isBeingPanned = false;
            }

            // Keeps the stored offset bounded even though Pan and IncrementPanAdjustment add to it
            // freely; e.g. (3,4,0) with a maximum of 1 becomes (0.6,0.8,0).
            panAdjustment = Vector3.ClampMagnitude(panAdjustment, MaxPanMagnitude);

            Vector3 target = DEV_DiscardPan ? TargetToFocusOn.position : TargetToFocusOn.position + panAdjustment;
            {
                float minDist = MinDistToMoveFocus;
                // While a workspace is active the dead zone shrinks to 0.00001, so even tiny
                // offsets still move the focus.
                if (Player.CURRENT_WORKSPACE)
                    minDist = 0.00001f;
                // Inside the dead zone the position is left untouched, which stops endless
                // sub-step corrections.
                if (Vector3.Distance(target, transform.position) > minDist)
                {
                    transform.position = Vector3.MoveTowards(transform.position, target, step);
                }
            }
        }

        /// <summary>
        /// Edge-of-screen panning; call once per frame. While interactions are locked or camera
        /// panning is disallowed, the offset eases back to zero at LockPanSpeed per second instead
        /// of snapping.
        /// </summary>
        public void Pan()
        {
            if (ManageEvents.LOCK_INTERACTIONS.Count > 0 || !Player.ALLOW_CAMERA_PAN)
            {
                panAdjustment = Vector3.MoveTowards(panAdjustment, Vector3.zero, LockPanSpeed * Time.deltaTime);
                return;
            }

            if (panScreenEdgeEnabled)
            {
                // The mouse position is normalised to 0..1; with PanEdgeSize 0.1 on a
                // 1920-pixel-wide screen, x below 192 pixels pans left and above 1728 pans right.
                float inX = Input.mousePosition.x / Screen.width;
                float inY = Input.mousePosition.y / Screen.height;
                float moveX = 0, moveY = 0;
                if (inX < PanEdgeSize)
                {
                    // Speed scales with field of view and user sensitivity; e.g. PanSpeed 2, a
                    // 0.016 s frame, 60° and sensitivity 1 give 1.92 units this frame.
                    moveX = -PanSpeed * Time.deltaTime * mCamera.fieldOfView * userPrefMouseSens;
                }
                else if (inX > 1f - PanEdgeSize)
                {
                    moveX = PanSpeed * Time.deltaTime * mCamera.fieldOfView * userPrefMouseSens;
                }

                if (inY < PanEdgeSize)
                {
                    moveY = -PanSpeed * Time.deltaTime * mCamera.fieldOfView * userPrefMouseSens;
                }
                else if (inY > 1f - PanEdgeSize)
                {
                    moveY = PanSpeed * Time.deltaTime * mCamera.fieldOfView * userPrefMouseSens;
                }


                // The camera-space vector is turned into world space, so screen right and up
                // follow the camera's orientation; the result accumulates and Move clamps it.
                panAdjustment += mCamera.transform.TransformVector(new Vector3(moveX, moveY));
                Debug.Log(string.Format("Pan screen edge: {0}, {1}", moveX, moveY));
            }
        }

        /// <summary>
        /// Snaps the focus point to t with no easing and leaves the target unchanged; a null t does
        /// nothing.
        /// </summary>
        public void Teleport(Transform t)
        {
            if (DEBUG)
                Debug.Log(string.Format("Focus teleport to: {0}.", t));

            if (t == null)
                return;
            transform.position = t.position;
        }

        /// <summary>
        /// Changes what Move eases toward; a null t falls back to InFrontOfPlayer. The pan offset
        /// is kept.
        /// </summary>
        public void SetFocus(Transform t)
        {
            if (DEBUG)
                Debug.Log(string.Format("Focus set to: {0}.", t));

            TargetToFocusOn = null;
            if (t == null)
            {
                TargetToFocusOn = InFrontOfPlayer;
                return;
            }
            TargetToFocusOn = t;
        }

        /// <summary>
        /// Puts the focus point on InFrontOfPlayer at once, zeroes the pan and withdraws Cancel
        /// from Player, so a later increment registers it again.
        /// </summary>
        public void ResetFocus()
        {
            if (DEBUG)
                Debug.Log("Focus reset.");

            transform.position = InFrontOfPlayer.position;
            TargetToFocusOn = InFrontOfPlayer;
            panAdjustment = Vector3.zero;
            requestedCancel = false;

            Player.REMOVE_RESERVATION_FOR_CANCEL(Cancel);
        }

        /// <summary>
        /// Partly removes the pan offset. Vector3.Lerp clamps factor to 0..1, so 0.5 halves the
        /// offset and 1 clears it. The Cancel registration is left alone.
        /// </summary>
        public void ResetFocus(float factor)
        {
            panAdjustment = Vector3.Lerp(panAdjustment, Vector3.zero, factor);
        }

        /// <summary>
        /// Replaces the offset outright and withdraws any Cancel registration, since the new offset
        /// is no longer an incremental pan.
        /// </summary>
        public void SetPanAdjustment(Vector3 v)
        {
            if (DEBUG)
                Debug.Log(string.Format("Focus pan to: {0}", v));

            panAdjustment = v;
            requestedCancel = false;
            Player.REMOVE_RESERVATION_FOR_CANCEL(Cancel);
        }

        /// <summary>
        /// Adds to the offset unless panning is locked, with no clamp here. It flags the next Move
        /// to jump and registers Cancel with Player once per panning run.
        /// </summary>
        public void IncrementPanAdjustment(Vector3 v)
        {
            if (DEBUG)
                Debug.Log(string.Format("Focus adjust to: {0}", v));
            if (ManageEvents.LOCK_INTERACTIONS.Count > 0 || !Player.ALLOW_CAMERA_PAN)
            {
                return;
            }
            panAdjustment += v;
            isBeingPanned = true;
            if (!requestedCancel)
            {
                // Player.RESERVE_CANCEL receives Cancel; when Cancel runs it clears the flag, so
                // the next increment registers it again.
                Player.RESERVE_CANCEL(Cancel);
                requestedCancel = true;
            }
        }

        /// <summary>
        /// Drops the whole pan offset and marks Cancel as no longer registered.
        /// </summary>
        private void Cancel()
        {
            Debug.Log("Player focus cancel");
            requestedCancel = false;
            panAdjustment = Vector3.zero;
        }

        /// <summary>
        /// True when the focus point is within 0.1 units of the target's own position; the pan
        /// offset is not included, so a panned focus can report false after it has arrived.
        /// </summary>
        public bool OnTarget
        {
            get
            {
                if (TargetToFocusOn == null) return false;

                return (Vector3.Distance(TargetToFocusOn.position, transform.position) < distanceToBeOnTarget);
            }
        }
    }

    /// <summary>
    /// Turns settings switches into enabled flags on the active profile's effects and sets the
    /// layer's anti-aliasing mode.
    /// </summary>
    public class PostProcessing : MonoBehaviour
    {

        [SerializeField]
        private PostProcessVolume mVolume;
        [SerializeField]
        private PostProcessLayer mLayer;
        /// <summary>
        /// Effect overrides taken from the profile by SetPPProfile; until then they are null and
        /// the matching setters return early.
        /// </summary>
        private Vignette vignette;
        private Bloom bloom;
        private MotionBlur motion;
        private ChromaticAberration chromAb;
        private Grain grain;
        private DepthOfField dof;

        private void Awake()
        {
            if (mVolume == null)
            {
                Debug.LogError(string.Format("{0} doesn't have dependenices!", this));
            }

            // All seven handlers are subscribed even when mVolume is missing; OnDestroy removes
            // the same handlers from OnValueChanged.
            Settings.VIGNETTE_.Subscribe(SetVignette, true);
            Settings.BLOOM_.Subscribe(SetBloom, true);
            Settings.MOTION_BLUR_.Subscribe(SetMotion, true);
            Settings.CHROMATIC_ABERRATION_.Subscribe(SetChromaticAb, true);
            Settings.FILM_GRAIN_.Subscribe(SetGrain, true);
            Settings.DEPTH_OF_FIELD_.Subscribe(SetDoF, true);
            Settings.ANTI_ALIASING_.Subscribe(SetAntiAliasing, true);
        }

        private void OnDestroy()
        {
            Settings.VIGNETTE_.OnValueChanged.RemoveListener(SetVignette);
            Settings.BLOOM_.OnValueChanged.RemoveListener(SetBloom);
            Settings.MOTION_BLUR_.OnValueChanged.RemoveListener(SetMotion);
            Settings.CHROMATIC_ABERRATION_.OnValueChanged.RemoveListener(SetChromaticAb);
            Settings.FILM_GRAIN_.OnValueChanged.RemoveListener(SetGrain);
            Settings.DEPTH_OF_FIELD_.OnValueChanged.RemoveListener(SetDoF);
            Settings.ANTI_ALIASING_.OnValueChanged.RemoveListener(SetAntiAliasing);
        }

        /// <summary>
        /// Installs profile p and gets each effect it contains with TryGetSettings. Each effect
        /// found gets the current setting at once, so a newly swapped profile matches the player's
        /// choices without waiting for a change event.
        /// </summary>
        public void SetPPProfile(PostProcessProfile p)
        {
            mVolume.gameObject.GetComponent<PostProcessVolume>().profile = p;
            vignette = null;
            bloom = null;
            chromAb = null;
            grain = null;
            dof = null;
            // An effect the profile lacks stays null, so its handler ignores later setting
            // changes.
            if (p.TryGetSettings(out vignette))
            {
                SetVignette(Settings.VIGNETTE);
            }
            if (p.TryGetSettings(out bloom))
            {
                SetBloom(Settings.BLOOM);
            }
            if (p.TryGetSettings(out motion))
            {
                SetMotion(Settings.MOTION_BLUR);
            }
            if (p.TryGetSettings(out chromAb))
            {
                SetChromaticAb(Settings.CHROMATIC_ABERRATION);
            }
            if (p.TryGetSettings(out grain))
            {
                SetGrain(Settings.FILM_GRAIN);
            }
            if (p.TryGetSettings(out dof))
            {
                SetDoF(Settings.DEPTH_OF_FIELD);
            }

            // Anti-aliasing is applied only when a layer is assigned.
            if (mLayer != null)
            {
                SetAntiAliasing(Settings.ANTI_ALIASING);
            }
        }

        /// <summary>
        /// Only a setting of 1 enables the effect; 0 or any other value disables it. The four
        /// setters below follow the same rule.
        /// </summary>
        private void SetVignette(int i)
        {
            if (vignette == null) return;
            vignette.enabled.value = i == 1;
        }

        private void SetBloom(int i)
        {
            if (bloom == null) return;
            bloom.enabled.value = i == 1;
        }

        private void SetMotion(int i)
        {
            if (motion == null) return;
            motion.enabled.value = i == 1;
        }

        private void SetChromaticAb(int i)
        {
            if (chromAb == null) return;
            chromAb.enabled.value = i == 1;
        }

        private void SetGrain(int i)
        {
            if (grain == null) return;
            grain.enabled.value = i == 1;
        }

        private void SetDoF(int i)
        {
        }

        /// <summary>
        /// The setting's integer is cast straight to PostProcessLayer.Antialiasing, so stored
        /// indices must follow that enum's order. C# casts an out-of-range int without error.
        /// </summary>
        private void SetAntiAliasing(int index)
        {
            mLayer.antialiasingMode = (PostProcessLayer.Antialiasing)index;
        }
    }

    /// <summary>
    /// Slides this object along its local X axis within MinVal..MaxVal, driven by the pan vector
    /// kept in WorkCamera.
    /// </summary>
    public class RailCamera : WorkCamera
    {
        public float StartVal, GrabPanSpeed = 0.1f, SmoothFactor = 0.1f;
        public float MinVal = -1f, MaxVal = 1f;
        public bool UseXAxis = true, UseYAxis;

        /// <summary>
        /// Current position on the rail; Init resets it to StartVal.
        /// </summary>
        public float val;

        public override void Init()
        {
            val = StartVal;
        }
        private void Update()
        {
            // e.g. GrabPanSpeed 0.1, pan.x 5 and a 0.02 s frame add 0.01. With both axes enabled
            // both contributions are added, each followed by a clamp.
            if (UseXAxis)
                val = Mathf.Clamp(val + GrabPanSpeed * pan.x * Time.deltaTime, MinVal, MaxVal);
            if (UseYAxis)
                val = Mathf.Clamp(val + GrabPanSpeed * pan.y * Time.deltaTime, MinVal, MaxVal);
            // Whichever axis drove it, the value is placed on local X, and Y and Z are pinned to
            // 0.
            transform.localPosition = new Vector3(val, 0, 0);

            // Pan is consumed each frame, so a frame with no new input leaves val unchanged.
            pan = Vector2.zero;
        }
    }

    public class RedefinableKeys : MonoBehaviour
    {
        /// <summary>
        /// Only the first instance registers and polls the axes; duplicates disable themselves, and
        /// OnDestroy clears the reference only if it points at this one.
        /// </summary>
        public static RedefinableKeys INSTANCE;

        /// <summary>
        /// Each axis is registered globally with InputAxis.ADD in Awake and updated by this
        /// component's Update every frame.
        /// </summary>
        public List<InputAxis> KeyboardAxes;

        private void Awake()
        {
            if (INSTANCE == null)
                INSTANCE = this;
            else
            {
                enabled = false;
                Debug.LogError(string.Format("{0} has a duplicate!", this));
                return;
            }

            foreach (InputAxis k in KeyboardAxes)
            {
                InputAxis.ADD(k);
            }
        }

        private void OnDestroy()
        {
            if (INSTANCE == this)
                INSTANCE = null;
        }

        private void Update()
        {
            foreach (InputAxis k in KeyboardAxes)
            {
                k.OnUpdate();
            }
        }

        /// <summary>
        /// Returns a display label for a key. Mouse and arrow keys give rich-text sprite tags, and
        /// keypad and top-row digits share the same label. Mouse3 to Mouse6 are shown one higher
        /// ("Mouse 4" to "Mouse 7"). Any key not listed falls back to its enum name, e.g.
        /// KeyCode.Space gives "Space".
        /// </summary>
        public string KeyName(KeyCode key)
        {
            switch (key)
            {
                case KeyCode.Mouse0: return "<sprite name=\"MouseLeft\">";
                case KeyCode.Mouse1: return "<sprite name=\"MouseRight\">";
                case KeyCode.Mouse2: return "<sprite name=\"MouseMiddle\">";
                case KeyCode.Mouse3: return "Mouse 4";
                case KeyCode.Mouse4: return "Mouse 5";
                case KeyCode.Mouse5: return "Mouse 6";
                case KeyCode.Mouse6: return "Mouse 7";
                case KeyCode.Escape: return "ESC";
                case KeyCode.Keypad0: return "0";
                case KeyCode.Keypad1: return "1";
                case KeyCode.Keypad2: return "2";
                case KeyCode.Keypad3: return "3";
                case KeyCode.Keypad4: return "4";
                case KeyCode.Keypad5: return "5";
                case KeyCode.Keypad6: return "6";
                case KeyCode.Keypad7: return "7";
                case KeyCode.Keypad8: return "8";
                case KeyCode.Keypad9: return "9";
                case KeyCode.KeypadPeriod: return ",";
                case KeyCode.KeypadDivide: return "/";
                case KeyCode.KeypadMultiply: return "*";
                case KeyCode.KeypadMinus: return "-";
                case KeyCode.KeypadPlus: return "+";
                case KeyCode.KeypadEnter: return "Enter";
                case KeyCode.KeypadEquals: return "=";
                case KeyCode.UpArrow: return "<sprite name=\"ArrowUp\">";
                case KeyCode.DownArrow: return "<sprite name=\"ArrowDown\">";
                case KeyCode.RightArrow: return "<sprite name=\"ArrowRight\">";
                case KeyCode.LeftArrow: return "<sprite name=\"ArrowLeft\">";
                case KeyCode.Insert: return "Insert";
                case KeyCode.Home: return "Home";
                case KeyCode.End: return "End";
                case KeyCode.PageUp: return "Page Up";
                case KeyCode.PageDown: return "Page Down";
                case KeyCode.Alpha0: return "0";
                case KeyCode.Alpha1: return "1";
                case KeyCode.Alpha2: return "2";
                case KeyCode.Alpha3: return "3";
                case KeyCode.Alpha4: return "4";
                case KeyCode.Alpha5: return "5";
                case KeyCode.Alpha6: return "6";
                case KeyCode.Alpha7: return "7";
                case KeyCode.Alpha8: return "8";
                case KeyCode.Alpha9: return "9";
                case KeyCode.Exclaim: return "!";
                case KeyCode.DoubleQuote: return "\"";
                case KeyCode.Hash: return "#";
                case KeyCode.Dollar: return "$";
                case KeyCode.Percent: return "%";
                case KeyCode.Ampersand: return "&";
                case KeyCode.Quote: return "'";
                case KeyCode.LeftParen: return "(";
                case KeyCode.RightParen: return ")";
                case KeyCode.Asterisk: return "*";
                case KeyCode.Plus: return "+";
                case KeyCode.Comma: return ",";
                case KeyCode.Minus: return "-";
                case KeyCode.Period: return ".";
                case KeyCode.Slash: return "/";
                case KeyCode.Colon: return ":";
                case KeyCode.Semicolon: return ";";
                case KeyCode.Less: return "<";
                case KeyCode.Equals: return "=";
                case KeyCode.Greater: return ">";
                case KeyCode.Question: return "?";
                case KeyCode.At: return "@";
                case KeyCode.LeftBracket: return "[";
                case KeyCode.Backslash: return "\\";
                case KeyCode.RightBracket: return "]";
                case KeyCode.Caret: return "^";
                case KeyCode.Underscore: return "_";
                case KeyCode.BackQuote: return "`";
                case KeyCode.LeftCurlyBracket: return "{";
                case KeyCode.Pipe: return "|";
                case KeyCode.RightCurlyBracket: return "}";
                case KeyCode.Tilde: return "~";
                case KeyCode.Numlock: return "Numlock";
                case KeyCode.CapsLock: return "Capslock";
                case KeyCode.RightShift: return "Right Shift";
                case KeyCode.LeftShift: return "Left Shift";
                case KeyCode.RightControl: return "Right Control";
                case KeyCode.LeftControl: return "Left Control";
                case KeyCode.RightAlt: return "Right Alt";
                case KeyCode.LeftAlt: return "Left Alt";
            }
            return key.ToString();
        }
    }

    /// <summary>
    /// Sets the renderer's "_Flash" and "_Factor" material floats; the component needs a Renderer
    /// on the same object.
    /// </summary>
    [RequireComponent(typeof(Renderer))]
    public class ShaderCtrl : MonoBehaviour
    {
        public bool IsUsingInput;
        public RedefinableID InputID = RedefinableID.LeftCtrl;
        public Workspaces.Workspace mWorkspace;

        private Renderer mRenderer;
        private bool flashing;
        /// <summary>
        /// Property IDs are looked up once per instance so the per-frame SetFloat calls avoid
        /// string hashing.
        /// </summary>
        private int flashID = Shader.PropertyToID("_Flash"), factorID = Shader.PropertyToID("_Factor");

        private void Awake()
        {
            mRenderer = GetComponent<Renderer>();
        }

        /// <summary>
        /// A flash lasts one frame: the flag sets _Flash to 1 and is cleared, and the next frame
        /// writes 0 unless the input is still held or Flash was called again. While its workspace
        /// is not current it returns early, keeping the last value and any pending flash.
        /// </summary>
        private void Update()
        {
            if (mWorkspace != null)
            {
                if (Player.CURRENT_WORKSPACE != mWorkspace)
                {
                    return;
                }
            }
            if (InputAxis.GET(InputID) && IsUsingInput)
            {
                flashing = true;
            }
            if (flashing)
            {
                flashing = false;
                // Renderer.material gives this renderer its own material instance, so other
                // objects sharing the material do not flash.
                mRenderer.material.SetFloat(flashID, 1f);
            }
            else
            {
                mRenderer.material.SetFloat(flashID, 0f);
            }
        }

        /// <summary>
        /// Only requests a flash; it shows in the next Update that passes the workspace check.
        /// </summary>
        public void Flash()
        {
            flashing = true;
        }

        /// <summary>
        /// Writes _Factor at once, even when the workspace is inactive.
        /// </summary>
        public void SetFactor(float f)
        {
            mRenderer.material.SetFloat(factorID, f);
        }
    }

    public class ShootingDirection : MonoBehaviour
    {
        /// <summary>
        /// First instance wins; a later one deactivates its whole GameObject before setting
        /// anything up.
        /// </summary>
        public static ShootingDirection INSTANCE;
        /// <summary>
        /// Fires from the singleton using the gun template's stats and returns the rotated shooting
        /// transform.
        /// </summary>
        public static Transform SHOOT(Gun g)
        {
            return INSTANCE.Shoot(g.mTemplate.GunStats);
        }
        public static Vector2 DEVIATION
        {
            get
            {
                return INSTANCE.Deviation;
            }
        }
        /// <summary>
        /// Sums every live kick's tweened deviation, turns it 90° from (x,y) to (-y,x) and adds
        /// breathing sway; e.g. kicks (2,1) and sway (0.5,0) give (-0.5,2).
        /// </summary>
        public Vector2 Deviation
        {
            get
            {
                Vector2 d = Vector2.zero;
                for (int i = kicks.Count - 1; i > -1; i--)
                {
                    d += kicks[i].Deviation;
                }
                return new Vector2(-d.y, d.x) + sway;
            }
        }

        public Transform LookParent, muzzle;
        public float rayDistance;
        [SerializeField]
        private MouseLook mouseLook;
        public bool DEBUG = false;

        public LeanTweenType kickEase = LeanTweenType.easeInOutElastic;
        /// <summary>
        /// MaxRandomDeviation is in degrees for Shoot; SnapBackSpeed is degrees per second for the
        /// return rotation in Update.
        /// </summary>
        public float MaxRandomDeviation = 30f, SnapBackSpeed = 100f, BreathFreq = 4f, MaxSway = 10f, LungCapacity = 10f, HoldBreathSpeed = 2f, RegainBreathSpeed = 10f;

        private List<Kick> kicks = new List<Kick>();
        [SerializeField]
        private float airInLungs = 10f, breathFreqModified = 4f, maxSwayModified = 10f;
        /// <summary>
        /// sway is interpolated from swayLastTarget to swayTarget as swayF falls from 1 to 0.
        /// </summary>
        private Vector2 sway, swayTarget, swayLastTarget;
        private float swayF;

        private GameObject gunSight;

        private void Awake()
        {
            if (INSTANCE == null)
                INSTANCE = this;
            else
            {
                gameObject.SetActive(false);
                return;
            }

            if (LookParent == null || mouseLook == null)
            {
                Debug.LogError(string.Format("{0} doesn't have dependencies!", this));
            }

            // Helper object with a GizmoLine that draws the muzzle ray when DEBUG is on.
            gunSight = new GameObject("Shooting direction from muzzle locator", typeof(Misc.GizmoLine));
            gunSight.transform.SetParent(transform);

            // Lungs start full and sway at its base size.
            airInLungs = LungCapacity;
            maxSwayModified = MaxSway;
        }

        /// <summary>
        /// Each frame rotation eases back toward the gun's muzzle locator, or LookParent without a
        /// gun, undoing Shoot's random offset. Breath is updated before sway so sway uses this
        /// frame's timing.
        /// </summary>
        private void Update()
        {
            Quaternion targetRotation = LookParent.rotation;
            if (CombatPlayer.INSTANCE.CurrentGun)
            {
                targetRotation = CombatPlayer.INSTANCE.CurrentGun.mAnimCtrl.mMuzzleLocator.rotation;
            }

            // At most Time.deltaTime * SnapBackSpeed degrees per frame; 100 at 60 fps is about
            // 1.67°.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, Time.deltaTime * SnapBackSpeed);

            if (DEBUG)
            {
                if (muzzle != null)
                    gunSight.GetComponent<Misc.GizmoLine>().SetPoints(muzzle.position, muzzle.position + muzzle.forward * rayDistance, Color.red);
            }

            UpdateHoldBreath();
            UpdateSway();
        }

        /// <summary>
        /// Holding the Run input while aimed spends air at 1 per second down to -5. While air
        /// remains, the segment time grows by (1 + dt*HoldBreathSpeed) per frame up to 100, which
        /// slows sway; e.g. 2 and a 0.02 s frame give ×1.04. Once air runs out it drops toward 1
        /// and the sway limit rises toward twice MaxSway.
        /// </summary>
        private void UpdateHoldBreath()
        {
            if (InputAxis.GET(RedefinableID.Run))
            {
                //holding breath

                if (CombatPlayer.INSTANCE.isGunAimed)
                {
                    airInLungs = Mathf.Clamp(airInLungs - Time.deltaTime, -5, LungCapacity);
                    if (airInLungs > 0)
                    {
                        breathFreqModified = Mathf.Clamp(breathFreqModified * (1f + Time.deltaTime * HoldBreathSpeed), 0f, 100f);
                    }
                    else
                    {
                        breathFreqModified = Mathf.Lerp(breathFreqModified, 1, Time.deltaTime * RegainBreathSpeed);

                        maxSwayModified = Mathf.Lerp(maxSwayModified, MaxSway * 2, Time.deltaTime * RegainBreathSpeed);
                    }
                }
                else
                {
                    // x > x/2 - 1 holds for any x above -2, and the inner test x < x/2 holds only
                    // for negative x, so the segment time eases toward half of BreathFreq only
                    // once air is below zero.
                    if (airInLungs > airInLungs / 2f - 1)
                    {
                        airInLungs -= Time.deltaTime;
                        if (airInLungs < airInLungs / 2f)
                        {
                            breathFreqModified = Mathf.Lerp(breathFreqModified, BreathFreq / 2f, Time.deltaTime * RegainBreathSpeed);
                        }
                    }
                }
            }
            else
            {
                // Released: air refills at 1 per second within 0..LungCapacity. Any positive
                // amount eases the segment time back toward BreathFreq; an empty lung (0) eases it
                // toward 1.
                airInLungs = Mathf.Clamp(airInLungs + Time.deltaTime, 0, LungCapacity);
                if (airInLungs > airInLungs / 2f)
                {
                    breathFreqModified = Mathf.Lerp(breathFreqModified, BreathFreq, Time.deltaTime * RegainBreathSpeed);
                }
                else if (airInLungs > 0)
                {
                    breathFreqModified = Mathf.Lerp(breathFreqModified, BreathFreq / 2f, Time.deltaTime * RegainBreathSpeed);
                }
                else
                {
                    breathFreqModified = Mathf.Lerp(breathFreqModified, 1, Time.deltaTime * RegainBreathSpeed);
                }

                maxSwayModified = Mathf.Lerp(maxSwayModified, MaxSway, Time.deltaTime * RegainBreathSpeed);
            }
        }

        /// <summary>
        /// Each time swayF wraps, a new random target is picked and sway glides from the old one. x
        /// spans ±MaxSway*(1-h)/6 and y ±MaxSway*(1-h)/2; e.g. MaxSway 10 and handling 0.4 give ±1
        /// and ±3, and handling 1 gives no sway.
        /// </summary>
        private void UpdateSway()
        {
            Gun g = CombatPlayer.INSTANCE.CurrentGun;
            if (g != null)
            {
                float h = g.GetStatValue(GunStatisticsType.Handling);
                swayF -= Time.deltaTime / breathFreqModified;
                if (swayF < 0)
                {
                    swayF = 1;
                    swayLastTarget = swayTarget;
                    swayTarget = new Vector2((Random.value - 0.5f) * MaxSway * (1 - h) / 3f, (Random.value - 0.5f) * MaxSway * (1 - h));
                }

                sway = Vector2.Lerp(swayLastTarget, swayTarget, 1 - swayF);
            }
            else
            {
                // Without a gun, sway drops to zero at once; swayF keeps its value.
                sway = Vector2.zero;
            }
        }

        /// <summary>
        /// Rotates this transform by a random offset that shrinks as accuracy rises, records a kick
        /// tween and returns the transform as the shot direction. Vector2.Lerp clamps accuracy, so
        /// 1 removes the offset; e.g. accuracy 0.75 and a raw 0.6 give 0.15, which is 4.5° at
        /// MaxRandomDeviation 30.
        /// </summary>
        private Transform Shoot(Stats s)
        {
            float precision = CombatPlayer.INSTANCE.Accuracy;
            float oX = Mathf.Lerp(Random.value * 2 - 1, 0, precision), oY = Mathf.Lerp(Random.value * 2 - 1, 0, precision);
            transform.Rotate(new Vector3(-oY, oX, 0) * MaxRandomDeviation, Space.Self);

            // The kick is the stat's base vector plus the same random pair scaled by
            // KickRandomization and the kick's own length, so spread grows with recoil strength.
            kicks.Add(new Kick(
                    this,
                    s.Kick + new Vector2(oX, oY) * s.KickRandomization * s.Kick.magnitude,
                    s.KickSpeed,
                    s.KickRelax,
                    kickEase
                ));

            // Mouse look gets only the base kick, without the randomisation.
            mouseLook.GunKick(s.Kick);

            return transform;
        }

        private void RemoveKick(Kick k)
        {
            kicks.Remove(k);
        }

        /// <summary>
        /// Tweens its deviation from zero to the full kick over timeKick with the chosen ease, then
        /// back to zero over timeRelax with a sine ease, and finally removes itself from the
        /// owner's list. Both tweens are bound to the owner's GameObject.
        /// </summary>
        private class Kick
        {
            public Vector2 Deviation;
            public Kick(ShootingDirection boss, Vector2 fullKick, float timeKick, float timeRelax, LeanTweenType ease)
            {
                LeanTween.value(boss.gameObject, UpdateKick, Vector2.zero, fullKick, timeKick).setEase(ease).setOnComplete(delegate ()
                {
                    LeanTween.value(boss.gameObject, UpdateKick, fullKick, Vector2.zero, timeRelax).setEase(
                        LeanTweenType.easeInOutSine).setOnComplete(delegate ()
                        {
                            // Removal keeps the list from growing, so Deviation only sums kicks
                            // still in motion.
                            boss.RemoveKick(this);
                        });
                });
            }

            private void UpdateKick(Vector2 v)
            {
                Deviation = v;
            }
        }
    }


    /// <summary>
    /// Moves the player to this object's transform, passing EnablePlayer on; with IsImmediate set
    /// this happens in Start.
    /// </summary>
    public class Teleport : MonoBehaviour
    {
        public bool IsImmediate, EnablePlayer = true;

        private void Start()
        {
            if (IsImmediate)
            {
                TeleportPlayer();
            }
        }

        public void TeleportPlayer()
        {
            Debug.Log(string.Format("{0} teleports player.", this));
            Player.INSTANCE.Teleport(transform, EnablePlayer);
        }
    }

    
    /// <summary>
    /// Base class for cameras that react to cursor grab-pan. Awake subscribes and caches
    /// PlayerFocus.INSTANCE, and OnDestroy unsubscribes. Subclasses overriding either must call the
    /// base to keep the subscription paired.
    /// </summary>
    public class WorkCamera : MonoBehaviour
    {
        protected PlayerFocus mFocus;
        /// <summary>
        /// Pan input held for subclasses; RailCamera reads it and resets it every frame.
        /// </summary>
        protected Vector2 pan;

        protected virtual void Awake()
        {
            ManageEvents.CursorGrabPanEvent.AddListener(OnGrabPan);
            mFocus = PlayerFocus.INSTANCE;
            if (mFocus == null)
            {
                Debug.LogError(string.Format("{0} couldn't find focus!", this));
            }
        }

        protected virtual void OnDestroy()
        {
            ManageEvents.CursorGrabPanEvent.RemoveListener(OnGrabPan);
        }

        private void OnGrabPan(Vector3 v, List<IClickable> clickables)
        {
        }

        /// <summary>
        /// Hook for resetting camera state; RailCamera uses it to return to StartVal.
        /// </summary>
        public virtual void Init()
        {

        }

    }
}
