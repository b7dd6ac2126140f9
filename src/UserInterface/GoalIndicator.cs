/*
 * Every frame, places a pooled screen-space icon over each locked interaction target that is in
 * front of the player camera and farther than MinDistance. It does this only while the player is
 * not at a workspace. Targets that supply their own goal sprite use it, and the rest get
 * BasicGoalSprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface {
    internal class GoalIndicator : MonoBehaviour {
        public GameObject IndicatorPrefab;

        public float MinDistance = 2.0f;
        public Sprite BasicGoalSprite;

        ComponentPool<Image> indicatorsPool;

        void Awake() {
            // The pool is built before the dependency check, so a missing prefab logs an error but
            // does not stop Awake.
            indicatorsPool = new ComponentPool<Image>(IndicatorPrefab);
            if (!IndicatorPrefab || !BasicGoalSprite) {
                Debug.LogError($"{this} doesn't have dependencies!");
            }
        }

        void LateUpdate() {
            // All indicators are deactivated first. Only those taken again below stay visible this
            // frame, so stale ones vanish when their targets leave view.
            indicatorsPool.SetPooledActive(false);

            if (Player.CURRENT_WORKSPACE == null) {
                foreach (IClickable clickable in ManageEvents.LOCK_INTERACTIONS) {
                    // Targets that are not MonoBehaviours have no transform and are skipped.
                    MonoBehaviour script = clickable as MonoBehaviour;
                    IGoalSprite sprite = clickable as IGoalSprite;

                    // With MinDistance 2, a target 1.5 units from the camera gets no icon.
                    if (script && Vector3.Distance(script.transform.position, Player.PLAYER_CAMERA.transform.position) > MinDistance) {
                        Vector3 fwd = Player.PLAYER_CAMERA.transform.forward;
                        Vector3 diff = (script.transform.position - Player.PLAYER_CAMERA.transform.position).normalized;
                        float dotFwd = Vector3.Dot(fwd, diff);

                        // A positive dot product means the target lies within 90 degrees of the
                        // view direction. Points behind the camera would otherwise project to
                        // mirrored screen positions.
                        if (dotFwd > 0) {
                            Vector3 pos = Player.PLAYER_CAMERA.WorldToScreenPoint(script.transform.position);
                            Image indicator = indicatorsPool.GetObj(transform);
                            indicator.rectTransform.position = pos;

                            if (sprite != null) {
                                indicator.sprite = sprite.GetGoalSprite();
                            }
                            else {
                                indicator.sprite = BasicGoalSprite;
                            }
                        }
                    } 
                }
            }
        }

        Vector2 EdgeOfScreenPos(Vector2 pos) {
            Vector2 centerScreen = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
            Vector2 diff = pos - centerScreen;

            float angle = Mathf.Atan2(diff.x, diff.y);
            float x = Mathf.Clamp((float)System.Math.Cos(angle) * Screen.width + (Screen.width / 2), 0, Screen.width);
            float y = Mathf.Clamp((float)System.Math.Sin(angle) * Screen.height + (Screen.height / 2), 0, Screen.height);

            return new Vector2(x, y);
        }
    }
}
