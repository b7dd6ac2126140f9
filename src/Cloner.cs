/*
 * Shows a part template's mesh with the material picked by InfoOnPart.MATERIAL_CORRECT_FOR_INFO.
 * Awake caches the renderer and mesh filter, so Init must run after Awake. Both Init overloads
 * reject a template with no mesh and then leave the cloner unchanged. The overload that takes a
 * Container passes the mesh and this transform to the container's Init, which reparents this
 * transform under it.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(Renderer))]
public class Cloner : MonoBehaviour
{
    public InfoOnPart mInfoOnPart { get; private set; }
    public MeshFilter mMeshF { get; private set; }
    public Renderer mRenderer { get; private set; }

    void Awake()
    {
        mRenderer = GetComponent<Renderer>();
        mMeshF = GetComponent<MeshFilter>();
    }

    public void Init(InfoOnPart i, Container c)
    {
        if (i.mTemplate.mMesh == null)
        {
            Debug.LogError("Trying to create a meshless cloner!");
            return;
        }
        mInfoOnPart = i;
        name = "Cloner for: " + i.mTemplate.PartID;
        mMeshF.mesh = i.mTemplate.mMesh;
        mRenderer.material = InfoOnPart.MATERIAL_CORRECT_FOR_INFO(i, null);
        c.Init(mMeshF.mesh, transform);
    }
    public void Init(InfoOnPart i)
    {
        if (i.mTemplate.mMesh == null)
        {
            Debug.LogError("Trying to create a meshless cloner!");
            return;
        }
        mInfoOnPart = i;
        name = "Cloner for: " + i.mTemplate.PartID;
        mMeshF.mesh = i.mTemplate.mMesh;
        mRenderer.material = InfoOnPart.MATERIAL_CORRECT_FOR_INFO(i, null);
    }

    public override string ToString()
    {
        return string.Format("Cloner from: {0}", mInfoOnPart);
    }
}
