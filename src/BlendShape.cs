/*
 * Drives blend shape 0 of the assigned skinned mesh every frame from Boss.Factor scaled by 100, so
 * a factor of 0..1 maps to a weight of 0..100.
 */
using UnityEngine;
using Workspaces;

internal class BlendShape : MonoBehaviour
{
    public SkinnedMeshRenderer mMeshRenderer;
    public Controllable Boss;

    private void Awake()
    {
        if (mMeshRenderer == null || Boss == null)
        {
            Debug.LogError($"{this} doesn't have dependencies!");
        }
    }

    private void Update()
    {
        mMeshRenderer.SetBlendShapeWeight(0, Boss.Factor * 100);
    }
}
