/*
 * Shows this object's children only while the current quest's gun uses mTemplate. It listens for
 * quest changes until destroyed and hides the children when the quest is null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Helpers
{
class PresentPartsOfGun : MonoBehaviour
{
    public TemplGun mTemplate;

    private List<GameObject> children = new List<GameObject>();

    private void Awake()
    {
        ManageEvents.QuestChangedEvent.AddListener(OnQuestChanged);

        // Children are collected once here, so children added later are never toggled.
        foreach(Transform child in transform)
        {
            children.Add(child.gameObject);
        }
    }

    private void OnDestroy()
    {
        ManageEvents.QuestChangedEvent.RemoveListener(OnQuestChanged);
    }

    /// <summary>
    /// Nothing sets the children at start, so they keep their scene state until the first quest
    /// change.
    /// </summary>
    private void OnQuestChanged(Quest q)
    {
        if(q == null)
        {
            EnableChildren(false);
        }
        else
        {
            EnableChildren(q.mGun.mTemplate == mTemplate);
        }
    }

    private void EnableChildren(bool enabled)
    {
        foreach(GameObject child in children)
        {
            child.SetActive(enabled);
        }
    }
}
}
