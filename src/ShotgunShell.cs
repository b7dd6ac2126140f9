/*
 * Ejects a pair of pooled shotgun shells. Each shell is placed at the local position of the left
 * or right base transform and given the rotation recorded in Awake. Both are then moved under the
 * hit-decals parent and deactivated after hideAfterTime seconds.
 */
using UnityEngine;

public class ShotgunShell : MonoBehaviour
{
    [SerializeField] private GameObject shellPrefab;
    [SerializeField] private Transform baseLeftShell;
    [SerializeField] private Transform baseRightShell;

    /// <summary>
    /// Returns null when no HitDecals instance exists, and SetParent(null) then moves the shells to
    /// the scene root.
    /// </summary>
    private Transform shellParent
    {
        get
        {
            if (Shooting.HitDecals.INSTANCE)
            {
                return Shooting.HitDecals.INSTANCE.DecalsParent;
            }

            return null;
        }
    }

    private GameObjPool shellPool;

    private Quaternion leftStartRot, rightStartRot;

    private void Awake()
    {
        shellPool = new GameObjPool(shellPrefab);
        // The start rotations are captured once, so later changes to the base transforms'
        // rotations are not used.
        rightStartRot = baseRightShell.localRotation;
        leftStartRot = baseLeftShell.localRotation;
    }

    private void Start() {
    }


    /// <summary>
    /// Delay in seconds before both shells are deactivated.
    /// </summary>
    private float hideAfterTime = 5f;

    public void SetShell()
    {
        GameObject lShell = shellPool.GetObj(transform);
        // The pose is applied before reparenting, and SetParent keeps the resulting world pose by
        // default.
        lShell.transform.localPosition = baseLeftShell.localPosition;
        lShell.transform.localRotation = leftStartRot;

        GameObject rShell = shellPool.GetObj(transform);
        rShell.transform.localPosition = baseRightShell.localPosition;
        rShell.transform.localRotation = rightStartRot;

        lShell.transform.SetParent(shellParent);
        rShell.transform.SetParent(shellParent);
        // Each call schedules its own timer, which captures that call's two shells.
        LeanTween.delayedCall(hideAfterTime, () => {
            rShell.SetActive(false);
            lShell.SetActive(false);
        });
    }

}
