/*
 * Keeps one instance of a prefab per string key. For a known key, GetObj reactivates the stored
 * instance and reparents it if needed. For a new key it instantiates the prefab and registers it,
 * runs onCreate on that new instance only, then activates and parents it. SetPooledActive toggles
 * every stored instance, and Clear destroys them all and empties the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ComponentDictionary<T> where T : Component
{
    GameObject mPrefab;
    public List<T> Pooled
    {
        get
        {
            // Builds a new list on each read.
            return pooled.Values.ToList();
        }
    }
    Dictionary<string, T> pooled = new Dictionary<string, T>();

    public ComponentDictionary(GameObject prefab)
    {
        if (prefab == null)
            Debug.LogError("Trying to create a pool but passing null prefab to it!");
        mPrefab = prefab;
    }

    public T GetObj(string key, Transform parent, Action<T> onCreate = null)
    {
        if (pooled.ContainsKey(key))
        {
            T p = pooled[key];
            p.gameObject.SetActive(true);
            if (p.transform.parent != parent)
                p.transform.SetParent(parent);
            return p;
        }
        T instance = GameObject.Instantiate(mPrefab).GetComponent<T>();
        pooled.Add(key, instance);
        onCreate?.Invoke(instance);
        instance.gameObject.SetActive(true);
        instance.transform.SetParent(parent);
        return instance;
    }

    public void SetPooledActive(bool active)
    {
        foreach (T component in Pooled)
        {
            component.gameObject.SetActive(active);
        }
    }

    public void Clear()
    {
        foreach (T component in Pooled)
        {
            GameObject.Destroy(component.gameObject);
        }
        pooled.Clear();
    }
}
