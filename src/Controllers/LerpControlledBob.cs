/*
 * A coroutine eases an offset from zero up to BobAmount over BobDuration seconds and then back to
 * zero, and callers read the current value through Offset while it runs.
 */
using UnityEngine;
using System.Collections;

namespace Controllers
{
    [System.Serializable]
    public class LerpControlledBob
    {
        public float BobDuration;
        public float BobAmount;

        private float m_Offset = 0f;


        // provides the offset that can be used
        public float Offset()
        {
            return m_Offset;
        }


        public IEnumerator DoBobCycle()
        {
            // make the camera move down slightly
            float t = 0f;
            while (t < BobDuration)
            {
                // t / BobDuration rises from 0 toward 1; for example, BobAmount 0.1 and
                // BobDuration 0.2 give an offset of 0.05 at t = 0.1.
                m_Offset = Mathf.Lerp(0f, BobAmount, t / BobDuration);
                t += Time.deltaTime;
                yield return new WaitForFixedUpdate();
            }
            // make it move back to neutral
            t = 0f;
            while (t < BobDuration)
            {
                m_Offset = Mathf.Lerp(BobAmount, 0f, t / BobDuration);
                t += Time.deltaTime;
                yield return new WaitForFixedUpdate();
            }
            // Both loops exit before t reaches BobDuration, so this snaps the offset exactly back
            // to neutral.
            m_Offset = 0f;
        }
    }
}
