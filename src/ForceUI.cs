/*
 * Sizes a UI rect to match the aspect-ratio setting: 0 restores the captured original size, 1
 * forces 16:9 and 2 forces 21:9. The current value is applied at Start, and later changes arrive
 * through a subscription held only while the component is enabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ForceUI : MonoBehaviour
{
    [SerializeField]
    private RectTransform uiCanvas;
    [SerializeField]
    private RectTransform uiToForce;
    [SerializeField]
    private RectMask2D mask;
    private Vector2 originSize;
    private bool originCaptured;


    void OnEnable()
    {
        // Captured on the first enable only, so re-enabling after a forced change keeps the real
        // size as the origin.
        if (!originCaptured)
        {
            originSize = uiToForce.sizeDelta;
            originCaptured = true;
        }
        Settings.FORCE_UI_AR_.Subscribe(ChangeUIAR, false);
    }

    void Start()
    {
        // OnEnable only subscribes, so this applies the current setting once.
        ChangeUIAR(Settings.FORCE_UI_AR);
    }

    void OnDisable()
    {
        Settings.FORCE_UI_AR_.Unsubscribe(ChangeUIAR);
    }

    void ChangeUIAR(int stage)
    {
        switch (stage)
        {
            case 0:
                SetOriginSize();
                break;
            case 1:
                SetAR(16, 9);
                break;
            case 2:
                SetAR(21, 9);
                break;
            default:
                break;
        }
    }

    void SetOriginSize()
    {
        uiToForce.sizeDelta = originSize;
        if (mask != null)
            mask.enabled = false;
    }

    void SetAR(int widthValue, int heightValue)
    {
        Vector2 refSize = uiCanvas.sizeDelta;
        float aspectRatioRef = refSize.x / refSize.y;
        // The float cast avoids integer division, where 16 / 9 would give 1.
        float aspectRatioModified = widthValue / (float)heightValue;
        // A 1920x1080 canvas asked for 16:9 matches, so the original size is kept.
        if (Mathf.Abs(aspectRatioRef - aspectRatioModified) < 0.01f)
        {
            SetOriginSize();
            return;
        }
        // If the canvas is narrower than the target ratio, the current size stays unchanged.
        if (aspectRatioRef < aspectRatioModified)
            return;

        // For a 2560x1080 canvas at 16:9 with an origin x of 0, this gives 2560 - 1920 = 640, so
        // sizeDelta.x becomes -640.
        float outOfRefWidth = (refSize.x - (refSize.y * aspectRatioModified)) + originSize.x;
        Vector2 modifiedSize = uiToForce.sizeDelta;
        modifiedSize.x = -outOfRefWidth;
        uiToForce.sizeDelta = modifiedSize;

        if (mask != null)
            mask.enabled = true;
    }
}
