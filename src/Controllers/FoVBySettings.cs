using UnityEngine;
using Cinemachine;

namespace Controllers{
	[RequireComponent(typeof(CinemachineVirtualCamera))]
	class FoVBySettings : MonoBehaviour
	{
		[SerializeField] float AddToSettingsFov;

		CinemachineVirtualCamera CVC;
		void Start()
		{
			CVC = GetComponent<CinemachineVirtualCamera>();
			// The true flag presumably applies the current setting at once; the offset lets
			// cameras differ from the chosen field of view.
			Settings.FIELD_OF_VIEW_.Subscribe((s)=>SetFoV(s), true);

		}

		void SetFoV(float fov)
		{
			CVC.m_Lens.FieldOfView = fov + AddToSettingsFov;
		}
	}
}
