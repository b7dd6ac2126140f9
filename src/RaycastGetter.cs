using UnityEngine;

/// <summary>
/// Fix for issue with second graphics raycaster being on prefabs instantiated into game from bundle (such as FirearmChecklistController)
/// </summary>
[RequireComponent(typeof(UnityEngine.UI.GraphicRaycaster))]
public class RaycastGetter : MonoBehaviour
{
    //this component inable fix workspace raycaster issue and set raycaster on prefabs instantiated
    private UnityEngine.UI.GraphicRaycaster mRaycaster;

    private void Awake()
    {
        mRaycaster = GetComponent<UnityEngine.UI.GraphicRaycaster>();
    }

    /// <summary>
    /// Registering in Start and not Awake means the scanner learns of the raycaster only after
    /// every Awake has run.
    /// </summary>
    private void Start()
    {
        //Set raycaster on initialized object start active
        UiScan.UpdateGraphicRaycasters.Invoke(mRaycaster, true);
    }

    /// <summary>
    /// Unregistering on destroy stops the scanner from keeping a raycaster that no longer exists.
    /// </summary>
    private void OnDestroy()
    {
        //Some objects are destroyed, so set raycaster inactive
        UiScan.UpdateGraphicRaycasters.Invoke(mRaycaster, false);
    }
    
}
