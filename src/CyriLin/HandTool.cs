/*
 * Base for held tools. It caches the renderer and an optional outline. On a frame when isInUse was
 * set, it tints the material blue and clears the flag; otherwise it restores the original color.
 */
using UnityEngine;

namespace CyriLin
{
public class HandTool : Tool {

    protected Renderer mRenderer;
    protected EPOOutline.Outlinable mOutline;

    private Color startColor;
    protected override void Awake()
    {
        base.Awake();
        mRenderer = GetComponent<Renderer>();
        mOutline = GetComponent<EPOOutline.Outlinable>();

        startColor = mRenderer.material.color;
    }

    protected virtual void Update()
    {
        if(isInUse)
        {
            isInUse = false;
            mRenderer.material.color = Color.blue;
        }
        else
        {
            mRenderer.material.color = startColor;
        }

        // The outline shows exactly when the subclass's CanBeUsed returns true.
        if (mOutline != null)
            mOutline.enabled = CanBeUsed();
    }

    public virtual void ResetTool()
    {
    }

}
}
