using System.Collections;
using UnityEngine;

/// <summary>
/// Runs plain IEnumerators as coroutines on one hidden object that survives scene loads, so code
/// that is no MonoBehaviour (Task) can start, pause and stop them.
/// </summary>
public class TaskManager : MonoBehaviour
{
    private static TaskManager INSTANCE;

    private static TaskManager Runner
    {
        get
        {
            if (INSTANCE == null)
            {
                GameObject go = new GameObject("TaskManager");
                go.hideFlags = HideFlags.HideAndDontSave;
                DontDestroyOnLoad(go);
                INSTANCE = go.AddComponent<TaskManager>();
            }
            return INSTANCE;
        }
    }

    public static TaskState CreateTask(IEnumerator coroutine)
    {
        return new TaskState(coroutine);
    }

    public class TaskState
    {
        /// <summary>
        /// manual is true when Stop ended the task, false when the routine ran to its end.
        /// </summary>
        public delegate void FinishedHandler(bool manual);

        public event FinishedHandler OnFinished;

        public bool Running { get; private set; }

        public bool Paused { get; private set; }

        public bool Finished { get; private set; }

        private readonly IEnumerator coroutine;
        private Coroutine handle;

        public TaskState(IEnumerator coroutine)
        {
            this.coroutine = coroutine;
        }

        /// <summary>
        /// Starts once; a running or finished task ignores it.
        /// </summary>
        public void Start()
        {
            if (Running || Finished)
                return;

            Running = true;
            handle = Runner.StartCoroutine(Wrapper());
        }

        public void Stop()
        {
            if (!Running)
                return;

            if (handle != null && INSTANCE != null)
                INSTANCE.StopCoroutine(handle);
            Finish(true);
        }

        public void Pause()
        {
            Paused = true;
        }

        public void Unpause()
        {
            Paused = false;
        }

        private void Finish(bool manual)
        {
            Running = false;
            Finished = true;
            OnFinished?.Invoke(manual);
        }

        /// <summary>
        /// Steps the routine itself, yielding null while paused, so a pause holds it between two
        /// of its own yields.
        /// </summary>
        private IEnumerator Wrapper()
        {
            while (Running)
            {
                if (Paused)
                {
                    yield return null;
                    continue;
                }

                bool more = coroutine != null && coroutine.MoveNext();
                // Stop called from inside the routine has already reported the end.
                if (!Running)
                    yield break;

                if (!more)
                {
                    Finish(false);
                    yield break;
                }

                yield return coroutine.Current;
            }
        }
    }
}
