using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class BoxContainer : Container
{
    private BoxCollider mCollider;

    protected override void Awake()
    {
        base.Awake();
        mCollider = GetComponent<BoxCollider>();
    }

    /// <summary>
    /// Fits the box to mesh bounds in local space.
    /// </summary>
    protected override void SetCollider(Mesh m)
    {
        mCollider.center = m.bounds.center;
        mCollider.size = m.bounds.size;
        mCollider.enabled = true;
    }

    /// <summary>
    /// Starts from a 1 cm box at the container's origin, then grows it to hold every part's collider.
    /// </summary>
    protected override void SetCollider(Gun g)
    {
        Debug.Log(string.Format("Resizing box container for: {0}. Scale: {1} vs {2}.", g, transform.lossyScale, g.mRootPart.mMesh.transform.lossyScale));
        mCollider.center = Vector3.zero;
        mCollider.size = Vector3.one * 0.01f;
        Bounds b = mCollider.bounds;
        b.center = transform.position;
        b.size = Vector3.one * 0.01f;
        foreach (Part p in g.Configuration)
        {
            b.Encapsulate(p.mMesh.mCollider.bounds);
        }
        // The box gets the full encapsulated span, centered on the encapsulated bounds,
        // in local space.
        mCollider.center = transform.InverseTransformPoint(b.center);
        mCollider.size = transform.InverseTransformVector(b.size);
    }
}
