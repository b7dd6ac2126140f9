/*
 * Shows its GameObject only while the gun's current configuration index is in
 * ConfigurationsToBeEnabled, which defaults to {0}. The gun comes from the inspector or else from
 * the parent ItemGunCase. The listener is removed only in OnDestroy, so it keeps working while the
 * object is inactive and can turn the object back on.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Helpers
{
	class EnableOnConfiguration : MonoBehaviour
	{
		public Gun mGun;
		public List<int> ConfigurationsToBeEnabled = new List<int>() { 0 };

		private void Awake()
		{
			if (mGun == null)
			{
				var ic = GetComponentInParent<ItemGunCase>();
				if (ic)
				{
					mGun = ic.mGun;
				}
			}
			if (mGun == null)
			{
				Debug.LogError(string.Format("{0} doesn't have dependencies!", this));
			}
			Set(mGun.CurrentConfig);
			mGun.ConfigurationChangedEvent.AddListener(Set);
		}

		private void OnDestroy()
		{
			mGun.ConfigurationChangedEvent.RemoveListener(Set);
		}

		public void Set(int i)
		{
			gameObject.SetActive(ConfigurationsToBeEnabled.Contains(i));
		}
	}
}
