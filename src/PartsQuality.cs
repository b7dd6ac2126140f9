using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class is the container of problems with parts.
/// It is before delivery to AR. Helps to count price to pay.
/// </summary>
[System.Serializable]
public class PartsQuality
{
    /// <summary>
    /// Every category starts with an empty candidate list and a count of zero.
    /// </summary>
    public PartsQualContainer DamagedParts = new PartsQualContainer(new List<Template>(), 0);
    public PartsQualContainer RustedParts = new PartsQualContainer(new List<Template>(), 0);
    public PartsQualContainer DirtyParts = new PartsQualContainer(new List<Template>(), 0);
    public PartsQualContainer MissingParts = new PartsQualContainer(new List<Template>(), 0);

    public PartsQuality() { }

    /// <summary>
    /// Copies all four categories. The container is a struct, but its list is a reference, so the
    /// copy and the original share the same candidate lists.
    /// </summary>
    public PartsQuality(PartsQuality original) 
    {
        DamagedParts = original.DamagedParts;
        RustedParts = original.RustedParts;
        DirtyParts = original.DirtyParts;
        MissingParts = original.MissingParts;
    }
}

/// <summary>
/// Pairs the parts that could be affected with how many of them are.
/// </summary>
[System.Serializable]
public struct PartsQualContainer
{
    /// <summary>
    /// The parts that may be picked for this problem.
    /// </summary>
    public List<Template> PartsCanBeAffected;
    /// <summary>
    /// How many parts carry the problem.
    /// </summary>
    public int NumberOfPartsAffected;

    public PartsQualContainer(List<Template> parts, int number)
    {
        PartsCanBeAffected = parts;
        NumberOfPartsAffected = number;
    }
}
