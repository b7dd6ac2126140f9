/*
 * Drives the radio panel: a play/stop toggle, a music volume slider bound to the MUSIC_VOLUME_
 * setting, and a row of station selectors. Every enable resets the state to playing and rebuilds
 * the selector list from a pool created on first use. Selectors report clicks back through
 * SelectRadioStation, which updates each one's highlight.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UserInterface
{
    public class RadioWindow : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI currentStationName;
        [SerializeField] private Image playStopBtn;
        [SerializeField] private Sprite btnStopIcon;
        [SerializeField] private Sprite btnPlayIcon;
        [SerializeField] private Slider musicVolumeSlider;
        [SerializeField] private GameObject stationSelectorPrefab;
        [SerializeField] private Transform stationSelectorsContainer;

        private ComponentPool<RadioStationSelector> stationSelectorsPool;
        private List<RadioStationSelector> stationSelectors = new List<RadioStationSelector>();

        private bool isPlaying;
        private int currentTrack = 0;

        private void OnEnable()
        {
            ShowRadioWindow();
        }

        private void Awake()
        {
            // The slider writes to the setting, and the setting writes back through
            // SetValueWithoutNotify. An update that comes from the setting therefore does not fire
            // onValueChanged and loop back into SetValue.
            musicVolumeSlider.SetValueWithoutNotify(Settings.MUSIC_VOLUME_.GetValue());
            musicVolumeSlider.onValueChanged.AddListener(Settings.MUSIC_VOLUME_.SetValue);
            Settings.MUSIC_VOLUME_.Subscribe(musicVolumeSlider.SetValueWithoutNotify, false);
        }

        private void OnDestroy()
        {
            // Removes the subscription added in Awake, so the setting no longer calls into the
            // destroyed slider.
            Settings.MUSIC_VOLUME_.OnValueChanged.RemoveListener(musicVolumeSlider.SetValueWithoutNotify);
        }


        public void ShowRadioWindow()
        {
            // Each show starts in the playing state, whatever the state was before.
            isPlaying = true;
            UpdatePlayStopBtn();
            if (stationSelectorsPool == null)
            {
                stationSelectorsPool = new ComponentPool<RadioStationSelector>(stationSelectorPrefab);
            }
            // Pooled selectors are set inactive and the list is cleared before two are drawn
            // again, so repeated enables keep the list at exactly two entries.
            stationSelectorsPool.SetPooledActive(false);
            stationSelectors.Clear();
            for (int i = 0; i < 2; i++)
            {
                var selector = stationSelectorsPool.GetObj(stationSelectorsContainer);
                stationSelectors.Add(selector);
                selector.SetStation(this);
            }
        }

        public void PreviousTrack()
        {
            currentTrack--;
        }
        public void NextTrack()
        {
            currentTrack++;
        }

        public void PlayStop()
        {
            isPlaying = !isPlaying;
            UpdatePlayStopBtn();
        }

        private void UpdatePlayStopBtn()
        {
            playStopBtn.sprite = isPlaying ? btnStopIcon : btnPlayIcon;
        }

        public void SelectRadioStation(RadioStationSelector selected)
        {
            for (int i = 0; i < stationSelectors.Count; i++)
            {
                // This is a reference comparison: the passed selector is selected and every other
                // one is deselected; passing a selector that is not in the list deselects them
                // all.
                stationSelectors[i].SetSelected(stationSelectors[i] == selected);
            }
        }

        public void ChangeVolume(float value)
        {
        }
    }
}
