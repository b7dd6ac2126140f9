using RayFire;
using UnityEngine;

/// <summary>
/// One breakable piece of scenery under a DestructionController: the RayFire rigid that shatters
/// when hit, and the whole object that is shown again when the scenery is reset.
/// </summary>
public class DestructionObjectBase : MonoBehaviour
{
    public RayfireRigid rfRigid;

    /// <summary>
    /// Shows or hides the intact object that carries the rigid.
    /// </summary>
    public void ActivateBaseDestructionObject(bool activate)
    {
        if (rfRigid && rfRigid.gameObject.activeSelf != activate)
        {
            rfRigid.gameObject.SetActive(activate);
        }
    }
}
