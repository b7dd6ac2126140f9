/*
 * Works a part by pressing a tool point against it. On pick-up it finds the part clone under the
 * manipulator, flushes each vertex-color modifier with that mesh's colors and starts the
 * manipulator on ActivePoint. While a part is held, Update runs every modifier over the mesh with
 * a contact weight from CheckForContact and takes the lowest progress. It shows that progress in a
 * bar and calls OnFinished once all modifiers reach 1. OnFinished and InfoForProgressBar are
 * virtual hooks; the base OnFinished puts the tool down.
 */
using System;
using UnityEngine;
using UserInterface;
using UnityEngine.Events;
using EPOOutline;
using Workspaces;
using Controllers;
using I2.Loc;

namespace CyriLin
{
public class PushTowards : Tool
{
    public MoveAndRotate mManipulator;
    public Transform ActivePoint;
    public float MaxDist = 0.1f;
    public ModifyVertexColors[] ModifyVC = new ModifyVertexColors[] { new ModifyVertexColors() };
    public GameObject mEffectsOnUseObject;
    private InteractivePartClone client;
    private float delayToDisableEffect = 0.2f;
    private float lastFrameProgress;
    private float timeToDisableEffect;
    protected override void Awake()
    {
        // Returns before base.Awake, so a misconfigured tool registers no listeners or use
        // function.
        if(mManipulator == null || ActivePoint == null)
        {
            Debug.LogError(String.Format("{0} doesn't have dependancies!", name));
            enabled = false;
            return;
        }
        base.Awake();
        OnPickUpEvent.AddListener(OnPickUp);
        OnPutDownEvent.AddListener(OnPutDown);
        FuncsOnUse.Add(Use);
    }

    void OnPickUp()
    {
        client = mManipulator.GetComponentInChildren<InteractivePartClone>();
        // Without a part under the manipulator the tool is put straight back down.
        if (client == null)
        {
            Debug.LogError(String.Format("Picked up {0} without a part to use it on?", name));
            PutDown();
            return;
        }

        foreach(ModifyVertexColors m in ModifyVC)
        {
            m.Flush(client.InteractMFilter.mesh.colors32);
        }
        mManipulator.Init(ActivePoint);
    }

    void OnPutDown()
    {
        mManipulator.Deinit();
        client = null;
        if (mEffectsOnUseObject)
            mEffectsOnUseObject.SetActive(false);
    }

    void Update()
    {
        if (client != null)
        {
            Mesh m = client.InteractMFilter.mesh;
            Transform t = client.transform; // since we are matching the transform, we ALWAYS patch the same mesh!
            InfoOnPart i = client.mInfo;

            var checkFunc = (Func<Vector3, Vector3, float>)CheckForContact;

            // Starts at 1 and keeps the minimum, so completion needs every modifier at 1; with an
            // empty ModifyVC array it finishes at once.
            var value = 1f;
            foreach (ModifyVertexColors m2 in ModifyVC)
            {
                var v = m2.Modify(m, t, checkFunc);
                if (v < value)
                    value = v;

            }

            if (value == 1f)
            {
                OnFinished(i, m);
            }
            // The bar stays visible only while this tool is in hand.
            ManageEvents.ShowProgressBar.Invoke(value, InfoForProgressBar(), () => IN_HAND_TOOL == this);

            if (mEffectsOnUseObject)
            {
                if (lastFrameProgress != value)
                {
                    // Effects turn on when progress rises and stay on until delayToDisableEffect,
                    // 0.2 s, after the last rise.
                    if (lastFrameProgress < value)
                    {
                        mEffectsOnUseObject.SetActive(true);
                        timeToDisableEffect = Time.timeSinceLevelLoad + delayToDisableEffect;
                    }

                    lastFrameProgress = value;
                }
                if (Time.timeSinceLevelLoad > timeToDisableEffect)
                {
                    mEffectsOnUseObject.SetActive(false);
                }
            }
        }
    }
    /// <summary>
    /// Every click is reported as handled; the vertex work happens each frame in Update.
    /// </summary>
    bool Use(IClickable target, RaycastHit point)
    {
        return true;
    }

    //Check ActivePoint.forward against the point normal
    float CheckForContact(Vector3 point, Vector3 normal)
    {
        // distFact is 1 at ActivePoint, 0 at MaxDist and negative beyond it; normalFact is
        // positive when the dot product exceeds -0.5. With MaxDist 0.1, a vertex 0.05 away and a
        // normal along ActivePoint.forward, 0.5 times 1.5 gives 0.75.
        float distFact = ((MaxDist - Vector3.Distance(ActivePoint.position, point)) / MaxDist);
        float normalFact = Vector3.Dot(normal, ActivePoint.forward) + 0.5f;

        if (normalFact > 0)
            return distFact * normalFact;
        else
            return 0f;
    }

    protected virtual void OnFinished(InfoOnPart i, Mesh m)
    {
        Debug.Log(String.Format("{0} has finished!", name));
        PutDown();
    }

    protected virtual string InfoForProgressBar()
    {
        return "Push towards";
    }
    public override string InfoOnToolUses => "<sprite index=1> LMB to press, move mouse to manipulate <sprite index=2> to stop working.\n" + $"Using {this.name}.";
    public override LocalizeConfig InfoOnTool => new LocalizeConfig("Workspace/L_WORKSPACE_TOOL_PUSH_TOWARDS_INFO") { localizationParams = { new LocalizationParamsManager.ParamValue { Name = "TOOL_NAME", Value = this.name } } };
}
}
