/*
 * Lets the player zoom a Cinemachine virtual camera with the range input axis, by changing the
 * lens field of view, the group composer's framing size, or both, as set per component. Zoom works
 * only while no global block is raised and, if a workspace is linked, only while the player is at
 * that workspace. Leaving the workspace resets the enabled values to their bases.
 */
using UnityEngine;
using Cinemachine;

namespace Controllers
{
    [RequireComponent(typeof(CinemachineVirtualCamera))]
    internal class CinemachineZoom : MonoBehaviour
    {
        [SerializeField] private Workspaces.Workspace mWorkspace;

        [Header("FoV")]
        [SerializeField] private bool IsUsingFoV;
        [SerializeField] private float MinFov = 10f;
        [SerializeField] private float BaseFov = 48f;
        [SerializeField] private float MaxFov = 70f;
        /// <summary>
        /// Negative, so positive input lowers the field of view and zooms in. Example: input 1 at
        /// 0.02 s per frame changes the FoV by 1 × -150 × 0.02 = -3, from 48 to 45, clamped to
        /// 10..70.
        /// </summary>
        [SerializeField] private float FoVMoveSpeed = -150f;

        [Header("TargetGroup")]
        [SerializeField] private bool IsUsingTargetGroup;
        [SerializeField] private float MinZoom = 0.1f;
        [SerializeField] private float BaseZoom = 0.8f;
        [SerializeField] private float MaxZoom = 2f;
        /// <summary>
        /// Positive, because a larger framing size makes the targets fill more of the screen; input
        /// 1 at 0.02 s per frame adds 0.1, clamped to 0.1..2.
        /// </summary>
        [SerializeField] private float ZoomMoveSpeed = 5f;

        private CinemachineVirtualCamera CVC;
        private CinemachineGroupComposer groupComposer;
        private float currentFov;
        private float currentZoom;


        private void Awake()
        {
            CVC = GetComponent<CinemachineVirtualCamera>();
            groupComposer = CVC.GetCinemachineComponent<CinemachineGroupComposer>();
            if (CVC == null || (groupComposer == null && IsUsingTargetGroup))
            {
                Debug.LogError($"{this} under {transform.parent} doesn't have dependencies!");
            }

            // The lens is set to BaseFov here even when IsUsingFoV is off.
            currentFov = BaseFov;
            currentZoom = BaseZoom;
            CVC.m_Lens.FieldOfView = BaseFov;

            if (mWorkspace != null)
            {
                mWorkspace.PlayerLeftEvent.AddListener(ResetToBase);
            }
        }

        private void Update()
        {
            if (mWorkspace != null)
            {
                // With a linked workspace, input is ignored unless the player is at that
                // workspace; without one, the camera responds wherever the player is.
                if (Player.CURRENT_WORKSPACE != mWorkspace)
                {
                    return;
                }
            }
            if (InGameCameraZoomBlock.IS_ZOOM_BLOCKED)
            {
                return;
            }

            float zoom = InputAxis.GET(RedefinableID.Range).SmoothValue;
            // Zero input skips both branches, so the current values hold between presses.
            if (zoom != 0)
            {
                if (IsUsingFoV)
                {
                    currentFov = Mathf.Clamp(currentFov + zoom * FoVMoveSpeed * Time.deltaTime, MinFov, MaxFov);
                    CVC.m_Lens.FieldOfView = currentFov;
                }
                if (IsUsingTargetGroup)
                {
                    currentZoom = Mathf.Clamp(currentZoom + zoom * ZoomMoveSpeed * Time.deltaTime, MinZoom, MaxZoom);
                    groupComposer.m_GroupFramingSize = currentZoom;
                }
            }
        }

        private void ResetToBase()
        {
            if (IsUsingFoV)
            {
                currentFov = BaseFov;
                CVC.m_Lens.FieldOfView = currentFov;
            }
            if (IsUsingTargetGroup)
            {
                currentZoom = BaseZoom;
                groupComposer.m_GroupFramingSize = currentZoom;
            }
        }
    }
}
