/*
 * Abstract base with the name, result and disc counters shared by the skeet scorecards.
 */
using UnityEngine;

public abstract class SkeetScore
{
    protected string name;
    protected int result;

    public int discsThrown;
    public int discsShooted;

    protected SkeetScore()
    {
    }
}
