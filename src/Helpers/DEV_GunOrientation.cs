/*
 * Draws editor gizmos for checking a gun's orientation. It draws a one-unit line along the
 * muzzle's forward direction with a dot at the muzzle, plus this object's right, up and forward
 * axes in red, green and blue, each turned by the Dir Euler rotation.
 */
using UnityEngine;

namespace Helpers
{
public class DEV_GunOrientation : MonoBehaviour
{
    public Transform Muzzle;
    public Vector3 Dir;

    private float lineLength = 0.5f;
    private float sphereSize = 0.01f;

    void OnDrawGizmos()
    {
        if (Muzzle)
        {
            // Dir is applied as a world-space rotation to axes that are already in world space, so
            // it tilts them on top of this object's own rotation.
            Quaternion r = Quaternion.Euler(Dir);

            Gizmos.DrawLine(Muzzle.transform.position, Muzzle.transform.position + Muzzle.forward);
            Gizmos.DrawSphere(Muzzle.transform.position, sphereSize);


            Gizmos.color = Color.red;
            Gizmos.DrawLine(transform.position, transform.position + r * transform.right * lineLength);

            Gizmos.color = Color.green;
            Gizmos.DrawLine(transform.position, transform.position + r * transform.up * lineLength);

            Gizmos.color = Color.blue;
            Gizmos.DrawLine(transform.position, transform.position + r * transform.forward * lineLength);

        }
    }
}
}
