/*
 * Fills the window with one pooled selector per location, each given the load callback, then shows
 * the window. Enabling the window turns off pins and requests navigation with a cancel key that
 * lasts while the window is active. Disabling it reports that the user left the table for the
 * current quest and turns the pins back on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using I2.Loc;
using Cinemachine;
using TMPro;

namespace UserInterface
{
    public class LocationSelectionWindow : MonoBehaviour
    {
        [SerializeField] private GameObject locationSelectorPrefab;
        [SerializeField] private Transform locationSelectorsParent;

        private ComponentPool<LocationSelector> selectorsPool;

        public void ShowLocalizationSelection(List<LocationLoadingData> locationsData, System.Action<LocationScene> loadLocation)
        {
            if (selectorsPool == null)
                selectorsPool = new ComponentPool<LocationSelector>(locationSelectorPrefab);
            // Hides the selectors of an earlier call before refilling.
            selectorsPool.SetPooledActive(false);

            for (int i = 0; i < locationsData.Count; i++)
            {
                selectorsPool.GetObj(locationSelectorsParent).SetSelector(locationsData[i], loadLocation);
            }

            // Activation comes last, so OnEnable runs with the selectors already set.
            gameObject.SetActive(true);
        }

        private void OnEnable()
        {
            ManageEvents.EnablePins.Invoke(false);
            RequestNavigation();
        }

        void RequestNavigation()
        {
            NavigationRequest navRequest = new NavigationRequest();
            // The navigation request ends once this window is inactive.
            navRequest.KeepAlive = () => { return gameObject.activeSelf; };
            navRequest.Priority = 2100;
            navRequest.KeyDescriptions.Add(KeyDisplayData.CANCEL);
            ManageEvents.RequestNavigation.Invoke(navRequest);
        }

        private void OnDisable()
        {
            ManageEvents.OnUserLeftTable.Invoke(Quest.CURRENT_QUEST);
            ManageEvents.EnablePins.Invoke(true);
        }
    }


}
