/*
 * Turns highlight requests into an outline. Highlight marks the object for the next Update only,
 * which shows the outline and then clears the mark. HighlightContinuous keeps the outline shown
 * until it is switched off.
 */
using UnityEngine;

public class MonoHighlightable : MonoBehaviour, IHighlightable
{
    public EPOOutline.Outlinable mOutline;
    [SerializeField]
    private Color highlightColorSelected;
    private bool isHighlighted;
    private bool isContinuousHighlight;
    
    private Color highlightColorDefault;

    protected virtual void Awake()
    {
        highlightColorDefault = mOutline.OutlineColor;
    }
    // Update is called once per frame
    protected virtual void Update()
    {
        if (isHighlighted || isContinuousHighlight)
        {
            mOutline.OutlineColor = highlightColorSelected;
            mOutline.enabled = true;
        }
        else
        {
            mOutline.enabled = false;
        }
        // Because of this reset, callers must request a one-frame highlight every frame, and a
        // colour passed to Highlight(Color) lasts one Update before reverting to the outline's
        // starting colour.
        isHighlighted = false;
        highlightColorSelected = highlightColorDefault;
    }
    public void Highlight()
    {
        isHighlighted = true;
    }

    public void Highlight(Color c)
    {
        isHighlighted = true;
        highlightColorSelected = c;
    }

    public void HighlightContinuous(bool highlight)
    {
        isContinuousHighlight = highlight;
    }
}
