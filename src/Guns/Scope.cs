using UnityEngine;

namespace Guns
{
    /// <summary>
    /// A script controlling the zoom of a gun scope
    /// </summary>
    class Scope : ScopeEffect.ScopeEffectBase 
    {
        public Camera mScopeCam; //camera that renders into texture

        public float MinFov = 10; //lowest zoom (highest canvas)
        /// <summary>
        /// With MinFov equal to MaxFov the clamp pins the FOV at 10 and zoom has no effect until
        /// one of them is changed in the inspector.
        /// </summary>
        public float MaxFov = 10; //highest zoom (lowest canvas)
        public float ZoomSpeed = 10;
    
        float fov = 10; //current fov
        /// <summary>
        /// Keeps the last direction pressed, so a held input keeps zooming that way; each frame
        /// moves the FOV by 0.1 * ZoomSpeed, so 1 degree at the default of 10.
        /// </summary>
        float scopeChanged; //referenced for switch

        void Start()
        {
            //if any dependencies are not assigned, input to console
            if (mScopeCam == null)
                Debug.LogError(string.Format("{0} doesn't have dependencies assigned!", this));
        }

        // Update is called once per frame
        void Update()
        {
            //register on button click, set temporary direction
            if (InputAxis.GET(RedefinableID.Scope).Value > 0)
                scopeChanged = 0.1f;
            if (InputAxis.GET(RedefinableID.Scope).Value < 0)
                scopeChanged = -0.1f;

            //change canvas fov
            if ((bool)InputAxis.GET(RedefinableID.Scope))
            {
                fov = Mathf.Clamp(fov + scopeChanged * ZoomSpeed, MinFov, MaxFov);
                mScopeCam.fieldOfView = fov;
            }

            //invoke event to every listening script about current fov
            ManageEvents.ScopeFoV.Invoke(fov);
        }
    }
}
