/*
 * Container whose collider is a convex MeshCollider, with SetCollider swapping in its shared mesh.
 */
using UnityEngine;

[RequireComponent(typeof(MeshCollider))]
public class MeshContainer : Container
{
    MeshCollider mCollider;

    protected override void Awake()
    {
        base.Awake();
        mCollider = GetComponent<MeshCollider>();
        mCollider.convex = true;
    }

    protected override void SetCollider(Mesh m)
    {
        mCollider.sharedMesh = m;
    }
}
