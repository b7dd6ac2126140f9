/*
 * Draws a mark on a WoodBlock by raising vertex colors on its marker mesh around each click. Setup
 * binds the block and a finish callback; on the first call since ResetMarker it also clears the
 * mesh colors and flushes the modifier. Use then runs the modifier with a distance falloff around
 * the hit and shows the returned progress. Once progress passes ProgressToFinish, Use unbinds the
 * block and runs the callback. Update moves the held marker toward the hit point while drawing, or
 * back toward the player's carry hand when no block is bound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UserInterface;
using EPOOutline;
using UnityEngine.Events;

namespace CyriLin
{
public class Marker : HandTool
{
    public float MoveSpeed = 10f;
    public float MaxDist = 0.1f;
    public ModifyVertexColors mMarkerModifier;
    public float ProgressToFinish = 0.95f;
    [SerializeField]
    private float SawDistRemoval = 0.03f;
    private float effectiveDistance = 1f;
    private float toolProgress;

    /// <summary>
    /// Set only by Setup and cleared on finish or reset; CanBeUsed and Update key off it.
    /// </summary>
    public WoodBlock CurrentWB { get; private set; }
    public bool IsFinished { get; private set; }

    private int strokeIndex;

    //Current attached hit properties
    private Vector3 hitPoint;
    private Vector3 hitNormal;

    //Works on this action on finish
    private Action onToolFinishedJob;

    //Prevent unexpected reset
    private bool isSetup;
    protected override void Awake()
    {
        base.Awake();
        FuncsOnUse.Add(Use);
        OnPickUpEvent.AddListener(() => mRenderer.enabled = false);
        
    }

    public override void PutDown()
    {
        mRenderer.enabled = true;
        base.PutDown();
    }

    public override bool CanBeUsed()
    {
        return CurrentWB != null;
    }

    protected override void Update()
    {
        if (IN_HAND_TOOL == this) //<-- because every tool has a reference to handmarker, but only the one in hand updates on target
        {
            if (isInUse && CurrentWB)
            {
                // Follows the latest hit point at MoveSpeed units per second; with 10 and a 0.02 s
                // frame the marker moves at most 0.2 units.
                transform.position = Vector3.MoveTowards(transform.position, hitPoint, MoveSpeed * Time.deltaTime);
            }
            else if (!isInUse && CurrentWB)
			{
                StopToolSound();
            }
            else
            {
                transform.position = Vector3.MoveTowards(transform.position, Player.INSTANCE.mCarryHand.position, MoveSpeed * Time.deltaTime);
            }
        }
        // Runs after the isInUse reads above because HandTool.Update clears the flag.
        base.Update();
    }

    //On use try to mark
    private bool Use(IClickable target, RaycastHit hit)
    {
        if(DEBUG)
            Debug.Log(String.Format("Trying to mark {0} vs {1}", target, CurrentWB));
        // Stored before Modify because CheckDistAndNormal measures every vertex from hitPoint.
        hitPoint = hit.point;
        hitNormal = hit.normal;
        WoodBlock w = target as WoodBlock;
        if (w)
        {
            StartToolSound(WorkshopSounds.woodworkingMarker);
            mMarkerModifier.TargetLevel = 255;
            toolProgress = mMarkerModifier.Modify(w.MarkerMarkMF.mesh, 
            w.MarkerMarkMF.transform, CheckDistAndNormal);
            ManageEvents.ShowProgressIcon.Invoke(toolProgress, "markWood");
            // With the default 0.95, a progress of 0.96 finishes the block; CurrentWB becomes
            // null, so CanBeUsed returns false afterwards.
            if (toolProgress > ProgressToFinish)
            {
                CurrentWB = null;

                onToolFinishedJob?.Invoke();
                StopToolSound();
            }
            if(DEBUG) Debug.Log(toolProgress);
            return true;
        }
        return false;
    }
    private float CheckDist(Vector3 point, Vector3 normal)
    {
        return MaxDist - Vector3.Distance(hitPoint, point) / MaxDist;
    }

    /// <summary>
    /// Gives a weight only within SawDistRemoval of hitPoint by flat distance, growing as the
    /// vertex gets nearer: with 0.03 and a vertex 0.01 away the weight is 3.
    /// </summary>
    private float CheckNearSaw(Vector3 point, Vector3 normal)
    {
        float dist = point.FlatDistance(hitPoint);
        if (dist < SawDistRemoval)
        {
            return SawDistRemoval / dist;
        }
        return 0f;
    }

    /// <summary>
    /// Each vertex gets a weight equal to the square root of one minus its distance over MaxDist.
    /// normalFact is fixed at 1, so the normal has no effect. With MaxDist 0.1 and a vertex 0.075
    /// away, sqrt(0.25) gives 0.5. Beyond MaxDist the argument is negative: Mathf.Sqrt yields NaN,
    /// the &gt; 0 test fails and 0 is returned.
    /// </summary>
    private float CheckDistAndNormal(Vector3 point, Vector3 normal)
    {
        float dist = Vector3.Distance(hitPoint, point);
        float distVal = MaxDist;
        var distEaseOutSine = Mathf.Sqrt(1 - dist / distVal);

        var normalFact = 1f;

        if (normalFact > 0f && distEaseOutSine > 0)
        {
           return distEaseOutSine * (0.5f + 0.5f * normalFact);
        }
        else
        {
            return 0f;
        }
    }

    public void ClearNearSaw(Vector3 sawPoint, WoodBlock b)
    {
        // Overwrites hitPoint because CheckNearSaw measures from it; the earlier value is not
        // restored afterwards.
        hitPoint = sawPoint;

        mMarkerModifier.Modify(b.MarkerMarkMF.mesh, b.MarkerMarkMF.transform, CheckNearSaw);
    }
    public void Setup(WoodBlock w, Action onFinished)
    {
        Debug.Log(String.Format("{0}: Setup. Ver count: {1}.", this, w.MarkerMarkMF.mesh.vertexCount));
        CurrentWB = w;
        // The reset of progress and colors runs only once per ResetMarker, so repeated Setup calls
        // keep earlier marks while still rebinding the block and callback.
        if (!isSetup)
        {
            isSetup = true;
            strokeIndex = 0;
            toolProgress = 0;
            // A new array holds default colors for every vertex, so the mesh and the modifier
            // start from the same blank state.
            Color32[] mesh_colors32 = new Color32[w.MarkerMarkMF.mesh.vertexCount];
            w.MarkerMarkMF.mesh.colors32 = mesh_colors32;
            mMarkerModifier.Flush(mesh_colors32);
        }
        onToolFinishedJob = onFinished;
    }

    public void FlushMarker(WoodBlock block)
    {
        // Does nothing while a setup is active, so marks in progress survive.
        if(!isSetup)
        {
            Color32[] mesh_colors32 = new Color32[block.MarkerMarkMF.mesh.vertexCount];
            block.MarkerMarkMF.mesh.colors32 = mesh_colors32;
            mMarkerModifier.Flush(mesh_colors32);
        }
    }
    public override void ResetTool()
    {
        // Keeps isSetup, so a following Setup does not clear existing marks; ResetMarker is the
        // full reset.
        CurrentWB = null;
        BlockTool(true);
    }

    public void ResetMarker()
    {
        ResetTool();
        isSetup = false;
    }
    //+*+*+*+*+*+*+ PUBLIC METHODS +*+*+*+*+*+*+
    public bool ToolWorkFinished()
    {
        // Same threshold as the finish test in Use.
        return toolProgress > ProgressToFinish;
    }

    protected override NavigationRequest NavigationOnPlayerPicked()
    {
        var keys = new List<KeyDisplayData>
        {
            KeyDisplayData.PUT_DOWN,
            KeyDisplayData.HINT,
            KeyDisplayData.MANIPULATE_HOR,
            KeyDisplayData.MANIPULATE_VERT,
            KeyDisplayData.WORK
        };

        return new NavigationRequest(() => IN_HAND_TOOL == this, keys, 3000);
    }

}
}
