/*
 * Drives a text display from Update in one of two modes. A countdown ends by hiding the object and
 * invoking a callback; a stopwatch counts up until stopped. The last Start call picks the mode,
 * and PauseTimer freezes either one. A countdown of exactly 3 seconds also plays one tick sound
 * per second and a start sound at zero. StopStopwatch writes the elapsed time into the first
 * shooting game controller, in a fixed order, that reports its game is playing.
 */
using System;
using UnityEngine;
using TMPro;
using Controllers;
using FMODUnity;

/// <summary>
/// can be used as a simple timer to count down, and as stopwatch, as well as special skeet timer
/// </summary>
public class SkeetTimer : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI display = default;
    private string countdownSoundPath = "event:/UI/CountdownSingle";
    private string startGameSoundPath = "event:/UI/StartGame";

    private float remainingTime;
    private float totalTime;
    private Action onEndTimer;
    private bool isCuntingDown;
    private bool isTimerOn;
    private bool isPaused;
    private bool isStartGameCountdown;
    private int tickingTime;
    
    private void Update()
    {
        if (isTimerOn && !isPaused)
        {
            if (isCuntingDown && remainingTime > 0)
            {
                remainingTime -= Time.deltaTime;
                // F0 rounds, so 2.6 s left shows "3".
                display.text = remainingTime.ToString("F0");
                if (isStartGameCountdown)
                {
                    
                    // Starting at 3, the first frame below 3 plays a tick and lowers tickingTime
                    // to 2, and the same happens below 2 and below 1. A frame at or below 0 plays
                    // the start sound and ends the ticking.
                    if (remainingTime <= tickingTime && remainingTime > 0)
                    {
                        RuntimeManager.PlayOneShot(countdownSoundPath);
                        tickingTime--;
                    }
                    else if (remainingTime <= tickingTime)
                    {
                        tickingTime--;
                        isStartGameCountdown = false;
                        RuntimeManager.PlayOneShot(startGameSoundPath);
                    }
                }
                  
            }
            else
            {
                // Reached once the countdown is at or below zero. The timer is switched off before
                // the callback, so a callback that starts the timer again keeps it running.
                if (isCuntingDown)
                {
                    isTimerOn = false;
                    gameObject.SetActive(false);
                    onEndTimer?.Invoke();
                }
                else
                {
                    totalTime += Time.deltaTime;
                    display.text = totalTime.ToString("F");
                }
            }
        }
    }

    public void StartTimer(float time, Action onEnd)
    {
        isTimerOn = true;
        isCuntingDown = true;
        onEndTimer = onEnd;
        remainingTime = time;
        isPaused = false;
        // Only an exact 3-second countdown gets the per-second sounds.
        if (time == 3)
        {
            isStartGameCountdown = true;
            tickingTime = 3;
        }
        else
        {
            isStartGameCountdown = false;
        }

        display.text = remainingTime.ToString("F0");

        gameObject.SetActive(true);
    }

    public void StartStopwatch()
    {
        isTimerOn = true;
        isCuntingDown = false;
        isPaused = false;

        totalTime = 0;
        display.text = totalTime.ToString("F");

        gameObject.SetActive(true);
    }

    public void PauseTimer(bool pause)
    {
        // Pausing is ignored while no timer is running.
        if (!isTimerOn) return;

        isPaused = pause;
    }

    public void StopStopwatch()
    {
        isTimerOn = false;
        
        // Only the first controller found playing receives the time.
        if (TargetShootingGameController.INSTANCE && TargetShootingGameController.INSTANCE.isTargetGamePlaying)
        {
            TargetShootingGameController.INSTANCE.shootingTime = totalTime;
        }
        else if (KillhouseGameController.INSTANCE && KillhouseGameController.INSTANCE.isKillhouseGamePlaying)
        {
            KillhouseGameController.INSTANCE.killhouseTime = totalTime;
        }
        else if (IndoorShootingGameController.INSTANCE && IndoorShootingGameController.INSTANCE.isIndoorShootingPlaying)
        {
            IndoorShootingGameController.INSTANCE.gameTime = totalTime;
        }
    }
}
