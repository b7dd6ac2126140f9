using UnityEngine;

namespace Helpers
{
/// <summary>
/// Clones this object when Duplicate is called or Dupli is ticked, placing each new clone one unit
/// further along world X.
/// </summary>
class DEV_Duplicate : MonoBehaviour
{
    public bool Dupli;

    private int moveX;

    public void Duplicate()
    {
        moveX++;
        GameObject.Instantiate(gameObject, transform.position + Vector3.right * moveX, transform.rotation);
    }

    private void Update()
    {
        if (Dupli)
        {
            // Dupli is cleared before duplicating, so one tick makes one copy and the copy does
            // not start out ticked.
            Dupli = false;

            Duplicate();
        }
    }
}
}
