/*
 * Keeps this virtual camera's field of view equal to the settings FoV plus a fixed offset,
 * subscribing in Start and removing the listener on destroy.
 */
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
			Settings.FIELD_OF_VIEW_.Subscribe(SetFoV, true);

		}

		void OnDestroy()
		{
			Settings.FIELD_OF_VIEW_.OnValueChanged.RemoveListener(SetFoV);
		}

		void SetFoV(float fov)
		{
			CVC.m_Lens.FieldOfView = fov + AddToSettingsFov;
		}
	}
}
