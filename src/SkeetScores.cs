/*
 * Tallies released and destroyed clay discs per shooting position, then per mode and single shoot
 * type. An entry is created on the first release of a combination. DestroyedDiscs and
 * ReleasedDiscs are summed over every entry on each read, and Result formats them as "destroyed /
 * released".
 */
using System.Collections.Generic;
using UnityEngine;
using Controllers;

[System.Serializable]
public class SkeetScores
{
    public List<CompetitiveSkeetPhase> phases;

    public SkeetScores()
    {
        phases = new List<CompetitiveSkeetPhase>();
    }

    public void Clear()
    {
        phases.Clear();
    }

    /// <summary>
    /// A hit counts only if a matching position and single-type entry already exists. Otherwise the
    /// hit is dropped without notice, so ReleaseDisc must come first.
    /// </summary>
    public void AddScores(int index, SkeetShootMode mode, SkeetShootType type)
    {
        CompetitiveSkeetPhase phase = GetPhase(index);
        if (phase != null)
        {
            CompetitiveSkeetPhaseData data = phase.GetPhaseData(mode, type);
            if (data != null)
                data.UpdateDestroyed(1);
        }
    }

    /// <summary>
    /// There are three paths. An existing combination gets its release count increased. A known
    /// position with a new combination gets a new entry, counted once through AddPhaseData. A new
    /// position gets a new phase holding one entry with one release.
    /// </summary>
    public void ReleaseDisc(int index, SkeetShootMode mode, SkeetShootType type)
    {
        CompetitiveSkeetPhase phase = GetPhase(index);
        if (phase != null)
        {
            CompetitiveSkeetPhaseData data = phase.GetPhaseData(mode, type);
            if (data != null)
            {
                data.UpdateReleased(1);
                return;
            }

            // The new entry starts with discReleased 0, and AddPhaseData raises it to 1.
            phase.AddPhaseData(new CompetitiveSkeetPhaseData(mode, new List<SkeetShootType>() { type }));
        }
        else
        {
            CompetitiveSkeetPhaseData data = new CompetitiveSkeetPhaseData(mode, new List<SkeetShootType>() { type });
            // The count is set here directly because the phase constructor does not count
            // releases.
            data.UpdateReleased(1);
            phases.Add(new CompetitiveSkeetPhase(data, index));
        }
    }

    /// <summary>
    /// Linear search that returns the first phase with this positionIndex, or null.
    /// </summary>
    private CompetitiveSkeetPhase GetPhase(int index)
    {
        for (int i = 0; i < phases.Count; i++)
        {
            if (phases[i].positionIndex == index)
                return phases[i];
        }

        return null;
    }

    public int DestroyedDiscs
    {
        get
        {
            int amount = 0;
            for (int i = 0; i < phases.Count; i++)
            {
                for (int u = 0; u < phases[i].phaseDatas.Count; u++)
                {
                    amount += phases[i].phaseDatas[u].discDestroyed;
                }
            }

            return amount;
        }
    }

    public int ReleasedDiscs
    {
        get
        {
            int amount = 0;
            for (int i = 0; i < phases.Count; i++)
            {
                for (int u = 0; u < phases[i].phaseDatas.Count; u++)
                {
                    amount += phases[i].phaseDatas[u].discReleased;
                }
            }

            return amount;
        }
    }

    public string Result
    {
        get
        {
            // For example, 3 destroyed out of 5 released reads "3 / 5".
            return DestroyedDiscs.ToString() + " / " + ReleasedDiscs.ToString();
        }
    }
}
