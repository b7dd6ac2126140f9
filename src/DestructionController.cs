/*
 * Gathers the destruction scripts on destructionObjectParent's children in Awake and activates
 * each base object in Start. After that, callers can reset the intact objects or show and hide
 * every object together with the shared fragments parent.
 */
using System.Collections.Generic;
using RayFire;
using UnityEngine;

public class DestructionController : MonoBehaviour
{
    public Transform destructionObjectParent;

    public GameObject destructionObjectFragmentsParent;

    private List<DestructionObjectBase> destructionObjects = new List<DestructionObjectBase>();

    private void Awake()
    {
        // Only direct children are scanned. A child without a DestructionObjectBase is logged and
        // left out of every later call.
        for (int i = 0; i < destructionObjectParent.childCount; i++)
        {
            DestructionObjectBase destructionObject = destructionObjectParent.GetChild(i).GetComponent<DestructionObjectBase>();
            if (destructionObject) 
            {
                destructionObjects.Add(destructionObject);
            }
            else 
            {
                Debug.LogError("Missing Destruction script for " + destructionObjectParent.GetChild(i).name);
            }
        }
    }

    private void Start()
    {
        destructionObjects.ForEach((obj) =>
        {
            obj.ActivateBaseDestructionObject(true);
        });
    }

    public void ResetDestructionObjects()
    {
        foreach (DestructionObjectBase obj in destructionObjects)
        {
            // Only objects that have a RayFire rigid with an active GameObject are reset and
            // reactivated. All others are skipped.
            if (obj.rfRigid && obj.rfRigid.gameObject.activeSelf)
            {
                obj.rfRigid.ResetRigid();

                obj.ActivateBaseDestructionObject(true);
            }
        }
    }

    public void SetActiveDestructionObjects(bool enable)
    {
        foreach (DestructionObjectBase obj  in destructionObjects)
        {
            // SetActive is skipped when the object is already in the requested state.
            if (obj.gameObject.activeSelf != enable)
            {
                obj.gameObject.SetActive(enable);
            }
        }
        // The fragments parent is toggled on every call, whatever state the objects were in.
        destructionObjectFragmentsParent.SetActive(enable);
    }
}
