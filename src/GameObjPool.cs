/*
 * Reuses instances of a prefab instead of creating new ones, treating an inactive instance as free
 * and an active one as in use, so callers give an object back by deactivating it. The static POOLS
 * map keeps one pool per prefab and is filled through TRY_ADD_POOL, and callers fetch pools from
 * it. Every GetObj overload goes through the parameterless version, which either reactivates a
 * free instance or instantiates and tracks a new one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameObjPool
{
    /// <summary>
    /// Shared by all callers; no entries are removed here.
    /// </summary>
    public static Dictionary<GameObject, GameObjPool> POOLS = new Dictionary<GameObject, GameObjPool>();

    private GameObject mPrefab;
    public List<GameObject> Pooled => pooled;

    private List<GameObject> pooled = new List<GameObject>();

    public GameObjPool(GameObject prefab)
    {
        if (prefab == null)
        {
            Debug.LogError("Trying to create a pool but passing null prefab to it!");
        }
        mPrefab = prefab;
    }

    /// <summary>
    /// Returns the first inactive pooled object after activating it, otherwise a newly instantiated
    /// one.
    /// </summary>
    public GameObject GetObj()
    {
        try
        {
            foreach (var item in pooled)
            {
                if (!item.activeSelf)
                {
                    item.SetActive(true);
                    return item;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError($"Failed to get obj from component pool! {e}");
            pooled.Clear();
        }
        var go = UnityEngine.Object.Instantiate(mPrefab);
        pooled.Add(go);
        go.SetActive(true);
        return go;
    }
    public GameObject GetObj(Transform t, Vector3 pos)
    {
        var obj = GetObj();
        // Passing false to SetParent keeps local values, and pos is then applied as a local
        // position under t.
        obj.transform.SetParent(t, false);
        obj.transform.localPosition = pos;
        return obj;
    }
    public GameObject GetObj(Transform t)
    {
        var obj = GetObj();
        // Default SetParent keeps the object's world position.
        obj.transform.SetParent(t);
        return obj;
    }
    public GameObject[] GetObj(int i)
    {
        var list = new List<GameObject>();
        for (int j = 0; j < i; j++)
        {
            // Each fetched object is already active, so one call never returns the same object
            // twice.
            list.Add(GetObj());
        }
        return list.ToArray();
    }
    public void SetPooledActive(bool active)
    {
        // Passing false frees every pooled object at once.
        foreach (var item in Pooled)
        {
            item.SetActive(active);
        }
    }
    public static void TRY_ADD_POOL(GameObject prefab)
    {
        if (prefab == null)
        {
            Debug.LogError("Trying to pool a null prefab!");
            return;
        }
        if (!POOLS.ContainsKey(prefab))
        {
            POOLS.Add(prefab, new GameObjPool(prefab));
        }
    }
}
