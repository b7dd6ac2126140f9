/*
 * Copies components between GameObjects, either generically through reflection over public fields
 * or with dedicated BoxCollider copiers that set center, contactOffset and size. Each copy is
 * logged. The file also holds a Vector4 addition helper.
 */
using System;
using UnityEngine;

public static class Utility
{
    public static Component CopyComponent(Component original, GameObject destination)
    {
        Debug.Log("Copy component from " + original + " to" + destination);
        // The runtime type is used, so a derived component is recreated as that same derived type.
        Type type = original.GetType();
        var dst = destination.AddComponent(type);
        // GetFields() with no arguments returns only public fields, static ones included;
        // properties and non-public serialized fields are not copied. Reference values are
        // assigned as they are, so both components share the same objects.
        foreach (var field in type.GetFields())
        {
            Debug.Log("Setting value for " + field);
            field.SetValue(dst, field.GetValue(original));
        }
        return dst;
    }
    public static T CopyComponent<T>(T original, GameObject destination) where T : Component
    {
        Debug.Log("Copy component from " + original + " to" + destination);
        Type type = original.GetType();
        var dst = destination.AddComponent(type);
        foreach (var field in type.GetFields())
        {
            Debug.Log("Setting value for " + field);
            field.SetValue(dst, field.GetValue(original));
        }
        // The added component has the same runtime type as original, so the cast back to T
        // succeeds.
        return dst as T;
    }
    /// <summary>
    /// Adds a new BoxCollider to destination and copies values from original onto it.
    /// </summary>
    public static BoxCollider CopyBoxCollider(BoxCollider original, GameObject destination)
    {
        Debug.Log("Copy component from " + original + " to" + destination);
        BoxCollider dst = destination.AddComponent<BoxCollider>();
        dst.center = original.center;
        dst.bounds.SetMinMax(original.bounds.min, original.bounds.max);
        dst.contactOffset = original.contactOffset;
        dst.size = original.size;
        return dst;
    }
    /// <summary>
    /// Overwrites the values of an existing collider; original itself is left unchanged.
    /// </summary>
    public static BoxCollider WriteOverBoxCollider(BoxCollider original, BoxCollider copy)
    {
        Debug.Log("Write over from " + original + " to" + copy);
        copy.center = original.center;
        copy.bounds.SetMinMax(original.bounds.min, original.bounds.max);
        copy.contactOffset = original.contactOffset;
        copy.size = original.size;
        return copy;
    }

    public static Vector4 Add(this Vector4 v, Vector3 add)
    {
        // Adds only x, y and z; w is kept from v.
        return new Vector4(v.x + add.x, v.y + add.y, v.z + add.z, v.w);
    }
}
