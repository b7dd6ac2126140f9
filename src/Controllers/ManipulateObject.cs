/*
 * Rotates this object in place from mouse and keyboard input, but only while the player's current
 * workspace is the assigned one. Global events for part grabs, any grab and minor elements set
 * press flags, and Update turns those flags into rotation each frame. Update also pins the local
 * position to where it was in Awake. Once a press has lasted past a short delay, Update raises the
 * manipulation event every frame. The object returns to its starting rotation when the player
 * leaves the workspace or, if enabled, on Cancel.
 */
using UnityEngine;

namespace Controllers
{
    /// <summary>
    /// Object manipulation with the players mouse.
    /// </summary>
    public class ManipulateObject : MonoBehaviour
    {
        /// <summary>
        /// This is required: Awake disables the component when it is missing, and every input path
        /// compares it with the player's current workspace.
        /// </summary>
        public Workspaces.Workspace mWorkspace;
        public float MouseGrabRotationSpeed = 2000f;
        public float KeyboardRotationSpeed = 300f;

        public bool allowX = true;
        public bool allowY = true;

        public bool ResetOnCancel = true;
        public bool IsOrientToPlayerCamera = true;

        /// <summary>
        /// Delay after a press before other interactions are frozen while the object is being manipulated.
        /// </summary>
        [SerializeField] float delayToFreezeOtherInteractions = 0.001f;
        public bool DontLockOnPartPress = false;
        public bool DEBUG;

        /// <summary>
        /// Set by the grab events and cleared in Update once neither the left mouse button nor Use
        /// is held.
        /// </summary>
        private bool partPress = false;
        /// <summary>
        /// Lasts a single Update, so mouse rotation from a minor element continues only while
        /// OnMinorActive keeps being raised.
        /// </summary>
        private bool minorPress = false;
        private bool blockCameraMove = false;

        /// <summary>
        /// Level time after which a held press starts raising the manipulation event.
        /// </summary>
        private float timeToFreezeOtherInteractions;

        private Quaternion startRotation = Quaternion.identity;
        private Vector3 startPosition = Vector3.zero;

        private void Awake()
        {
            if (mWorkspace == null)
            {
                Debug.LogError($"{this} doesn't have dependencies!");
                enabled = false;
                return;
            }

            // These captured values are the baseline for every later position pin and rotation
            // reset.
            startRotation = transform.localRotation;
            startPosition = transform.localPosition;

            ManageEvents.PartGrabbedEvent.AddListener(OnPartPressed);
            ManageEvents.MinorElementActiveEvent.AddListener(OnMinorActive);
            ManageEvents.GrabEvent.AddListener(OnAnyGrab);
            ManageEvents.BlockCameraMove.AddListener(OnBlockCameraMove);
            mWorkspace.PlayerLeftEvent.AddListener(ResetRotation);
        }

        private void OnDestroy()
        {
            // Awake returned before subscribing when there was no workspace.
            if (mWorkspace == null)
            {
                return;
            }

            ManageEvents.PartGrabbedEvent.RemoveListener(OnPartPressed);
            ManageEvents.MinorElementActiveEvent.RemoveListener(OnMinorActive);
            ManageEvents.GrabEvent.RemoveListener(OnAnyGrab);
            ManageEvents.BlockCameraMove.RemoveListener(OnBlockCameraMove);
        }

        private void OnBlockCameraMove()
        {
            blockCameraMove = true;
        }

        private void Update()
        {
            // Override position, move should be done directly by rotating the object!
            transform.localPosition = startPosition;

            if (Player.INSTANCE.CurrentWorkspace == mWorkspace)
            {
                float horizontalAxis = 0f;
                float verticalAxis = 0f;

                // For example, a press at 10.0 s with the default 0.001 s delay raises the event
                // on frames after 10.001 s, so a one-frame click may not.
                if (partPress && Time.timeSinceLevelLoad > timeToFreezeOtherInteractions)
                {
                    ManageEvents.ManipulatingAnObjectEvent.Invoke();
                }

                if (partPress || minorPress)
                {
                    // get the player to rotate the object
                    horizontalAxis = Input.GetAxis("Mouse X") * Time.deltaTime * MouseGrabRotationSpeed * Settings.MOUSE_SENSITIVITY;
                    verticalAxis = Input.GetAxis("Mouse Y") * Time.deltaTime * MouseGrabRotationSpeed * Settings.MOUSE_SENSITIVITY;

                    minorPress = false;
                }

                // Keyboard input is added even with no press, so the axes can rotate the object
                // whenever the player is in this workspace.
                horizontalAxis += InputAxis.GET(RedefinableID.Horizontal).SmoothValue * Time.deltaTime * KeyboardRotationSpeed;
                verticalAxis += InputAxis.GET(RedefinableID.Vertical).SmoothValue * Time.deltaTime * KeyboardRotationSpeed;

                if (!allowX)
                {
                    horizontalAxis = 0;
                }
                if (!allowY)
                {
                    verticalAxis = 0;
                }

                if (IsOrientToPlayerCamera)
                {
                    // oriented to camera
                    transform.RotateAround(transform.position, Player.PLAYER_CAMERA.transform.right, verticalAxis);
                    transform.RotateAround(transform.position, Player.PLAYER_CAMERA.transform.up, -horizontalAxis);
                }
                else
                {
                    // oriented to world
                    transform.Rotate(new Vector3(-horizontalAxis, 0, verticalAxis));
                }

                if (InputAxis.GET(RedefinableID.Cancel).Up && ResetOnCancel)
                {
                    ResetRotation();
                }
            }

            // This sits outside the workspace check so a press is still released after the player
            // leaves the workspace.
            if(!Input.GetMouseButton(0) && !InputAxis.GET(RedefinableID.Use))
            {
                partPress = false;
            }
            blockCameraMove = false;
        }

        private void OnPartPressed(Part p)
        {
            // The !partPress guard keeps repeated grab events from pushing the freeze time forward
            // during one press.
            if (Player.INSTANCE.CurrentWorkspace == mWorkspace && !partPress && p.IsInInteractionOrSubPartToInteraction)
            {
                partPress = true;
                timeToFreezeOtherInteractions = Time.timeSinceLevelLoad + delayToFreezeOtherInteractions;
            }
        }

        private void OnMinorActive(Part p)
        {
            if (InputAxis.GET(RedefinableID.Use))
            {
                minorPress = true;
            }
        }

        private void OnAnyGrab()
        {
            if (Player.INSTANCE.CurrentWorkspace == mWorkspace && !partPress)
            {
                partPress = true;
                timeToFreezeOtherInteractions = Time.timeSinceLevelLoad + delayToFreezeOtherInteractions;
            }
        }

        private void ResetRotation()
        {
            if (DEBUG)
            {
                Debug.Log($"{this} reset rotation to: {startRotation}");
            }
            transform.localRotation = startRotation;
        }

        public void ChangeAndResetRotation(Vector3 newRotation)
        {
            // The new angle replaces the stored start, so later cancels and workspace exits also
            // return to it.
            startRotation = Quaternion.Euler(newRotation);
            ResetRotation();
        }
    }
}
