/*
 * Drives an iron-sights Cinemachine camera through a one-frame request flag.
 * IronSightsConfig.Update sets IsToBeEnabled on each listed camera whose Configurations contain
 * the given value. Each camera's own Update turns that flag into priority 200 or 0 and then clears
 * it, so the request must be renewed every frame to keep the camera live.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cinemachine;
using Controllers;

public class IronSightsCVCam : MonoBehaviour
{
    public CinemachineVirtualCamera CVCam;

    [SerializeField]
    private GunAnimator gunAnimator;
    [SerializeField]
    private List<Transform> RangeLocators = new List<Transform>();

    protected bool IsToBeEnabled;

    private void Update()
    {
        // With no locators the camera keeps its current pose; otherwise rangeModeId must be a
        // valid index into RangeLocators.
        if (RangeLocators.Count > 0)
        {
            CVCam.transform.position = RangeLocators[gunAnimator.rangeModeId].position;
            CVCam.transform.rotation = RangeLocators[gunAnimator.rangeModeId].rotation;
        }

        CVCam.Priority = IsToBeEnabled ? 200 : 0;
        // Clearing here makes the request last one frame; e.g. if no config asks next frame,
        // priority falls back to 0.
        IsToBeEnabled = false;
    }

    private void OnEnable()
    {
        CVCam.Priority = 0;
    }
    
    [System.Serializable] public class IronSights
    {
        public IronSightsCVCam ISCVCam;
        public int[] Configurations = new int[]{0};
    }

    [System.Serializable]
    public class IronSightsConfig
    {
       public List<IronSights> sights = new List<IronSights>();

       public void Update(int configuration)
       {
           foreach (var iron in sights)
           {
               if (iron.Configurations.Contains(configuration))
                   iron.ISCVCam.IsToBeEnabled = true;
           }
       }
    }
}
