/*
 * Counts the discs released and destroyed for one shoot mode and its list of shoot types. Both
 * counts start at zero and change only through the two Update methods.
 */
using System.Collections.Generic;
using Controllers;
using UnityEngine;

[System.Serializable]
public class CompetitiveSkeetPhaseData
{
    public SkeetShootMode mode;
    
    public List<SkeetShootType> type;

    public int discReleased;
    public int discDestroyed;

    public CompetitiveSkeetPhaseData(SkeetShootMode mode, List<SkeetShootType> type)
    {
        this.mode = mode;
        // The list is stored by reference, so later changes made by the caller show up here.
        this.type = type;

        discReleased = 0;
        discDestroyed = 0;
    }

    public void UpdateReleased(int amount)
    {
        discReleased += amount;
    }

    public void UpdateDestroyed(int amount)
    {
        discDestroyed += amount;
    }
}
