/*
 * Swings the object along Move from its starting position while an operation target other than 0
 * or -1 is set; the target value scales the size of the swing.
 */
using UnityEngine;

namespace Workspaces
{
    public class ContinuousMovement : Controllable
    {
        public Vector3 Move = new Vector3(0, 1, 0);
        Vector3 starPos;

        protected override void Awake()
        {
            base.Awake();

            starPos = transform.position;
        }

        protected override void Update()
        {
            target = Mathf.Clamp(target, min, max);

            if (opTarget != 0 && opTarget != -1)
            {
                // PingPong runs between 0 and max at Speed and is multiplied by target, and Lerp
                // clamps the result to [0, 1]. Example: with max 1 and target 0.5, the object
                // swings between its start and half of Move.
                transform.position = Vector3.Lerp(starPos, starPos + Move, Mathf.PingPong(Time.timeSinceLevelLoad * Speed, max) * target);
            }

            // Position jumps straight to target instead of easing toward it.
            position = target;
        }

        public override void Reset()
        {
            base.Reset();

            // Setting opTarget to -1 stops the swinging, and the object stays wherever it last
            // was.
            opTarget = -1;
        }
    }
}
