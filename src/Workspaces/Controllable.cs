/*
 * Holds a normalised value that a machine part follows. Callers move a target by sliding, cycling
 * or jumping to a value, and Update eases position toward it at Speed units per second; subclasses
 * read the result as Factor and turn it into motion. The range [min, max] is a per-frame copy of
 * MinFactor/MaxFactor. An optional operation target, opTarget, where -1 means none, changes what
 * Cycle and default Slide aim for. Cycle, and reaching an end during default sliding, lock both
 * Slide and Cycle for WaitForSecondsOnFullCycle seconds through a LeanTween delayed call.
 */
using UnityEngine;

namespace Workspaces
{
    public class Controllable : MonoBehaviour
    {
        /// <summary>
        /// Rate, in units per second, at which position follows target and at which Slide moves
        /// target.
        /// </summary>
        public float Speed = 0.1f;
        /// <summary>
        /// Number of seconds that Slide and Cycle stay locked after BlockSlideInput.
        /// </summary>
        public float WaitForSecondsOnFullCycle = 1f;

        public float MinFactor;
        public float MaxFactor = 1f;

        [LocalizedString] public string UIInfo = "Machine Controllable Element";

        /// <summary>
        /// Current value exposed as Factor; Update eases it toward target.
        /// </summary>
        [SerializeField] protected float position;
        [SerializeField] protected float target;

        /// <summary>
        /// Direction for the next Cycle or default Slide. It flips at each end and is also set by
        /// SlideTo.
        /// </summary>
        protected bool isGoingToMax = true;

        public bool DEBUG;

        bool isSlideBlocked;

        /// <summary>
        /// Operation target, where -1 means none. When it is non-negative, Update checks it against
        /// [min, max].
        /// </summary>
        [SerializeField] protected float opTarget = -1;

        /// <summary>
        /// Copies of MinFactor/MaxFactor, taken in Awake and again at the end of each Update.
        /// </summary>
        [SerializeField] protected float min;
        [SerializeField] protected float max;

        public float Factor { get { return position; } }

        protected virtual void Awake()
        {
            min = MinFactor;
            max = MaxFactor;
        }

        protected virtual void Update()
        {
            // Clamping uses the min/max from the previous frame, because the refresh happens
            // below; a change to MinFactor/MaxFactor therefore takes effect one frame later.
            target = Mathf.Clamp(target, min, max);
            // Example: with Speed 0.1 and a 0.02 s frame, position moves at most 0.002 toward
            // target.
            position = Mathf.MoveTowards(position, target, Speed * Time.deltaTime);

            min = MinFactor;
            max = MaxFactor;

            if (opTarget >= 0)
            {
                if (opTarget > max)
                {
                    Debug.LogError($"{this} has op target > max!");
                }
                else if (opTarget < min)
                {
                    Debug.LogError($"{this} has op target < min!");
                }
            }
        }

        public void SetOpTarget(float f)
        {
            opTarget = f;
        }

        /// <summary>
        /// True only when position equals opTarget exactly. MoveTowards lands exactly on its target
        /// once it is within one step, so this becomes true after target has been set to opTarget
        /// and reached.
        /// </summary>
        public virtual bool OnTarget()
        {
            return position == opTarget;
        }

        /// <summary>
        /// If an opTarget is set, target jumps there and the next Update clamps it; otherwise
        /// target alternates between max and min. In both cases Slide and Cycle are locked
        /// afterwards.
        /// </summary>
        public virtual void Cycle()
        {
            if (DEBUG)
            {
                Debug.Log($"{this} Cycling, is going to max: {isGoingToMax}, blocked: {isSlideBlocked}, target: {opTarget}");
            }
            if (isSlideBlocked) return;

            // Here only -1 counts as no target, while Slide treats any negative value as none.
            if (opTarget != -1)
            {
                target = opTarget;
            }
            else
            {
                if (isGoingToMax)
                {
                    target = max;
                }
                else
                {
                    target = min;
                }

                isGoingToMax = !isGoingToMax;
            }

            BlockSlideInput();
        }

        /// <summary>
        /// Sets target directly, clamped to [min, max], and sets the travel direction by comparing
        /// f with the current target. It ignores the slide lock. Example: with target 0.3,
        /// SlideTo(0.1) sets isGoingToMax to false and target to 0.1.
        /// </summary>
        public virtual void SlideTo(float f)
        {
            if (DEBUG)
            {
                Debug.Log($"{this} Sliding to: {f}");
            }

            if (f < target)
            {
                isGoingToMax = false;
            }
            else
            {
                isGoingToMax = true;
            }

            target = Mathf.Clamp(f, min, max);
        }

        public enum Direction
        { Default = 0, Forward = 1, Backward = -1 }

        public virtual void Slide(Direction direction = Direction.Default, float speedMod = 1f)
        {
            if (DEBUG)
            {
                Debug.Log($"{this} Sliding, direction: {direction}, is going to max: {isGoingToMax}, blocked: {isSlideBlocked}, opTarget: {opTarget}, speedMod: {speedMod}.");
            }
            
            if (isSlideBlocked) return;

            // A Default direction with no opTarget moves target toward the current end and ignores
            // speedMod. With an opTarget set, it becomes Forward or Backward, pointing toward that
            // target.
            if (direction == Direction.Default)
            {
                if (opTarget < 0)
                {
                    if (isGoingToMax)
                    {
                        target += Time.deltaTime * Speed;
                    }
                    else
                    {
                        target -= Time.deltaTime * Speed;
                    }

                    target = Mathf.Clamp(target, min, max);

                    // Reaching an end reverses the direction and locks sliding. If min equals max,
                    // both checks fire and the direction ends up toward min.
                    if (target == min)
                    {
                        isGoingToMax = true;
                        BlockSlideInput();
                    }

                    if (target == max)
                    {
                        isGoingToMax = false;
                        BlockSlideInput();
                    }
                }
                else
                {
                    if (opTarget < target)
                    {
                        direction = Direction.Backward;
                    }
                    else
                    {
                        direction = Direction.Forward;
                    }
                }
            }

            // The step is clamped only to [min, max], not to opTarget.
            if (direction == Direction.Forward)
            {
                target = Mathf.Clamp(target + Time.deltaTime * Speed * speedMod, min, max);

                if (DEBUG)
                {
                    Debug.Log($"Dir forward, trg: {target}, position: {position}, delta: {Time.deltaTime * Speed * speedMod}.");
                }
            }
            else if (direction == Direction.Backward)
            {
                target = Mathf.Clamp(target - Time.deltaTime * Speed * speedMod, min, max);

                if (DEBUG)
                {
                    Debug.Log($"Dir backward, trg: {target}, position: {position}, delta: {Time.deltaTime * Speed * speedMod}.");
                }
            }
        }

        /// <summary>
        /// The parameters shadow the min/max fields, so these assignments set MinFactor/MaxFactor,
        /// and min/max copy them on the next Update. Position and target are left unchanged.
        /// </summary>
        public virtual void Reset(float min, float max)
        {
            enabled = true;

            MinFactor = min;
            MaxFactor = max;

            opTarget = -1;
        }

        /// <summary>
        /// Zeroes position and target but leaves opTarget and the range alone; the next Update
        /// clamps target back into [min, max].
        /// </summary>
        public virtual void Reset()
        {
            position = 0;
            target = 0;
        }

        /// <summary>
        /// Each call schedules its own unlock, so an unlock still pending from an earlier call can
        /// clear the lock before a later call's full wait has passed.
        /// </summary>
        void BlockSlideInput()
        {
            isSlideBlocked = true;
            LeanTween.delayedCall(WaitForSecondsOnFullCycle, () => { isSlideBlocked = false; });
        }
    }
}
