/*
 * Every frame, points a workspace's camera locator, first-person locator and special camera at the
 * side of a double-sided table that the player stands on.
 */
using UnityEngine;
using Controllers;

namespace Workspaces
{
    class DoubleSidedTable : MonoBehaviour
    {
        public Workspace TargetWorkspace;

        [Header ("AxisIsX: true => X, false => Z")]
        public bool AxisIsX;

        public Transform LocatorCameraPositive, LocatorCameraNegative,
                         LocatorFPSPositive, LocatorFPSNegative;

        public WorkCamera CamPositive, CamNegative;


        Transform playerTr;
        
        void Start() {
            playerTr = Player.INSTANCE.transform;
        }

        void Update() {
            bool isPositive = false;

            // Only the chosen axis decides the side; e.g. with the table at x=2 and the player at
            // x=3 the positive set is used, and equal coordinates fall to the negative set.
            if (AxisIsX) {
                isPositive = playerTr.position.x > this.transform.position.x;
            } else {
                isPositive = playerTr.position.z > this.transform.position.z;
            }

            TargetWorkspace.mCameraPosRot = null;
            TargetWorkspace.FPSControllerLocator = null;
            TargetWorkspace.SpecialCamera = null;

            if (isPositive) {
                TargetWorkspace.mCameraPosRot = LocatorCameraPositive;
                TargetWorkspace.FPSControllerLocator = LocatorFPSPositive;
                TargetWorkspace.SpecialCamera = CamPositive;
            } else {
                TargetWorkspace.mCameraPosRot = LocatorCameraNegative;
                TargetWorkspace.FPSControllerLocator = LocatorFPSNegative;
                TargetWorkspace.SpecialCamera = CamNegative;
            }
        }
    }
}
