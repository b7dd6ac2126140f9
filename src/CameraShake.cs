/*
 * Applies a short camera shake as a position offset built from Perlin noise, scaled by a kick
 * vector and an ease curve, and takes the offset back off when the shake ends. The first instance
 * becomes the shared INSTANCE and later ones disable themselves. Shake undoes any offset still
 * applied and restarts the countdown. LateUpdate moves the camera only by the change in offset
 * since the last frame, so other movement of the camera is kept.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour {
    public static CameraShake INSTANCE;

    [Header("Shake Properties")]
    public float shakeSpeedMultiplier = 1;
    public float shakeKickMultiplier = 1;

    [HideInInspector]
    public AnimationCurve shakeCurve = AnimationCurve.EaseInOut(0, 1f, 1f, 0);

    private float shakeSpeed = 10;
    private float duration = 0.1f;
    private Camera shakeCamera;

    private float time;
    private Vector3 shakeKick;

    private Vector3 lastPos;
    private Vector3 nextPos;

    void Awake() {
        if (INSTANCE != null) {
            enabled = false;
            return;
        }

        INSTANCE = this;
        shakeCamera = GetComponent<Camera>();
    }

    public void Shake(float speed, Vector3 kick) {
        // For example, speed 1 with multipliers of 1 gives a noise speed of 10.
        shakeSpeed = speed * 10 * shakeSpeedMultiplier;
        shakeKick = kick * shakeKickMultiplier;

        ResetCam();
        // Each shake lasts duration seconds, 0.1 by default.
        time = duration;
    }

    void LateUpdate() {
        if (time > 0) {
            time -= Time.deltaTime;

            if (time > 0) {
                // Transform is first on purpose, so that rotation don't interfere in result shakekick
                nextPos = ((Mathf.PerlinNoise(time * shakeSpeed, time * shakeSpeed * 2) / 2) - 0.25f) * shakeKick.x * transform.right *
                          shakeCurve.Evaluate(1 - (time / duration)) +
                          ((Mathf.PerlinNoise(time * shakeSpeed * 2, time * shakeSpeed) / 2) - 0.25f) * shakeKick.y * transform.up *
                          shakeCurve.Evaluate(1 - (time / duration));

                // Only the change is applied, so lastPos always holds the total offset that
                // ResetCam has to undo. Each noise term maps Perlin output of about 0..1 to about
                // −0.25..0.25. The EaseInOut curve runs from 1 at the start to 0 at the end, so
                // halfway through (time 0.05 of 0.1) the offset is scaled by 0.5.
                shakeCamera.transform.Translate(nextPos - lastPos);
                lastPos = nextPos;
            }
            else {
                ResetCam();
            }

        }
    }

    void ResetCam() {
        shakeCamera.transform.Translate(-lastPos);

        lastPos = nextPos = Vector3.zero;
    }
}
