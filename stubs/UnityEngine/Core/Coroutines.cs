// Stand-in for Unity's coroutines and yield instructions (Unity engine; Unity can't run here): Coroutine,
// WaitForSeconds(Realtime), WaitForEndOfFrame, WaitForFixedUpdate, AsyncOperation, nesting.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public void Reset()
        {
        }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float until;

        public WaitForSecondsRealtime(float time) => until = Time.realtimeSinceStartup + time;

        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            progress = 1f;
            isDone = true;
            completed?.Invoke(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingFor;
        private float resumeTime;
        private int resumeFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Owner = owner;
            Root = routine;
            MethodName = methodName;
            stack.Push(routine);
        }

        internal MonoBehaviour Owner { get; }
        internal IEnumerator Root { get; }
        internal string MethodName { get; }
        internal bool Done { get; private set; }
        internal bool WaitsForEndOfFrame => waitingFor is WaitForEndOfFrame;

        internal void Stop()
        {
            if (Done)
                return;
            Done = true;
            Engine.CoroutineEnded(this);
        }

        /// <summary>Whether what the coroutine yielded lets it go on in this frame.</summary>
        internal bool Ready()
        {
            if (Time.frameCount < resumeFrame)
                return false;
            switch (waitingFor)
            {
                case WaitForSeconds _:
                    return Time.time >= resumeTime;
                case Coroutine c:
                    return c.Done;
                case AsyncOperation op:
                    return op.isDone;
                case CustomYieldInstruction custom:
                    return !custom.keepWaiting;
                // WaitForFixedUpdate falls through to here. It therefore resumes in the next
                // frame's coroutine pass after Update, not right after the next FixedUpdate as in
                // Unity.
                default:
                    return true;
            }
        }

        /// <summary>Runs the routine up to its next yield; a nested IEnumerator runs at once, as in Unity.</summary>
        internal void Step()
        {
            while (!Done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (Done)
                    return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                        Stop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    stack.Push(nested);
                    continue;
                }
                waitingFor = current;
                resumeFrame = current is WaitForEndOfFrame ? Time.frameCount : Time.frameCount + 1;
                if (current is WaitForSeconds wait)
                    resumeTime = Time.time + wait.seconds;
                return;
            }
        }
    }
}
