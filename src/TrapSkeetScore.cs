/*
 * Trap scorecard that uses only the inherited counters. Clear zeroes them, and ToString prints
 * discsShooted over discsThrown, for example "Result : 7 / 10".
 */
using UnityEngine;

public class TrapSkeetScore : SkeetScore
{
    public TrapSkeetScore()
    {
        name = "Trap Skeet";
    }

    public void Clear()
    {
        result = 0;
        discsShooted = 0;
        discsThrown = 0;
    }

    public override string ToString()
    {
        return string.Format("Result : {0} / {1}", discsShooted, discsThrown);
    }
}
