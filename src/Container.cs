/*
 * Wraps a part cloner or a whole gun in a scannable item. The static GET_AND_INIT methods take a
 * container from ContainersManager and call the matching Init. Init moves the container onto the
 * object, lets the subclass set its collider, then reparents the object under the container while
 * keeping its world position. OnClickAction, when set, replaces the base click handling, and
 * SetCanScan can block scanning.
 */
using UnityEngine;

public class Container : Item
{
    private bool canScan = true;
    public Transform mContained;
    [System.NonSerialized]
    public Workspaces.ModificationWorkspace nowBeingWorkedAt;
    public System.Action OnClickAction;
    public System.Action OnScanAction;
    protected override void Awake()
    {
        base.Awake();
    }
    void OnDisable()
    {
        if (mContained)
        {
            mContained = null;
        }
    }
    private void OnEnable()
    {
    }
    #region IClickable
    public override bool OnClick()
    {
        if (OnClickAction != null)
        {
            OnClickAction();
            return true;
        }

        return base.OnClick();
    }
    #endregion
    /// <summary>
    /// The container is placed before reparenting, and the contained position is restored after, so
    /// the object stays where it was. With zeroRotation, both the container and the contained
    /// object are first set to identity rotation.
    /// </summary>
    public void Init(Mesh m, Transform contained, bool zeroRotation=true)
    {
        mContained = null;
        mContained = contained;

        Vector3 containedPos = contained.position;
        transform.position = containedPos;
        if (zeroRotation)
        {
            transform.rotation = Quaternion.Euler(0, 0, 0);
            contained.rotation = Quaternion.Euler(0, 0, 0);
        }

        SetCollider(m);
        contained.SetParent(transform, true);
        contained.position = containedPos;

        name = "Container with " + contained.name;
    }
    protected virtual void SetCollider(Mesh m)
    {
    }
    protected virtual void SetCollider(Gun g)
    {
    }
    /// <summary>
    /// Moves the gun's root to its root part mesh position, parents that mesh at local zero and
    /// marks the root part Assembled. It then aligns the container with the gun before SetCollider,
    /// so an override can measure the part bounds from there.
    /// </summary>
    public void Init(Gun g)
    {
        mContained = null;
        mContained = g.transform;

        g.transform.position = g.mRootPart.mMesh.transform.position;
        g.mRootPart.mMesh.transform.SetParent(g.transform);
        g.mRootPart.mMesh.transform.localPosition = Vector3.zero;
        g.mRootPart.mStatus = StatusOfPart.Assembled;

        transform.position = g.transform.position;
        transform.rotation = g.transform.rotation;

        SetCollider(g);
        g.transform.SetParent(transform, true);

        name = "Container with " + g.name;

    }

    /// <summary>
    /// True only when the contained transform has a Gun and the workspace is an AssemblyTable; it
    /// needs a contained transform to be set.
    /// </summary>
    public bool CanBeUsedInWorkspace(Workspaces.Workspace w)
    {
        Gun gun = mContained.GetComponent<Gun>();
        Workspaces.AssemblyTable at = w as Workspaces.AssemblyTable;
        if (gun && at)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public T GetComponentInContained<T>()
    {
        if (mContained == null) return default(T);
        return mContained.GetComponent<T>();
    }

    public override string ToString()
    {
        return string.Format("Container with: {0}", mContained);
    }

    /// <summary>
    /// Places the part cloner at the player's carry hand before Init, so the container is set up
    /// there around it.
    /// </summary>
    public static Container GET_AND_INIT(InfoOnPart i)
    {
        if (i == null)
        {
            Debug.LogError("Trying to init container with null info on part");
            return null;
        }
        MeshContainer c = Controllers.ContainersManager.GET_MESH_CONTAINER();
        c.UIInfo = i.mTemplate.PartID;
        Cloner cl = Controllers.ContainersManager.GET_PART_CLONER();
        cl.transform.position = Player.INSTANCE.mCarryHand.position;
        cl.transform.rotation = Player.INSTANCE.mCarryHand.rotation;
        cl.Init(i, c);
        return c;
    }

    public static Container GET_AND_INIT(Gun g)
    {
        if (g == null)
        {
            Debug.LogError("Trying to init container with null gun");
            return null;
        }
        Container c = Controllers.ContainersManager.GET_CONTAINER();
        c.Init(g);
        return c;
    }

    public override bool OnScan(bool cursorPointing = true)
    {
        return canScan && base.OnScan(cursorPointing);
    }

    public void SetCanScan(bool can)
    {
        canScan = can;
    }
}
