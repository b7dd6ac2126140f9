/*
 * Acts as the scene's single source of gun and attachment prefabs. On Awake the first instance
 * claims INSTANCE and fills a static attachment table keyed by each prefab's PortTemplate.
 * TemplGun then registers the AllGuns list, and Template collects part templates from that same
 * list. The static helpers afterwards resolve gun prefabs by damage state and spawn or look up
 * attachments by AtTemplate.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeliveryService : MonoBehaviour
{
    public static DeliveryService INSTANCE;

    [Header("Available Guns and Parts in the Game:")]
    public List<TemplGun> AllGuns;
    public List<Template> TemplatesNotInGunPrefabs;
    [Header("Available Attachments:")]
    public GameObject[] AllAttachmentPrefabs;
    /// <summary>
    /// Being static, it outlives this component and is filled only while empty; Dictionary.Add
    /// throws if two prefabs share a PortTemplate.
    /// </summary>
    private static Dictionary<AtTemplate, GameObject> ATTACHMENT_PREFABS = new Dictionary<AtTemplate, GameObject>();

    private void Awake()
    {
        if (INSTANCE == null)
        {
            INSTANCE = this;
        }
        else
        {
            // A second instance disables itself and returns before any loading, so the first
            // instance's data stays in place.
            Debug.LogError($"{this} instantiated with another DeliveryService in the scene!");
            this.enabled = false;
            return;
        }

        if (ATTACHMENT_PREFABS.Count == 0)
        {
            foreach (var a in AllAttachmentPrefabs)
            {
                var att = a.GetComponent<Attachment>();
                // Prefabs without an Attachment component are skipped silently.
                if (att)
                {
                    ATTACHMENT_PREFABS.Add(att.PortTemplate, a);
                    att.AddToLists();
                }
            }
        }
        TemplGun.LOAD_ALL_GUNS(AllGuns, Attachment.ALL_ATTACHMENTS.Values);
        Template.LOAD_ALL_TEMPLATES(AllGuns, TemplatesNotInGunPrefabs);
    }

    public static GameObject GET_GUN_PREFAB(TemplGun t, ExtraProperty damage = ExtraProperty.NONE)
    {
        return INSTANCE.GetGunPrefab(t, damage);
    }

    /// <summary>
    /// NONE uses the base Prefab; otherwise the first PrefabsDamaged entry with a matching
    /// DamageType wins, and no match logs an error and returns null.
    /// </summary>
    GameObject GetGunPrefab(TemplGun t, ExtraProperty damage = ExtraProperty.NONE)
    {
        GameObject g = null;
        if (damage == ExtraProperty.NONE)
        {
            g = t.Prefab;
        }
        else
        {
            foreach (var dt in t.PrefabsDamaged)
            {
                if (dt.DamageType == damage)
                {
                    g = dt.Prefab;
                    break;
                }
            }
        }
        if (g == null)
        {
            Debug.LogError(string.Format("No prefab for gun template: {0} with special damage: {1}!", t, damage));
        }
        return g;
    }

    /// <summary>
    /// The copy becomes a child of parent at the parent's position and rotation; None or an unknown
    /// template logs an error and returns null.
    /// </summary>
    public static Attachment SPAWN_ATTACHMENT(AtTemplate att, Transform parent)
    {
        if (att == AtTemplate.None)
        {
            Debug.LogError("Trying to spawn None attachment!");
            return null;
        }
        if (ATTACHMENT_PREFABS.ContainsKey(att))
        {
            return Instantiate(ATTACHMENT_PREFABS[att], parent.position, parent.rotation, parent).GetComponent<Attachment>();
        }
        Debug.LogError(string.Format("No such attachment {0} in library!", att));
        return null;
    }

    /// <summary>
    /// Returns the prefab's own component without instantiating it, and returns null without
    /// logging when the template is unknown.
    /// </summary>
    public static Attachment GET_ATTACHMENT_PREFAB(AtTemplate att)
    {
        if (ATTACHMENT_PREFABS.ContainsKey(att))
        {
            return ATTACHMENT_PREFABS[att].GetComponent<Attachment>();
        }
        return null;
    }

}
