/*
 * Sits on each mesh of a Part and turns cursor and grab input on that mesh into calls on the
 * owning Part, or, when the mesh lies under a Container, into the player picking up that
 * container. Awake caches the mesh, renderer, collider and Outlinable, and the other methods use
 * these cached references, so Awake must run before they are called. Highlight tints the material
 * and toggles the outline, and the Mimic and Override methods let other code copy a pose or swap
 * the mesh at runtime.
 */
using Cinemachine;
using EPOOutline;
using Helpers;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Collider), typeof(Renderer), typeof(Outlinable))]
public class MeshOfPart : MonoBehaviour, IClickable, IGrabPartTarget
{
    public Part mPart;

    public bool ENABLE_OUTLINE = true;
    private InfoOnPart info;
    public InfoOnPart mInfo
    {
        get
        {
            // The owning part's info wins whenever mPart is set; the stored field is only read for
            // meshes with no part.
            if (mPart) return mPart.mInfo;
            return info;
        }
        set
        {
            info = null;
            info = value;
        }
    }
    public Color TEST;
    public bool DEBUG;
    public Guns.Module mModule { get; set; } //specificky pro Scanning, modul na kterem se ma pristi cast objevit
    public Mesh mSharedMesh { get; private set; }
    public Renderer mRenderer { get; private set; }
    public Collider mCollider { get; private set; }
    public Outlinable mOutlinable { get; private set; }
    private Container mContainer
    {
        // Found only through the collider's attached Rigidbody, so this is null when the collider
        // has no Rigidbody, even if a Container sits higher up the hierarchy.
        get
        {
            Container container = null;
            if (mCollider.attachedRigidbody != null)
            {
                container = mCollider.attachedRigidbody.GetComponent<Container>();
            }
            return container;
        }
    }
    private void Awake()
    {
        // A MeshFilter is preferred; a SkinnedMeshRenderer is only consulted when none exists, and
        // with neither the cached mesh stays null.
        MeshFilter mf = GetComponent<MeshFilter>();
        if (mf == null)
        {
            SkinnedMeshRenderer smr = GetComponent<SkinnedMeshRenderer>();
            if (smr)
            {
                mSharedMesh = smr.sharedMesh;
            }
            else
            {
                Debug.LogError(string.Format("{0} doesn't have either a MeshFilter or SkinnedMeshRenderer!", this));
            }
        }
        else
        {
            mSharedMesh = mf.sharedMesh;
        }
        mOutlinable = GetComponent<Outlinable>();
        mRenderer = GetComponent<Renderer>();
        mCollider = GetComponent<Collider>();
    }
    private void Update()
    {
    }
    public void Highlight(bool highlight, Outlinable.OutlineType outlineType, bool allowOutline = true)
    {
        if (!ENABLE_OUTLINE) return;
        if (highlight)
        {
            mOutlinable.SetOutlineType(outlineType);
            // Renderer.material gives this renderer its own material instance, so the tint affects
            // only this mesh.
            mRenderer.material.color = OutlineColors.GET_COLOR(outlineType);
            mOutlinable.enabled = allowOutline;
        }
        else
        {
            mRenderer.material.color = Color.white;
            mOutlinable.enabled = false;
        }
    }
    public bool OnClick()
    {
        // Unlike mContainer, this searches every parent, so a Container with no Rigidbody link
        // still takes the click.
        Container container = GetComponentInParent<Container>();
        if (container)
        {
            return Player.INSTANCE.PickItem(container);
        }
        else if (mPart)
        {
            if (mPart.enabled)
            {
                return mPart.OnClick();
            }
            else
            {
                return mPart.OnClick();
            }
        }
        return false;
    }
    public bool OnScan(bool cursorPointing = true)
    {
        // The module is notified on every scan, before and regardless of whether the part itself
        // is enabled.
        if (mModule != null)
        {
            mModule.OnPartScanned();
        }
        return mPart && mPart.enabled && mPart.OnScan(cursorPointing);
    }
    public bool OnPress(int id)
    {
        if (mContainer != null && mPart && mPart.enabled) //aby se nemohl meshOfPart zvednout bez odstraneni
        {
            return false;
        }
        if (mPart)
        {
            return mPart.OnPress(id);
        }
        return false;
    }
    public bool OnGrab()
    {
        // Grabbing never reports success: false is returned in every case, and the call is only
        // forwarded when the part is outside a container and enabled.
        if (mContainer != null)
        {
            return false;
        }
        if (mPart && mPart.enabled)
        {
            mPart.OnGrab();
        }
        return false;
    }
    public void OnGrabEnded(Part partHeld)
    {
        if (Quest.CURRENT_PHASE == Phase.Assembly)
        {
            // Only a part whose parent is this mesh's part is offered to the assembly table, and
            // only during the Assembly phase.
            if (partHeld.ParentPart == mPart)
            {
                Workspaces.AssemblyTable.INSTANCE.TryAssemble(partHeld);
            }
        }
    }

    public void Mimic(MeshOfPart m)
    {
        transform.position = m.transform.position;
        transform.rotation = m.transform.rotation;
    }
    /// <summary>
    /// Each array must hold at least three values; the rotation's are Euler angles.
    /// </summary>
    public void Mimic(float[] pos, float[] rot)
    {
        transform.position = new Vector3(pos[0], pos[1], pos[2]);
        transform.rotation = Quaternion.Euler(rot[0], rot[1], rot[2]);
    }

    public void OverrideMesh(Mesh m)
    {
        Debug.Log($"Override mesh on: {this} to: {m}.");
        // The cached mesh is replaced even when neither mesh component exists and only the error
        // is logged.
        mSharedMesh = m;
        MeshFilter mf = GetComponent<MeshFilter>();
        if (mf == null)
        {
            SkinnedMeshRenderer smr = GetComponent<SkinnedMeshRenderer>();
            if (smr)
            {
                smr.sharedMesh = m;
            }
            else
            {
                Debug.LogError(string.Format("{0} doesn't have either a MeshFilter or SkinnedMeshRenderer!", this));
            }
        }
        else
        {
            mf.sharedMesh = m;
        }
    }
    public void OverrideOutlineLayer(int layer = 0)
    {
        mOutlinable.Layer = layer;
    }
}
