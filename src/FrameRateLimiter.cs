/*
 * Copies maxFrameRate into Application.targetFrameRate once each time limitFrameRate is set, then
 * clears the flag.
 */
using UnityEngine;

public class FrameRateLimiter : MonoBehaviour
{
    public bool limitFrameRate;
    public int maxFrameRate = 25;
    private void Update()
    {
        if (limitFrameRate)
        {
            Application.targetFrameRate = maxFrameRate;
            limitFrameRate = false;
        }
    }
}
