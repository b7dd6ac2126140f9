/*
 * Keeps a competitive skeet scorecard of seven shooting positions. Each position is split into
 * parts, and each part is an int array with one slot per expected shot, where 1 marks a hit and 0
 * anything else. IncreaseScore marks slots, and Clear zeroes them together with the inherited
 * counters. ToString prints every position's slots with a hits-over-slots figure, then the
 * discsShooted / discsThrown totals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CompetiitveSkeetScore : SkeetScore
{
    public class PositionScore
    {
        public List<int[]> points = new List<int[]>();

        /// <summary>
        /// For each part index i from 0 to posParts-1, the constructor counts how often i appears
        /// in shootsPerPart and allocates that many slots. For example, (2, {0,1,1}) gives points =
        /// [int[1], int[2]], and (1, {0,0}) gives [int[2]].
        /// </summary>
        public PositionScore(int posParts, int[] shootsPerPart)
        {
            int amnt = 0, i = 0;
            while (i < posParts)
            {
                amnt = 0;
                foreach (int p in shootsPerPart)
                {
                    if (p == i)
                    {
                        amnt++;
                    }
                }

                int[] parts = new int[amnt];
                points.Add(parts);
                i++;
            }
        }

        /// <summary>
        /// Formats each part as its slot values in parentheses, followed by " ~ ". The arrays [1]
        /// and [0,1] print as "( 1 ) ~ ( 0 1 ) ~ ".
        /// </summary>
        public override string ToString()
        {
            string r = "";
            string parts;
            int i = 0;
            while (i < points.Count)
            {
                parts = "( ";
                foreach (int p in points[i])
                {
                    parts = parts + p.ToString() + " ";
                }

                r = r + parts + ") ~ ";
                i++;
            }

            return r;
        }
    }

    public List<PositionScore> pointsFromPos = new List<PositionScore>();

    public CompetiitveSkeetScore()
    {
        discsShooted = 0;
        discsThrown = 0;

        // Ordine numero parti da colpire, indici porzioni piattello da colpire (0-numeroparti-1)
        pointsFromPos.Add(new PositionScore(2, new[] { 0, 1, 1 }));
        pointsFromPos.Add(new PositionScore(3, new[] { 0, 1, 2, 2 }));
        pointsFromPos.Add(new PositionScore(1, new[] { 0, 0 }));
        pointsFromPos.Add(new PositionScore(2, new[] { 0, 1 }));
        pointsFromPos.Add(new PositionScore(1, new[] { 0, 0 }));
        pointsFromPos.Add(new PositionScore(3, new[] { 0, 1, 2, 2 }));
        pointsFromPos.Add(new PositionScore(2, new[] { 0, 1, 1 }));

        name = "Competitive Skeet";
        result = 0;
    }

    /// <summary>
    /// Sets the first posScore slots of one part to 1, always counting from slot 0. Repeated calls
    /// do not add up. A posScore larger than the part's slot count throws IndexOutOfRangeException.
    /// </summary>
    public void IncreaseScore(int posIndex, int partIndex, int posScore)
    {
        for (int i = 0; i < posScore; i++)
        {
            pointsFromPos[posIndex].points[partIndex][i] = 1;
        }
    }

    public void IncreaseThrownDiscs()
    {
        discsThrown++;
    }

    public void Clear()
    {
        result = 0;
        discsThrown = 0;
        discsShooted = 0;

        // Only the slot values are reset; the array sizes built in the constructor stay the same.
        foreach (PositionScore p in pointsFromPos)
            foreach (int[] points in p.points)
                Array.Clear(points, 0, points.Length);
    }

    /// <summary>
    /// Returns [hits, total slots] for a position. For position 0 after IncreaseScore(0, 1, 1), the
    /// slots are [0] and [1,0], which gives [1, 3].
    /// </summary>
    int[] GetPositionResult(int index)
    {
        int[] r = new int[2];
        foreach (int[] i in pointsFromPos[index].points)
        {
            foreach (int u in i)
            {
                if (u == 1)
                {
                    r[0]++;
                }

                r[1]++;
            }
        }

        return r;
    }

    public override string ToString()
    {
        string r = "";
        for (int i = 0; i < pointsFromPos.Count; i++)
        {
            r = r + "Position " + i.ToString() + ": " + pointsFromPos[i].ToString() + string.Format("Result: {0} / {1}", GetPositionResult(i)[0], GetPositionResult(i)[1]) + "\n";
        }

        r += string.Format("Result: {0} / {1}", discsShooted, discsThrown);
        return r;
    }
}
