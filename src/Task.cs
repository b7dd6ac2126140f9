/*
 * Wraps a coroutine in a TaskManager.TaskState and forwards start, stop, pause and unpause to it,
 * along with its finished notification and status flags.
 */
using System.Collections;

public class Task
{
    public delegate void FinishedHandler(bool manual);

    private TaskManager.TaskState task;

    public event FinishedHandler OnFinished;

    public bool Running => task.Running;

    public bool Paused => task.Paused;

    public bool Finished => task.Finished;

    public Task(IEnumerator c, bool autoStart = true)
    {
        task = TaskManager.CreateTask(c);
        // Subscribes before any Start call, so even a task that finishes immediately reaches
        // OnFinished.
        task.OnFinished += new TaskManager.TaskState.FinishedHandler(TaskFinished);
        if (autoStart)
        {
            Start();
        }
    }

    public void Start()
    {
        task.Start();
    }

    public void Stop()
    {
        task.Stop();
    }

    public void Pause()
    {
        task.Pause();
    }

    public void Unpause()
    {
        task.Unpause();
    }

    /// <summary>
    /// Forwards the manual flag from the TaskState unchanged to this object's subscribers.
    /// </summary>
    private void TaskFinished(bool manual)
    {
        OnFinished?.Invoke(manual);
    }
}
