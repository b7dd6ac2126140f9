/*
 * Reuses prefab instances. GetObj activates and returns the first inactive tracked instance, or
 * instantiates and tracks a new one when all are active. Callers release an instance by
 * deactivating its GameObject, not by handing it back. The overloads add an OnCreate callback,
 * which also runs on reused instances, parenting that keeps local transforms, or a batch of a
 * given count. SetPooledActive toggles every tracked instance and Clear destroys them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ComponentPool<T> where T : Component
{
    GameObject mPrefab;
    public List<T> Pooled
    {
        get
        {
            // Returns a copy, so callers cannot change the tracked list.
            return new List<T>(pooled);
        }
    }
    List<T> pooled = new List<T>();

    public ComponentPool(GameObject prefab)
    {
        if (prefab == null)
            Debug.LogError("Trying to create a pool prefab == null!");
        if (prefab.GetComponent<T>() == null)
            Debug.LogError(string.Format("Prefab has no: {0} component!", typeof(T)));
        mPrefab = prefab;
    }

    public T GetObj()
    {
        try
        {
            for (int i = 0; i < pooled.Count; i++)
            {
                if (pooled[i].gameObject.activeSelf == false)
                {
                    pooled[i].gameObject.SetActive(true);
                    return pooled[i];
                }
            }
        }
        catch (Exception e)
        {
            // A pooled object destroyed elsewhere throws on access; destroyed entries are then
            // dropped, and surviving instances stay tracked.
            Debug.LogError(string.Format("Failed to get obj from component pool! {0}", e));
            pooled.RemoveAll(p => p == null);
        }

        var instance = GameObject.Instantiate(mPrefab);
        instance.SetActive(true);
        T result = instance.GetComponent<T>();
        pooled.Add(result);
        return result;
    }
    public T GetObj(Action<T> OnCreate)
    {
        var componenet = GetObj();
        OnCreate(componenet);
        return componenet;
    }

    public T GetObj(Transform parent)
    {
        T obj = GetObj();
        // worldPositionStays false keeps the instance's local position, rotation and scale under
        // the new parent.
        obj.transform.SetParent(parent, false);
        return obj;
    }
    public T GetObj(Transform parent, Action<T> OnCreate)
    {
        T obj = GetObj(OnCreate);
        obj.transform.SetParent(parent, false);
        return obj;
    }
    /// <summary>
    /// GetObj activates each instance it hands out, so one batch never returns the same instance
    /// twice; a count of zero or less gives an empty array.
    /// </summary>
    public T[] GetObj(int i)
    {
        List<T> resultList = new List<T>();
        for (int ii = 0; ii < i; ii++)
        {
            resultList.Add(GetObj());
        }
        return resultList.ToArray();
    }
    public T[] GetObj(int i, Transform parent)
    {
        List<T> resultList = new List<T>();
        for (int ii = 0; ii < i; ii++)
        {
            resultList.Add(GetObj());
            resultList[ii].transform.SetParent(parent, false);
        }
        return resultList.ToArray();
    }

    public void Clear()
    {
        foreach (T cmp in pooled)
        {
            GameObject.Destroy(cmp.gameObject);
        }
        pooled.Clear();
    }


    public void SetPooledActive(bool active)
    {
        foreach (T poolObject in pooled)
        {
            poolObject.gameObject.SetActive(active);
        }
    }
}
