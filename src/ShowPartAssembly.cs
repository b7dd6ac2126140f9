/*
 * Shows a preview copy of a part's mesh at a chosen transform. Init copies the mesh from the
 * part's template and places this object. Show toggles it, and Deinit hides it and returns it to
 * the parent it had at Awake.
 */
using UnityEngine;

[RequireComponent(typeof( MeshFilter), typeof(Renderer))]
public class ShowPartAssembly : MonoBehaviour
{
    public bool DEBUG;
    private Renderer mRenderer;
    private MeshFilter mMeshFilter;
    private Part currentPart;
    private Transform originalParent;
    private Transform currentParent;

    private void Awake()
    {
        mRenderer = GetComponent<Renderer>();
        mMeshFilter = GetComponent<MeshFilter>();
        originalParent = transform.parent;
    }
    public void Init(Transform parent,Part p,bool useLocalPosOfPart = false)
    {
        // A repeated call with the same part and parent is ignored, even if useLocalPosOfPart
        // differs from the earlier call.
        if (currentPart == p && currentParent == parent)
            return;
        currentPart = null;
        currentPart = p;
        currentParent = null;
        currentParent = parent;
        mMeshFilter.mesh = p.mInfo.mTemplate.mMesh;
        if (useLocalPosOfPart)
        {
            if (DEBUG)
                Debug.Log(string.Format("Showing part at: {0}, local transforms from {1}", parent, p));
            transform.SetParent(parent);
            transform.localPosition = p.transform.localPosition;
            transform.localRotation = p.transform.localRotation;
        }
        else
        {
            // In this branch the object is not reparented, so it keeps its current parent and
            // matches the target's world pose only at this moment.
            transform.position = parent.position;
            transform.rotation = parent.rotation;
        }
        
    }

    public void Show(bool show)
    {
        if (gameObject.activeSelf == show)
            return;
        gameObject.SetActive(show);
    }

    public void Deinit()
    {
        transform.SetParent(originalParent);
        currentPart = null;
        currentParent = null;
        gameObject.SetActive(false);
    }
}
