/*
 * A checklist entry that wraps an item and stores its checklist text, with an optional prefix and
 * suffix, once at construction. CrossOut records the level time. From then on, GetContent returns
 * the text with a strikethrough that grows at crossingSpeed characters per second. Once the whole
 * text is covered, it invokes the finish callback and returns fully struck text. Uncross clears
 * the start time, so plain text comes back.
 */
using System;
using System.Text;
using UnityEngine;

/// <summary>
/// basic checklist element
/// </summary>
public class CheckItem<T> where T:IChecklistable
{
    public T mItem;

    public CheckItem(T boss, string prefix = "", string sufix = "")
    {
        mItem = boss;
        mContent = prefix + boss.ToChecklistString() + sufix;
    }

    public CheckStatus mStatus = CheckStatus.normal;

    private string mContent;

    public string GetContent
    {
        get
        {
            if (timeStartedCrossing == -1)
            {
                return mContent;
            }
            
            isCrossing = false;

            // Characters covered so far: for example, 0.5 s after CrossOut at speed 30 gives 15,
            // so the closing </s> goes after the sixteenth character.
            int targetCharId = (int)((Time.timeSinceLevelLoad - timeStartedCrossing) * crossingSpeed);

            if (targetCharId == 0)
                return mContent;

            // For a 20-character text, any target above 19 counts as fully crossed.
            if (targetCharId > mContent.Length - 1)
            {
                onCrossFinished?.Invoke();
                return "<s>" + mContent + "</s>";
            }

            StringBuilder builder = new StringBuilder("<s>");
            bool crossed = false;
            for (int i = 0; i < mContent.Length; i++)
            {
                // Markup up to '>' is copied as a block, so the closing strike tag lands between
                // visible characters rather than inside a tag.
                if (mContent[i] == '<')
                {
                    // if next character is html code, append all characters
                    for (; mContent[i] != '>' && i < mContent.Length; i++)
                    {
                        builder.Append(mContent[i]);
                    }
                }

                builder.Append(mContent[i]);

                if (i >= targetCharId && !crossed)
                {
                    crossed = true;
                    builder.Append("</s>");
                }
            }
            isCrossing = true;

            return builder.ToString();
        }
    }

    private bool isCrossing = false;
    
    private Action onCrossFinished;

    private float crossingSpeed = 30;
    /// <summary>
    /// -1 means not crossed; Crossed and GetContent both test for it.
    /// </summary>
    private float timeStartedCrossing = -1;
    public void CrossOut(Action onCrossed = null)
    {
        onCrossFinished = onCrossed;
        timeStartedCrossing = Time.timeSinceLevelLoad;
    }

    public void Uncross()
    {
        timeStartedCrossing = -1;
    }

    public void ReplaceContent(string newContent)
    {
        mContent = newContent;
    }

    public bool Crossed {
        get
        {
            return timeStartedCrossing != -1;
        }
    }
    public bool IsCrossing { get { return isCrossing; } }
}
