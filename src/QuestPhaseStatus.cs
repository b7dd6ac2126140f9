/// <summary>
/// Contains information connected to a quest phase.
/// </summary>
[System.Serializable]
public class QuestPhaseStatus
{
    public Phase Phase;
    public PhaseStatus Status;
    public bool IsDone;

    /// <summary>
    /// Needed so the class can be serialized.
    /// </summary>
    public QuestPhaseStatus()
    {

    }

    /// <summary>
    /// A new phase counts as not done unless the caller says otherwise.
    /// </summary>
    public QuestPhaseStatus(Phase phase, PhaseStatus status, bool done = false)
    {
        Phase = phase;
        Status = status;
        IsDone = done;
    }
}
