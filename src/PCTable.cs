/*
 * A PC table workspace kept as a static singleton, which offers its workspace icon and goal sprite
 * position as a point of interest.
 */
using UnityEngine;
using Workspaces;
using UserInterface;

public class PCTable : Workspaces.Workspace, IPointOfInterest
{

    public static PCTable INSTANCE;

    protected override void Awake()
    {
        base.Awake();
        // Later instances leave the first registered table in place.
        if (INSTANCE == null)
        {
            INSTANCE = this;
        }
    }

    public override bool InteractiveWithNothing()
    {
        return true;
    }

    public Sprite GetPointSprite()
    {
        return workspaceIcon;
    }

    public Transform GetPointTransformOverride()
    {
        return goalSpritePosition;
    }
}
