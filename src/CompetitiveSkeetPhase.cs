/*
 * Groups the disc counters recorded at one skeet shooting position, identified by positionIndex.
 * Each entry in phaseDatas covers a mode and its types. Entries can be looked up by mode and
 * single type, or walked in order through the currentPhase cursor.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CompetitiveSkeetPhase
{
    public List<CompetitiveSkeetPhaseData> phaseDatas;
    public int positionIndex;

    public int currentPhase;


    public CompetitiveSkeetPhase()
    {
        positionIndex = 0;
        currentPhase = 0;
    }
    public CompetitiveSkeetPhase(List<CompetitiveSkeetPhaseData> datas, int index)
    {
        phaseDatas = datas;
        positionIndex = index;
        currentPhase = 0;
    }

    public CompetitiveSkeetPhase(CompetitiveSkeetPhaseData data, int index)
    {
        phaseDatas = new List<CompetitiveSkeetPhaseData>();
        phaseDatas.Add(data);
        positionIndex = index;
        currentPhase = 0;
    }

    /// <summary>
    /// Returns the entry at the cursor and advances the cursor, but never past the last entry. Once
    /// the last entry is reached, later calls keep returning it with isLast true. An empty list
    /// makes the indexer throw.
    /// </summary>
    public void GetPhaseData(out CompetitiveSkeetPhaseData data, out bool isLast)
    {
        data = null;
        data = phaseDatas[currentPhase];
        isLast = currentPhase == phaseDatas.Count - 1;
        if (!isLast)
        {
            currentPhase++;
        }
    }

    /// <summary>
    /// Matches only entries whose type list holds exactly one element equal to type. Entries with
    /// several types are never returned. Returns null when nothing matches.
    /// </summary>
    public CompetitiveSkeetPhaseData GetPhaseData(SkeetShootMode mode, SkeetShootType type)
    {
        for (int i = 0; i < phaseDatas.Count; i++)
        {
            if (phaseDatas[i].mode == mode && phaseDatas[i].type.Count == 1 && phaseDatas[i].type[0] == type)
            {
                return phaseDatas[i];
            }
        }

        return null;
    }

    /// <summary>
    /// A newly added entry counts one release immediately. SkeetScores.ReleaseDisc relies on this
    /// when it records the first disc of a new mode and type.
    /// </summary>
    public void AddPhaseData(CompetitiveSkeetPhaseData data)
    {
        phaseDatas.Add(data);
        data.UpdateReleased(1);
    }
}
