/*
 * Builds LeanTween sequences that animate parts for disassembly or assembly from steps set in the
 * inspector. Start records the local pose of each object tweened in the disassembly steps, so
 * TweenGameObjectResetPosRot can restore it later. SetSequence turns each step into one appended
 * action that starts all of that step's tweens together, followed by a delay. It then appends the
 * caller's callback and finally clears IsInSequence. The sequence id is stored in sequenceID.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Helpers
{
    public class TweenSequence : MonoBehaviour
    {
        /// <summary>
        /// Used as the time scale of the whole sequence for the matching direction.
        /// </summary>
        [Range(0, 2)]
        public float disassemblyTimeScale = 1;
        [Range(0, 2)]
        public float assemblyTimeScale = 1;

        public List<TweenSequenceActions> disassemblySteps;
        public List<TweenSequenceActions> assemblySteps;

        /// <summary>
        /// Filled in Start from the disassembly steps only. The assembly steps add nothing.
        /// </summary>
        public List<TweenGameObjectResetPosRot> ObjectsBasePositionRotation = new List<TweenGameObjectResetPosRot>();

        [HideInInspector]
        public int sequenceID;

        LTSeq sequence;
        public bool IsInSequence { get; private set; }

        void Start() {
            foreach (TweenSequenceActions tsa in disassemblySteps) {
                foreach (TweenSequenceAction tsActions in tsa.interactionObjects) {
                    // Wait entries have no object, so they are skipped. An object that appears in
                    // several steps is added once for each appearance.
                    if (tsActions.tweenActonType != TweenActonTypes.waitTime) {
                        ObjectsBasePositionRotation.Add(new TweenGameObjectResetPosRot(tsActions.interactionObject, tsActions.interactionObject.transform.localPosition, tsActions.interactionObject.transform.localEulerAngles));
                    }
                }
            }
        }

        public void SetSequence(System.Action onComplete, bool isAssembly) {
            sequence = LeanTween.sequence(true);

            IsInSequence = true;

            // A step with no entries is skipped and adds no delay.
            foreach (TweenSequenceActions steps in isAssembly ? assemblySteps : disassemblySteps) {
                if (steps.interactionObjects.Count > 0) {
                    float maxTime = 0;
                    int onCompleteActionCount = 0;
                    System.Action action = null;
                    
                    foreach (TweenSequenceAction tween in steps.interactionObjects) {
                        // Wait entries have no object to check, so p stays null for them.
                        var p = tween.tweenActonType != TweenActonTypes.waitTime ? tween.interactionObject.GetComponent<MeshOfPart>() : null;
                        // Tweens on parts whose status is Removed are left out of the step, and
                        // their time isn't counted.
                        if (p && p.mPart.mStatus == StatusOfPart.Removed)
                        {
                            Debug.LogWarning("Part: " + p.name + " is removed, tween blocked");
                            continue;
                        }

                        switch (tween.tweenActonType) {
                            case TweenActonTypes.moveLocal:
                                // Each lambda captures this iteration's tween, so running the
                                // action later tweens the right object. All tweens in a step start
                                // together when the sequence reaches that step.
                                action += () => { LeanTween.moveLocal(tween.interactionObject, tween.moveTo, tween.moveTime); };
                                maxTime += tween.moveTime;
                                onCompleteActionCount++;
                                break;
                            case TweenActonTypes.rotateLocal:
                                action += () => { LeanTween.rotateLocal(tween.interactionObject, tween.rotateTo, tween.rotateTime); };
                                maxTime += tween.rotateTime;
                                onCompleteActionCount++;
                                break;
                            case TweenActonTypes.moveAndRotateLocal:
                                action += () => { LeanTween.moveLocal(tween.interactionObject, tween.moveTo, tween.moveTime); };
                                action += () => { LeanTween.rotateLocal(tween.interactionObject, tween.rotateTo, tween.rotateTime); };
                                maxTime += tween.rotateTime;
                                maxTime += tween.moveTime;
                                onCompleteActionCount += 2;
                                break;
                            case TweenActonTypes.waitTime:
                                // A wait adds only time. A step made only of waits therefore
                                // leaves action null and appends neither an action nor a delay.
                                maxTime += tween.waitTime;
                                onCompleteActionCount++;
                                break;
                            default:
                                continue;
                        }

                    }
                    if (action != null) {
                        sequence.append(action);
                        // The delay after a step is the mean of its counted times minus 0.05
                        // seconds, and moveAndRotateLocal counts as two entries. Example: a 1 s
                        // move, a 0.5 s rotate and a 1.5 s wait give (1 + 0.5 + 1.5) / 3 − 0.05 =
                        // 0.95 s.
                        sequence.append((maxTime / onCompleteActionCount) - 0.05f); //take avg time
                    }
                }
            }

            // The time scale for the chosen direction applies to the whole sequence.
            sequence.setScale(isAssembly ? assemblyTimeScale : disassemblyTimeScale);
            if (onComplete != null) {
                sequence.append(onComplete.Invoke);
            }

            // This is appended last, so IsInSequence clears only after the caller's callback has
            // run.
            sequence.append(() => {
                IsInSequence = false;
            });

            sequenceID = sequence.id;
        }
    }

    [System.Serializable]
    public class TweenSequenceActions
    {
        [TextArea(1, 1)] public string DevDescription;
        public List<TweenSequenceAction> interactionObjects;
    }

    [System.Serializable]
    public class TweenSequenceAction
    {
        [TextArea(1, 1)] public string DevDescription;
        public GameObject interactionObject;
        public TweenActionAddTypes tweenActionAddType;
        public TweenActonTypes tweenActonType;
        public Vector3 moveTo;
        public float moveTime;
        public Vector3 rotateTo;
        public float rotateTime;
        public float waitTime;
    }

    public class TweenGameObjectResetPosRot
    {
        GameObject gameObject;
        Vector3 gameObjectPos;
        Vector3 gameObjectRot;

        public TweenGameObjectResetPosRot(GameObject go, Vector3 goPos, Vector3 goRot)
        {
            this.gameObject = go;
            this.gameObjectPos = goPos;
            this.gameObjectRot = goRot;
        }

        /// <summary>
        /// An object with a MeshOfPart is reattached through its part with AttachImmediate(null),
        /// and the stored pose is not used. Only objects without one are moved back to the pose
        /// recorded in Start.
        /// </summary>
        public void Reset()
        {
            var part = gameObject.GetComponent<MeshOfPart>();
            if (part)
            {
                part.mPart.AttachImmediate(null);
            }
            else
            {
                Debug.Log("Missing a_part for: " + gameObject.name);
                gameObject.transform.localPosition = gameObjectPos;
                gameObject.transform.localEulerAngles = gameObjectRot;
            }
        }
    }
}
