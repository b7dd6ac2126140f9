/*
 * Copies CameraToCopy's field of view to this camera every frame, so the two cameras stay matched
 * in zoom.
 */
using UnityEngine;

namespace Helpers
{
[RequireComponent(typeof(Camera))]
class CopyFoV : MonoBehaviour
{
    public Camera CameraToCopy;

    private Camera mCam;

    private void Awake()
    {
        mCam = GetComponent<Camera>();

        if (!mCam && !CameraToCopy)
            Debug.LogError(string.Format("{0} doesn't have dependencies!", this));
    }

    private void Update()
    {
        mCam.fieldOfView = CameraToCopy.fieldOfView;
    }
}
}
