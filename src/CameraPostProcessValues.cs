using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

/// <summary>
/// use to store current position and post processing camera values 
/// </summary>
public class CameraPostProcessValues : MonoBehaviour
{
    /// <summary>
    /// Plain data holder for a camera pose and its post-processing values; no behaviour here.
    /// </summary>
    public Transform cameraTransform;
    public PostProcessProfile postProcessProfile;

    public float exposureCompensation;
    public float dofFocusDistance;
    public float dofAperture;
    public float dofFocalLength;
    public Vector2 vignetteCenter;
}
