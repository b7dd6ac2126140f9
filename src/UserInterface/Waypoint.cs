/*
 * A ground marker the player walks to. Request stores a callback, locks interaction and shows the
 * marker. Update measures horizontal distance to the player, snapping them within SnapDistance and
 * completing within maxDistance, when it hides itself, runs the callback once and unlocks.
 * DisableWaypoint cancels without running the callback, and all click methods return false.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class Waypoint : MonoBehaviour, IClickable, IGoalSprite
    {
        public Sprite GoalSprite;
        public float SnapDistance = 0.5f;

        private System.Action reachedAction = null;

        private float maxDistance = 0.1f;
        private float snapSpeed = 10;


        /// <summary>
        /// Computed once in Awake with the height dropped, so moving the waypoint afterwards is not
        /// reflected.
        /// </summary>
        private Vector3 flatPos;


        public bool OnClick()
        {
            return false;
        }

        public bool OnGrab()
        {
            return false;
        }

        public bool OnPress(int id)
        {
            return false;
        }

        public bool OnScan(bool cursorPointing = true)
        {
            return false;
        }

        void Awake()
        {
            flatPos = new Vector3(transform.position.x, 0, transform.position.z);
        }

        public void Request(System.Action waypointReachedAction = null)
        {
            reachedAction = waypointReachedAction;
            ManageEvents.InteractionLockEvent.Invoke(this);
            gameObject.SetActive(true);
        }

        public void DisableWaypoint()
        {
            gameObject.SetActive(false);
            ManageEvents.InteractionUnlockEvent.Invoke(this);
            reachedAction = null;
        }

        void Update()
        {
            // Height is ignored on both sides, so only x and z count.
            float distance = Vector3.Distance(new Vector3(Player.INSTANCE.transform.position.x, 0f, Player.INSTANCE.transform.position.z), flatPos);
            // For example, at 0.3 the player is only snapped; at 0.05 the waypoint completes.
            if (distance < maxDistance)
            {
                Debug.Log($"Waypoint reached: {this}");
                gameObject.SetActive(false);
                // The callback is cleared after it runs, and the object is deactivated so Update
                // stops, which together keep it from firing twice.
                reachedAction?.Invoke();
                reachedAction = null;
                ManageEvents.InteractionUnlockEvent.Invoke(this);
                Player.INSTANCE.mControllerFPP.Snap(transform);
            }
            else if (distance < SnapDistance)
            {
                Player.INSTANCE.mControllerFPP.Snap(transform);
            }
        }

        public Sprite GetGoalSprite()
        {
            return GoalSprite;
        }

        public Transform GetGoalTransformOverride()
        {
            return transform;
        }
    }
}
