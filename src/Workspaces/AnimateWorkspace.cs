/*
 * Wraps an Animator so a caller can fire a trigger together with callbacks. One callback runs when
 * OnAnimationComplete is called, and an optional list is indexed by OnAnimStage calls. SetTrigger
 * stores the callbacks through SetAction before firing the animator trigger. The stored completion
 * callback is shared state that each new action or completion consumes. In debug mode, a summary
 * of the pending callback and stage count is rebuilt every frame.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;

namespace Workspaces
{
    [RequireComponent(typeof(Animator))]
    public class AnimateWorkspace : MonoBehaviour
    {
        public Animator mAnimator { get; private set; }
        public bool DEBUG = true;
        public string DEB_STR;
        private System.Action OnCompleteAction;
        private List<System.Action> StageActions;

        private void Awake()
        {
            mAnimator = GetComponent<Animator>();
        }

        private void Update()
        {
            // Rebuilt every frame so that the public DEB_STR field shows the current pending
            // completion callback and the stage count.
            if (DEBUG)
            {
                StringBuilder sb = new StringBuilder("OnComplete: ");
                if (OnCompleteAction == null)
                    sb.Append("null");
                else
                    sb.Append(OnCompleteAction);
                sb.Append(" Stages: ");
                if (StageActions == null)
                    sb.Append("null");
                else
                    sb.Append(StageActions.Count);
                DEB_STR = sb.ToString();
            }
        }

        public void SetAction(System.Action onComplete, List<System.Action> onStageFinished = null)
        {
            if (onStageFinished != null)
            {
                Debug.Log($"<color=blue>{name} set action with: {onStageFinished.Count} extra stages.</color>");
            }
            else
            {
                Debug.Log("<color=blue>" + name + " set action.</color>");
            }

            // A completion still pending from an earlier trigger is invoked and cleared before
            // being replaced, so it is not dropped.
            if (OnCompleteAction != null)
            {
                Debug.LogError($"{this} was ordered to set new trigger, but it has not finished previous animation!");
                OnCompleteAction.Invoke();
                OnCompleteAction = null;
            }
            OnCompleteAction = onComplete;
            StageActions = null;
            StageActions = onStageFinished;
        }

        public void SetTrigger(int paramHash, System.Action onComplete, List<System.Action> onStageFinished = null)
        {
            SetAction(onComplete, onStageFinished);
            // The callbacks are stored before the trigger fires, so they are in place when the
            // animator proceeds.
            mAnimator.SetTrigger(paramHash);
        }

        public void SetTrigger(string paramName, System.Action onComplete, List<System.Action> onStageFinished = null)
        {
            Debug.Log("<color=blue>" + name + " set trigger via name " + paramName + ".</color>");

            SetAction(onComplete, onStageFinished);
            mAnimator.SetTrigger(paramName);
        }
        public void SetAnimSpeed(float t)
        {
            // Sets Animator.speed, where 1 is normal playback and 0 pauses.
            mAnimator.speed = t;
        }

        public void OnAnimationComplete()
        {
            Debug.Log("<color=blue>" + name + " animation complete.</color>");

            // Stage callbacks are cleared first, so any OnAnimStage call after completion logs an
            // error until a new action is set.
            StageActions = null;
            if (OnCompleteAction != null)
            {

                // The field is cleared before invoking. A callback that starts the next trigger
                // then registers its new action without reaching SetAction's not-finished branch,
                // and the old callback is not run twice.
                var temp = OnCompleteAction;
                OnCompleteAction = null;
                temp.Invoke();
            }
        }

        public void OnAnimStage(int i)
        {
            if (StageActions == null)
            {
                Debug.LogError($"Trying to invoke OnAnimStage({i}) but there's not enough Actions saved!");
                return;
            }

            // Valid indices are 0 to Count-1. With 3 stages, i = 3 gives 2 < 3, so an error is
            // logged instead of indexing.
            if (StageActions.Count - 1 < i)
            {
                Debug.LogError($"Trying to invoke OnAnimStage({i}) but there's not enough Actions saved!");
                return;
            }

            Debug.Log($"<color=blue>{name} animation stage reached: {i} out of {StageActions.Count}.</color>");
            StageActions[i].Invoke();
        }

        public void SetAnimatorInt(int hashID, int newValue)
        {
            mAnimator.SetInteger(hashID, newValue);
        }
    }
}
