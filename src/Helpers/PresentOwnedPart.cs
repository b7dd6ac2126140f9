/*
 * Shows this mesh only while the inventory can take out a part of mTemplate, giving it the
 * material chosen for that stored part. Otherwise the renderer is hidden.
 */
using UnityEngine;

namespace Helpers
{
[RequireComponent(typeof(MeshFilter), typeof(Renderer))]
public class PresentOwnedPart : MonoBehaviour
{
    public Template mTemplate;

    private MeshFilter mMeshFilter;
    private Renderer mRenderer;

    /// <summary>
    /// Starts as true, so if the part is unavailable on the first frame, the renderer is hidden
    /// then. If the part is available, its material is left unchanged until availability next
    /// changes.
    /// </summary>
    public bool wasActiveLastFrame = true;

    private void Awake()
    {
        mRenderer = GetComponent<Renderer>();
        mMeshFilter = GetComponent<MeshFilter>();
    }

    private void Update()
    {
        bool active = Inventory.INSTANCE.CanTakeOut(mTemplate);

        if(active != wasActiveLastFrame)
        {
            wasActiveLastFrame = active;

            if (active)
            {
                InfoOnPart toCheck = Inventory.GET_PART(mTemplate);
                mRenderer.material = InfoOnPart.MATERIAL_CORRECT_FOR_INFO(toCheck, null);
            }

            mRenderer.enabled = active;
        }
    }
}
}
