/*
 * Drives an exit-confirmation dialog. A caller opens it with ShowExitWindw and passes a callback
 * that gets false when this object is enabled and true when it is disabled, so the caller can hide
 * and restore its own UI. Buttons move between five panels through OpenWindow, which leaves only
 * the requested one active. The feedback choices report to the logging handler, and ExitGame logs
 * before quitting.
 */
using System;
using UnityEngine;
using UserInterface;

public class ExitWindow : MonoBehaviour
{
    public GameObject mainWindow;
    public GameObject windowEnjoying;
    public GameObject windowPositiveFeedback;
    public GameObject windowSendingFeedback;
    public GameObject windowNegativeFeedback;

    Action<bool> enableVisibility;

    /// <summary>
    /// The callback is stored before SetActive(true) so that OnEnable can call it. If this object
    /// is already active, OnEnable does not run and the caller is not told false.
    /// </summary>
    public void ShowExitWindw(Action<bool> visibility)
    {
        OpenWindow(mainWindow);
        enableVisibility = null;
        enableVisibility = visibility;
        gameObject.SetActive(true);
    }

    void OnEnable()
    {
        enableVisibility?.Invoke(false);
    }

    public void ShowEnjoyingWindow()
    {
        OpenWindow(windowEnjoying);
    }

    public void ShowPositiveFeedbackWindow()
    {
        OpenWindow(windowPositiveFeedback);
        Loggly.LogOutputHandler.INSTANCE?.SendExitBtn(true);
    }

    public void ShowSendingFeedbackWindow()
    {
        OpenWindow(windowSendingFeedback);
    }

    public void ShowNegativeFeedbackWindow()
    {
        OpenWindow(windowNegativeFeedback);
        Loggly.LogOutputHandler.INSTANCE?.SendExitBtn(false);
    }

    public void ExitGame()
    {
        Loggly.LogOutputHandler.INSTANCE?.SendExitLog();
        Application.Quit();
    }

    private void Update()
    {
        // Escape disables the whole window from any panel, which runs OnDisable and hands
        // visibility back to the caller.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each panel is compared with the target, so passing null or an object that is not one of the
    /// five hides all of them.
    /// </summary>
    void OpenWindow(GameObject windowToOpen)
    {
        mainWindow.SetActive(mainWindow == windowToOpen);
        windowEnjoying.SetActive(windowEnjoying == windowToOpen);
        windowPositiveFeedback.SetActive(windowPositiveFeedback == windowToOpen);
        windowSendingFeedback.SetActive(windowSendingFeedback == windowToOpen);
        windowNegativeFeedback.SetActive(windowNegativeFeedback == windowToOpen);
    }

    void OnDisable()
    {
        enableVisibility?.Invoke(true);
        // Clearing the callback means a later enable that does not go through ShowExitWindw
        // notifies no one.
        enableVisibility = null;
    }
}
