/*
 * Keeps a list of behaviours that currently block camera zoom; zoom counts as blocked while the
 * list is not empty. IS_ZOOM_BLOCKED reports false when no instance exists. Requests arrive
 * through the BlockCameraZoom event, and each scene load empties the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class InGameCameraZoomBlock : MonoBehaviour
{
    public static InGameCameraZoomBlock INSTANCE;

    private List<MonoBehaviour> zoomBlock = new List<MonoBehaviour>();

    public static bool IS_ZOOM_BLOCKED { get { return INSTANCE && INSTANCE.IsZoomBlocked; } }
    private bool IsZoomBlocked { get { return zoomBlock.Count > 0; } }

    protected virtual void Awake()
    {
        if (INSTANCE == null) INSTANCE = this;

        ManageEvents.BlockCameraZoom.AddListener(BlockZoom);

        SceneManager.sceneLoaded += (scene, mode) =>
        {
            zoomBlock.Clear();
            Debug.Log("Enable zoom cleared on scene load.");
        };
    }

    void BlockZoom(MonoBehaviour blockedBy, bool block)
    {
        // A null blocker is ignored. Duplicates are never added, so a single unblock from the same
        // behaviour releases it.
        if (blockedBy == null) return;

        if (block)
        {
            if (!zoomBlock.Contains(blockedBy))
                zoomBlock.Add(blockedBy);
        }
        else
        {
            if (zoomBlock.Contains(blockedBy))
                zoomBlock.Remove(blockedBy);
        }
    }
}
