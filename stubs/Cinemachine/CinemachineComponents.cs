// Stand-in for Cinemachine's pipeline stages and AxisState (Cinemachine package; Unity can't run here):
// they keep the values the game sets; no input is read and no camera moves.
using System;
using UnityEngine;

namespace Cinemachine
{
    [Serializable]
    public struct AxisState
    {
        public float Value;
        public float m_MaxSpeed;
    }

    public abstract class CinemachineComponentBase : MonoBehaviour
    {
    }

    public class CinemachinePOV : CinemachineComponentBase
    {
        public AxisState m_VerticalAxis = new AxisState { m_MaxSpeed = 300f };
        public AxisState m_HorizontalAxis = new AxisState { m_MaxSpeed = 300f };
    }

    public class CinemachineOrbitalTransposer : CinemachineComponentBase
    {
        public Vector3 m_FollowOffset = new Vector3(0f, 0f, -10f);
        public AxisState m_XAxis = new AxisState { m_MaxSpeed = 300f };
    }

    public class CinemachineFramingTransposer : CinemachineComponentBase
    {
        public enum FramingMode { Horizontal, Vertical, HorizontalAndVertical, None }

        public Vector3 m_TrackedObjectOffset;
        public FramingMode m_GroupFramingMode = FramingMode.HorizontalAndVertical;
        public float m_GroupFramingSize = 0.8f;
    }

    public class CinemachineGroupComposer : CinemachineComponentBase
    {
        public float m_GroupFramingSize = 0.8f;
    }
}
