/*
 * Manages one gun built from parts: which parts make up the active configuration, which must be
 * disassembled, dumped, replaced or procured for its quest, which attachment ports it exposes, and
 * how far each work phase has progressed. Awake copies the serialized part list into
 * FullConfiguration and builds a template-to-part lookup. SetToConfiguration later rebuilds
 * Configuration and Ports from that full list and applies a configuration's mesh swaps and
 * removals. GunAsessDisassembly, SetPartsQuality and RestoreGunConfig fill NeedToDumpParts and
 * NeedToReplaceParts, and ReplacePartTemplate consumes queued replacements. Whenever a part's
 * template is swapped, the lookup is re-keyed so later template queries still find it. Most
 * quest-dependent members read mQuest, so it must be assigned before they run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cinemachine;
using Controllers;
using UnityEngine;
using Object = UnityEngine.Object;


//**THIS IS BASIS FOR GUN
public class Gun : MonoBehaviour
{
    [Header("Any manual assignments should be done in template: TemplGun!")] 
    public TemplGun mTemplate;

    [Header("All these values should be generated when creating gun from prefab!")] 
    public Part mRootPart;

    /// <summary>
    /// Static registry of live guns. Start adds this gun, and RemoveAndDestroy and OnDestroy take
    /// it out; the Contains checks keep each gun listed at most once.
    /// </summary>
    public static List<Gun> ACTIVE_GUNS = new List<Gun>();
    
    /// <summary>
    /// Parts currently in the gun. SetToConfiguration and ResetToConfiguration rebuild it from
    /// FullConfiguration, then drop the parts the chosen configuration removes, so it is always a
    /// subset of the full list.
    /// </summary>
    public List<Part> Configuration = new List<Part>();
    public List<Port> Ports = new List<Port>();
    /// <summary>
    /// -1 until set. SetSubconfig only fills it while it is still -1, and SetToConfiguration
    /// overwrites it with the configuration ID. It also selects the iron-sights camera set in
    /// UpdateCVCams.
    /// </summary>
    public int Subconfig = -1;
    /// <summary>
    /// Invoked at the end of every SetToConfiguration pass with the new Subconfig ID.
    /// </summary>
    public ManageEvents.IntEvent ConfigurationChangedEvent = new ManageEvents.IntEvent();
    
    /// <summary>
    /// Parts to take off the gun for the target configuration. GunAsessDisassembly and
    /// RestoreGunConfig clear and refill it, and ConfigurationDumpingProgress measures against it.
    /// </summary>
    [NonSerialized]public List<Part> NeedToDumpParts = new List<Part>();
    /// <summary>
    /// Rebuilt from scratch by SetNeedToProcure: every configured part that is not good or has been
    /// removed.
    /// </summary>
    [NonSerialized]public List<Part> NeedToProcureParts = new List<Part>();

    [NonSerialized] public List<Damage> DamagedParts = new List<Damage>();

    /// <summary>
    /// Template-to-part lookup built in Awake from the serialized Configuration. Entries are
    /// re-keyed when a part takes a swapped template, and are not deleted when a configuration
    /// removes a part, so a lookup can return a part that is no longer in Configuration.
    /// </summary>
    [NonSerialized] private Dictionary<Template, Part> configTemplateToPart = new Dictionary<Template, Part>();
    /// <summary>
    /// Replacement rules still waiting to be applied, each keyed to the part it affects.
    /// ReplacePartTemplate(ReplacePartMesh) applies a rule and removes its entry.
    /// </summary>
    [NonSerialized] public Dictionary<TemplGun.ReplacePartMesh, Part> NeedToReplaceParts = new Dictionary<TemplGun.ReplacePartMesh, Part>();

    /// <summary>
    /// One status per operation listed in the template, kept in template order; PerformTest only
    /// accepts the first untested entry, so the tests must be done in this order.
    /// </summary>
    [NonSerialized] public List<TestStatus> Testing = new List<TestStatus>();

    public IronSightsCVCam.IronSightsConfig IronSightsCVCams;
    /// <summary>
    /// Parts picked by SettingTestParts for each test kind. When several configured parts match a
    /// test's templates, the last one in Configuration is kept.
    /// </summary>
    private Part TestReload;
    private Part TestFire;
    private Part TestSelector;
    private Part TestCock;
    private Part TestSafety;
    /// <summary>
    /// Read-only view of the actions SettingTestParts builds, one per test part that was found.
    /// </summary>
    public List<Gun.PartToTestAction> PartsWithTestActions => partsWithTestActions;

    private List<Gun.PartToTestAction> partsWithTestActions = new List<Gun.PartToTestAction>();
    /// <summary>
    /// Baseline for ProcurementProgress: -1 after each SetToConfiguration, then set to the
    /// remaining step count on the first progress call.
    /// </summary>
    int DEV_ProcurementDifference = -1;
    /// <summary>
    /// Snapshot of every part the gun was built with, taken in Awake. Configuration is rebuilt from
    /// it, and SetPartsDisassembly and ConfigMissingParts walk it.
    /// </summary>
    private List<Part> FullConfiguration { get; set; }
    public int CurrentConfig { get; private set; }
    public Quest mQuest { get; set; }
    public Controllers.GunAnimator mAnimCtrl { get; private set; }
    /// <summary>
    /// Reads straight from the animator, so it needs the GunAnimator found in Awake.
    /// </summary>
    public FireMode mFireMode => mAnimCtrl.mFireMode;
    public string GunName => mRootPart ? mRootPart.mTemplate.GunName : "";
    /// <summary>
    /// Recomputed after each port attachment change to the first optics attachment in port order,
    /// or null when there is none.
    /// </summary>
    public Attachment Optics { get; set; }
    public Workspaces.GunworkWorkspace CurrentWorkspace { get; set; }
    /// <summary>
    /// Configuration the player is converting to. ReplacePart, PartsRequiredForConfig and
    /// RestoreGunConfig read their replacement and removal rules from it.
    /// </summary>
    public TemplGun.ConfigForGun SubconfigToSwapTo { get; set; }
    public System.Action OnDestroyAction { get; set; }
    /// <summary>
    /// Runs before Start and before any configuration change, so FullConfiguration and the lookup
    /// describe the gun as built. Dictionary.Add throws if two configured parts share a template.
    /// </summary>
    private void Awake()
    {
        FullConfiguration = new List<Part>(Configuration);
        configTemplateToPart.Clear();
        foreach (Part p in Configuration)
        {
            configTemplateToPart.Add(p.mTemplate, p);
        }

        ManageEvents.PartInspectedEvent.AddListener(OnPartInspected);
        
        // The animator sits on the root part's mesh and gets a back-reference to this gun. Without
        // it the error is logged, and every member that reads mAnimCtrl depends on it.
        mAnimCtrl = mRootPart.mMesh.GetComponent<GunAnimator>();
        if (mAnimCtrl)
            mAnimCtrl.mGun = this;
        else
            Debug.LogError(string.Format("{0} doesn't have Gun Animator component!", this));
    }


    /// <summary>
    /// Paired with OnDisable, so a frozen or inactive gun stops reacting to port changes.
    /// </summary>
    private void OnEnable()
    {
        ManageEvents.PortAttachmentChangedEvent.AddListener(OnAttachmentChanged);
    }
    /// <summary>
    /// Creates the test statuses without a save. RestoreDataFromSave later reuses them, because
    /// SetGunTesting only creates statuses while the list is empty.
    /// </summary>
    void Start()
    {
        if (!ACTIVE_GUNS.Contains(this))
            ACTIVE_GUNS.Add(this);
        SetGunTesting();
    }

    /// <summary>
    /// When aimed with optics, the optic's camera priority is raised to 300; otherwise the
    /// iron-sights set for Subconfig is updated. When not aimed, the iron sights are updated with
    /// -1 and the optic's priority drops to 0.
    /// </summary>
    public void UpdateCVCams(bool isAimed)
    {
        if (isAimed)
        {
            if (Optics)
            {
                Optics.CVCam.Priority = 300;
            }
            else
            {
                IronSightsCVCams.Update(Subconfig);
            }

        }
        else
        {
            IronSightsCVCams.Update(-1);
            if (Optics)
            {
                Optics.CVCam.Priority = 0;
            }
        }
    }

    /// <summary>
    /// Only the first quest to call this sets the index; later calls are ignored while Subconfig is
    /// no longer -1.
    /// </summary>
    public void SetSubconfig(Quest quest)
    {
        if (Subconfig == -1)
            Subconfig = quest.SubConfigIndex;
    }


    /// <summary>
    /// GetComponentsInChildren skips inactive objects by default, so renderers under disabled parts
    /// keep their current mode.
    /// </summary>
    public void SetShadowCasting(bool setTo)
    {
        foreach (Renderer r in this.GetComponentsInChildren<Renderer>())
        {
            r.shadowCastingMode = setTo ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
        }
    }
    public void Focus(float time)
    {
        // The zoom value comes from the gun template's animation data; the root part carries out
        // the focus.
        mRootPart.Focus(time, false, mTemplate.GunAnimationData.PutDownZoom);
    }
    /// <summary>
    /// Grows newConf in place until it contains every part that must come off first, then marks
    /// each configured part outside that set as neither disassemblable nor required. The caller's
    /// list is changed. Example: newConf [A], A.RemoveFirst [B], B.RemoveFirst [C]: the first pass
    /// adds B, the second adds C, the third adds nothing and ends the loop.
    /// </summary>
    public void SetLimitDisassembly(List<Part> newConf)
    {
        Debug.Log(string.Format("Configuration. Set limit disassembly for: {0} to: {1} parts.", this, newConf.Count));

        // going recursively trough parts to explore children (most down)
        int i = 0;
        // Each pass that returns true has added at least one new part, so the loop stops once the
        // finite RemoveFirst closure is reached.
        while (LookAndAddRemoves(newConf))
        {
            Debug.Log(string.Format("Recursively adding Parts. Run: {0}", i));
            i++;
        }
        // Parts inside newConf keep their existing flags; only the parts left out are locked.
        foreach (Part p in Configuration)
        {
            if (!newConf.Contains(p))
            {
                p.CanBeDisassembled = false;
                p.HasToBeDisassembled = false;
            }
        }

    }
    /// <summary>
    /// The loop starts from the count at entry, so parts appended during a pass are only scanned on
    /// the next pass. It returns whether anything was added.
    /// </summary>
    bool LookAndAddRemoves(List<Part> newConf)
    {
        bool didAdd = false;
        for (int i = newConf.Count - 1; i > -1; i--)
        {
            foreach (Part remove in newConf[i].RemoveFirst)
            {
                if (!newConf.Contains(remove))
                {
                    newConf.Add(remove);
                    didAdd = true;
                }
            }
        }
        return(didAdd);
    }

    /// <summary>
    /// Statuses are created once from the template's operation list. With a save, IsTested is
    /// restored by index, which assumes the saved list is no longer than Testing, and the animator
    /// state is restored after that.
    /// </summary>
    void SetGunTesting(Save.SaveGun save = null)
    {
        if (Testing.Count == 0)
        {
            foreach (OperationsForTests o in mTemplate.Testing)
            {
                Testing.Add(new TestStatus(this, o));
            }
        }

        if (save != null)
        {
            for (var index = 0; index < save.testStatuses.Count; index++)
            {
                var status = save.testStatuses[index];
                Testing.ElementAt(index).IsTested = status;
            }

            mAnimCtrl.RestoreStateFromSave(save);
        }
    }

    /// <summary>
    /// Enabling opens every configured part. Disabling only resets parts that are still assembled,
    /// making them disassemblable exactly when they have to be; parts already taken off keep their
    /// flag.
    /// </summary>
    public void SetOptionalCompleteDisassembly(bool enable)
    {
        foreach (Part p in Configuration)
        {
            if (enable)
            {
                p.CanBeDisassembled = true;
            }
            else
            {
                if (p.mStatus == StatusOfPart.Assembled)
                    p.CanBeDisassembled = p.HasToBeDisassembled;
            }
        }
    }
    /// <summary>
    /// For each test kind (reload, selector, cock, fire, and safety only when the template
    /// separates it from fire mode), finds the configured part whose template the test names,
    /// optionally overrides its outline, and warns when none is found. Each part found then gets a
    /// PartToTestAction that links it to the matching animator call and a localized label. The
    /// action list is only appended to here.
    /// </summary>
    public void SettingTestParts()
    {
        if (mTemplate.GunAnimationData.testReload.partsToTest.Count > 0)
        {
            foreach (Part p in Configuration)
            {
                if (mTemplate.GunAnimationData.testReload.partsToTest.Contains(p.mTemplate))
                {
                    TestReload = p;
                }

                // Once a matching part has been seen, the outline override runs again on every
                // later iteration of the loop.
                if (TestReload && mTemplate.GunAnimationData.testReload.overrideOutline)
                    TestReload.mMesh.OverrideOutlineLayer(1);
            }
        }
        // The reload warning also requires Reload to be among the template's test operations; the
        // other tests warn whenever no part is found.
        if (mTemplate.GunAnimationData.testReload.partsToTest.Count == 0 || (!TestReload && mTemplate.Testing.Contains(OperationsForTests.Reload)))
        {
            Debug.LogWarning(mTemplate.GunName + ": Missing part template for Reload test");
        }
     
        if (mTemplate.GunAnimationData.testSelector.partsToTest.Count > 0)
        {
            foreach (Part p in Configuration)
            {
                if (mTemplate.GunAnimationData.testSelector.partsToTest.Contains(p.mTemplate))
                {
                    TestSelector = p;
                }

                if (TestSelector && mTemplate.GunAnimationData.testSelector.overrideOutline)
                    TestSelector.mMesh.OverrideOutlineLayer(1);
            }
        }
        if ((mTemplate.GunAnimationData.testSelector.partsToTest.Count == 0 || !TestSelector))
        {
            Debug.LogWarning(mTemplate.GunName + ": Missing part template for Selector test");

        }

        if (mTemplate.GunAnimationData.testCock.partsToTest.Count > 0)
        {
            foreach (Part p in Configuration)
            {
                if (mTemplate.GunAnimationData.testCock.partsToTest.Contains(p.mTemplate))
                {
                    TestCock = p;
                }

                if (TestCock && mTemplate.GunAnimationData.testCock.overrideOutline)
                    TestCock.mMesh.OverrideOutlineLayer(1);
            }
        }
        if ((mTemplate.GunAnimationData.testCock.partsToTest.Count == 0 || !TestCock))
        {
            Debug.LogWarning(mTemplate.GunName + ": Missing part template for Cock test");

        }

        if (mTemplate.GunAnimationData.testFire.partsToTest.Count > 0)
        {
            foreach (Part p in Configuration)
            {
                if (mTemplate.GunAnimationData.testFire.partsToTest.Contains(p.mTemplate))
                {
                    TestFire = p;
                }

                if (TestFire && mTemplate.GunAnimationData.testFire.overrideOutline)
                    TestFire.mMesh.OverrideOutlineLayer(1);
            }
        }
        if ((mTemplate.GunAnimationData.testFire.partsToTest.Count == 0 || !TestFire))
        {
            Debug.LogWarning(mTemplate.GunName + ": Missing part template for Fire test");

        }

        // A separate safety test only exists when the template splits fire mode from safety;
        // otherwise TestSafety stays null and gets no action.
        if (mTemplate.GunAnimationData.separateFireModeFromSafety)
        {
            if (mTemplate.GunAnimationData.testSafety.partsToTest.Count > 0)
            {
                foreach (Part p in Configuration)
                {
                    if (mTemplate.GunAnimationData.testSafety.partsToTest.Contains(p.mTemplate))
                    {
                        TestSafety = p;
                    }

                    if (TestSafety && mTemplate.GunAnimationData.testSafety.overrideOutline)
                        TestSafety.mMesh.OverrideOutlineLayer(1);
                }
            }

            if ((mTemplate.GunAnimationData.testSafety.partsToTest.Count == 0 || !TestSafety))
            {
                Debug.LogWarning(mTemplate.GunName + ": Missing part template for Safety test");
            }
        }

        // Actions are added in a fixed order: reload, cock, fire, selector, safety. Cock and fire
        // share one label, as do selector and safety.
        if (TestReload)
        {
            partsWithTestActions.Add(new PartToTestAction(TestReload, mTemplate.GunAnimationData.testReload, () => { mAnimCtrl.TestReload();}, I2.Loc.LocalizationManager.GetTranslation("Workspace/L_TESTING_LOAD")));
        }
        if (TestCock)
        {
            partsWithTestActions.Add(new PartToTestAction(TestCock, mTemplate.GunAnimationData.testCock, () => { mAnimCtrl.CockHammer();}, I2.Loc.LocalizationManager.GetTranslation("Workspace/L_TESTING_PULL")));
        }
        if (TestFire)
        {
            partsWithTestActions.Add(new PartToTestAction(TestFire, mTemplate.GunAnimationData.testFire, () => { mAnimCtrl.TestFire();}, I2.Loc.LocalizationManager.GetTranslation("Workspace/L_TESTING_PULL")));

        }
        if (TestSelector)
        {
            partsWithTestActions.Add(new PartToTestAction(TestSelector, mTemplate.GunAnimationData.testSelector, () => { mAnimCtrl.TestCycleFireMode(true);}, I2.Loc.LocalizationManager.GetTranslation("Workspace/L_TESTING_SWITCH")));
        }
        if (TestSafety)
        {
            partsWithTestActions.Add(new PartToTestAction(TestSafety, mTemplate.GunAnimationData.testSafety, () => { mAnimCtrl.CycleSafety();}, I2.Loc.LocalizationManager.GetTranslation("Workspace/L_TESTING_SWITCH")));
        }
    }
    /// <summary>
    /// Rebuilt on each call: a part needs procuring when it is not good or when it has been
    /// removed.
    /// </summary>
    public void SetNeedToProcure()
    {
        NeedToProcureParts.Clear();
        foreach (Part p in Configuration)
        {
            if (!p.IsGood || p.mStatus == StatusOfPart.Removed)
            {
                NeedToProcureParts.Add(p);
            }
        }

        Debug.Log(string.Format("NeedToProcureParts got: {0}", NeedToProcureParts.Count));
    }
    void OnPartInspected(Part p)
    {
        // The inspection event is subscribed in Awake but only logs here.
        Debug.LogWarning(string.Format("Inspected {0} implement new system for Inspection!", p));
    }
    void OnGunManagerInit()
    {

    }

    /// <summary>
    /// Hands off to a coroutine so a quest assigned later in the same frame still has time to
    /// arrive.
    /// </summary>
    void OnAttachmentChanged(Port o)
    {
        StartCoroutine(OnAttachmentChangedRoutine(o));
    }
    /// <summary>
    /// Waits at most one frame for the quest to be assigned. With no quest after that, the
    /// routine logs an error and stops.
    /// </summary>
    IEnumerator OnAttachmentChangedRoutine(Port o)
    {
        if (mQuest == null)
        {
            yield return null;
        }
        if (mQuest == null)
        {
            Debug.LogError(string.Format("{0} still has no quest after a frame-long wait!", this));
            yield break;
        }

        // Only features the changed port can accept are touched. Each one is marked installed
        // exactly when the port holds that attachment template, and marked uninstalled otherwise.
        foreach (AttachmentFeature feature in mQuest.RequiredAttachments)
        {
            if (o.CompatibleAttachments.Contains(feature.RequiredAttachment))
            {
                if (o.AttachedToMe && o.AttachedToMe.PortTemplate == feature.RequiredAttachment)
                {
                    feature.IsInstalled = true;
                }
                else
                {
                    feature.IsInstalled = false;
                }
            }
        }
        
        // Optics is recomputed from all ports, not just the changed one. The first optics
        // attachment in Ports order wins, and it stays null when there is none.
        Optics = null;
        foreach (var port in Ports)
        {
            if (port.AttachedToMe && port.AttachedToMe.IsOptics)
            {
                Optics = port.AttachedToMe;
                break;
            }
        }
    }

    /// <summary>
    /// Works only at the testing table. It finds the first untested entry: if that entry matches
    /// the operation, it is marked tested, the tested event fires, and the quest task shows the
    /// next entry; otherwise the attempt is only logged. Example: with [Reload, Fire] and Reload
    /// done, PerformTest(Reload) meets Fire first and changes nothing.
    /// </summary>
    public void PerformTest(OperationsForTests operation)
    {
        if (Player.CURRENT_WORKSPACE == null)
            return;
        if (Player.CURRENT_WORKSPACE != Workspaces.TestingTable.INSTANCE)
            return;
        for (int i = 0; i < Testing.Count; i++)
        {
            if (!Testing[i].IsTested)
            {
                if (Testing[i].mOT == operation)
                {
                    Testing[i].IsTested = true;
                    ManageEvents.OperationTestedEvent.Invoke(Testing[i]);
                    // After the last test, the UI is disabled when a tutorial is listening;
                    // otherwise the quest task override is cleared with null.
                    if (i < Testing.Count - 1)
                    {
                        ManageEvents.OverrideQuestTask.Invoke(new UserInterface.QuestTaskDisplayData(Testing[i+1].ToChecklistString(), Testing[i+1].Description));
                    }
                    else if (ManageEvents.InvokeTutorial.ListenerCount > 0)
                        ManageEvents.DisableUI.Invoke();
                    else
                        ManageEvents.OverrideQuestTask.Invoke(null);
                }
                else
                {
                    Debug.Log(string.Format("Player is performing test: {0}, to progress he has to do: {1} first!", operation, Testing[i]));
                }

                // Returns after the first untested entry whether or not it matched, so later tests
                // can never be completed out of order.
                return;
            }
        }
        // Reached only when every status is already tested or the list is empty.
        Debug.LogError(string.Format("{0} doesn't have status for {1}", name, operation));
    }
    /// <summary>
    /// Returns null when all tests are done or there are none.
    /// </summary>
    public TestStatus FirstNotTestedTest()
    {
        for (int i = 0; i < Testing.Count; i++)
        {
            if (!Testing[i].IsTested)
                return Testing[i];
        }

        return null;
    }
    public void ResetTesting()
    {
        // Resets the animator before clearing the flags, so every test starts again from the first
        // entry.
        mAnimCtrl.ResetTesting();
        for (int i = 0; i < Testing.Count; i++)
        {
            Testing[i].IsTested = false;
        }
    }
    /// <summary>
    /// Sets NeedsInspection to 1 on parts with damage. InspectionRequiredForParts counts values
    /// above 0 and InspectedParts counts the value 2.
    /// </summary>
    public void DEV_SetInspection()
    {
        foreach (Part p in this.Configuration)
        {
            if (p.mDamage)
            {
                p.mInfo.SetExtraProp(ExtraProperty.NeedsInspection, 1);
            }
        }
    }
    /// <summary>
    /// To call frequently, this goes through whole template to part configTemplateToPart dictionary!
    /// </summary>
    public Part GetPartByTemplate(Template t)
    {
        // A null template is logged and yields null without touching the lookup.
        if (t == null)
        {
            Debug.LogError("Get part by template t == null!");
            return null;
        }

        if (configTemplateToPart.ContainsKey(t))
        {
            return configTemplateToPart[t];
        }
        else
        {
            // Fallback scan for templates that are not keys in the lookup, matching each
            // configured part's current template.
            foreach (Part p in Configuration)
            {
                if (p.mTemplate == t)
                    return p;
            }
        }

        return null;
    }

    /// <summary>
    /// Tries each template in ts order against the lookup and returns the first hit. Otherwise it
    /// returns the first configured part whose template is in ts. On failure part is null and the
    /// result is false.
    /// </summary>
    public bool GetPartByTemplates(List<Template> ts, out Part part)
    {
        part = null;
        if (ts == null)
        {
            Debug.LogError("Get part by template t == null!");
            return false;
        }
        else
        {
            foreach (Template t in ts)
            {
                if (configTemplateToPart.ContainsKey(t))
                {
                    part = configTemplateToPart[t];
                    return true;
                }
            }

            foreach (Part p in Configuration)
            {
                if (ts.Contains(p.mTemplate))
                {
                    part = p;
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Unlike the out overload, it walks the lookup in the dictionary's own enumeration order
    /// rather than ts order, and it logs every requested template when nothing matches.
    /// </summary>
    public Part GetPartByTemplates(List<Template> ts)
    {
        if (ts == null)
        {
            Debug.LogError("Get part by template t == null!");
            return null;
        }
        else
        {
            foreach (var kvp in configTemplateToPart)
            {
                if (ts.Contains(kvp.Key))
                    return configTemplateToPart[kvp.Key];
            }

            foreach (Part p in Configuration)
            {
                if (ts.Contains(p.mTemplate))
                    return p;
            }
        }

        StringBuilder sb = new StringBuilder("No parts in: " + GunName + " for Templates: ");
        foreach (Template t in ts)
        {
            sb.Append(t.ToString());
            sb.Append(" ");
        }
        Debug.LogError(sb.ToString());
        return null;
    }

    /// <summary>
    /// Templates without a part are skipped, so the result can be shorter than the input, and a
    /// null template logs an error through GetPartByTemplate. Two templates that resolve to the
    /// same part add it twice.
    /// </summary>
    public List<Part> GetPartsByTemplate(ICollection<Template> templates)
    {
        List<Part> list = new List<Part>();
        foreach (Template template in templates)
        {
            Part partByTemplate = GetPartByTemplate(template);
            if (partByTemplate)
                list.Add(partByTemplate);
        }
        return list;
    }
    public Part GetPartByName(string n)
    {
        foreach(Part p in Configuration)
        {
            // Compares the GameObject name; the first configured part with that name wins.
            if(p.name==n)
            {
                return p;
            }
        }
        return null;
    }
    public void FlashActiveParts(float time)
    {
        foreach (Part part in Configuration)
        {
            // Uses the static current quest phase, not this gun's quest.
            if (IsPartActive(Quest.CURRENT_PHASE, part))
            {
                part.FlashHighlight(time);
            }
        }
    }
    public bool IsPartActive(Phase phase, Part p) => p.IsPartActive(phase);

    /// <summary>
    /// Two passes decide what must change for newCV. The first pass walks the configured parts: a
    /// removed template whose identical templates are all removed too is dumped, or queued for
    /// machine modification. A removed template with a kept identical twin adopts that twin's info
    /// instead. Any part needing a different substance is dumped. The second pass walks newCV's
    /// mesh replacements and queues or dumps each original part that is not broken and not already
    /// swapped. oldCV is only logged.
    /// </summary>
    public void GunAsessDisassembly(TemplGun.ConfigForGun newCV, TemplGun.ConfigForGun oldCV)//oldCV DEBUG ONLY
    {
        Debug.Log(string.Format("{0} asessing disassembly \nfrom: {1} \nto: {2}", this, oldCV, newCV));
        Debug.Log("Should limite disassembly if full is not necessary!");

        NeedToDumpParts.Clear();
        NeedToReplaceParts.Clear();

        List<string> alreadyReplaced = new List<string>();
        foreach (Part part in Configuration)
        {
            Debug.Log(string.Format("Assess disassembly, part: {0}.", part));
            if (newCV.RemoveParts.Contains(part.mTemplate))
            {
                // Intersect yields distinct templates. Example: IdenticalTo {U, V} with
                // RemoveParts holding T, U and V gives 2 == 2, so the part is dumped; with only T
                // and U it gives 1 and the else branch runs. An empty IdenticalTo gives 0 == 0 and
                // is dumped.
                if (newCV.RemoveParts.Intersect(part.mTemplate.IdenticalTo).Count() == part.mTemplate.IdenticalTo.Count())
                {
                    //NEED TO DUMP IT
                    if (IsPartNotMissing(part.mTemplate) && !NeedToDumpParts.Contains(part))
                    {
                        bool skip = false;
                        foreach (TemplGun.ReplacePartMesh rpm in newCV.ReplaceMeshes)
                        {
                            if (rpm.originalTemplate.Contains(part.mTemplate) && rpm.ModifyOnMachine)
                            {
                                // A broken part under a machine-modification rule is not skipped,
                                // so it falls through and gets dumped instead of modified.
                                if(!part.IsBroken)//just a failsafe
                                {
                                    skip = true;
                                    NeedToReplaceParts.Add(rpm, part); //add to dictionary of parts we need to modify directly on machine
                                    part.mInfo.AddFault(ExtraProperty.NeedsModification); //add fault to show udner Target info
                                    break;
                                }
                            }
                        }

                        if (!skip)
                        {
                            NeedToDumpParts.Add(part);
                            part.mInfo.AddFault(ExtraProperty.NotNeededInConfiguration);
                        }
                    }
                }
                else // an identical part to one in Removes is present in current configuration, adding info - we will use part stuck to existing on gun debumented
                {
                    foreach (Template t in part.mTemplate.IdenticalTo)
                    {
                        if (!newCV.RemoveParts.Contains(t))
                        {
                            // alreadyReplaced holds PartIDs that have already donated info, so two
                            // removed parts sharing identical templates take info from different
                            // kept parts.
                            if (!alreadyReplaced.Contains(t.PartID))
                            {
                                part.SetToInfo(GetPartByTemplate(t).mInfo);
                                alreadyReplaced.Add(t.PartID);
                                break;
                            }
                        }
                    }
                }
            }

            // Applies to every configured part, not only the removed ones, and reads the quest's
            // required substances, so mQuest must be set.
            if (part.IsRequiringSubstanceChange(mQuest.RequiredSubstances) && IsPartNotMissing(part.mTemplate) && !NeedToDumpParts.Contains(part))
            {
                Debug.Log(string.Format("{0} needs to be replaced. Substance: {1}.", part, part.mInfo.mBasicSubstance));
                NeedToDumpParts.Add(part);
                part.mInfo.AddFault(ExtraProperty.NeedsCustomReplacement);
            }

        }

        foreach (TemplGun.ReplacePartMesh rpm in newCV.ReplaceMeshes)
        {
            Debug.Log(string.Format("Disassemble, replace: {0}.", rpm));
            Part originalPart;
            if (GetPartByTemplates(rpm.originalTemplate, out originalPart))
            {
                if (!originalPart.IsBroken && originalPart.mTemplate != rpm.swapForTemplate)
                {
                    if (rpm.ModifyOnMachine)
                    {
                        Debug.Log("Replace Meshes: need to modify a part on machine: " +
                                  originalPart.mTemplate.PartName + ".");
                        // The first pass may already have queued this rule, so it is added only if
                        // absent. The fault and the extra property value 1 are both set here.
                        if (!NeedToReplaceParts.ContainsKey(rpm))
                        {
                            NeedToReplaceParts.Add(rpm, originalPart);
                        }

                        originalPart.mInfo.AddFault(ExtraProperty.NeedsModification);
                        originalPart.mInfo.SetExtraProp(ExtraProperty.NeedsModification, 1);
                    }

                    //NEED TO DUMP IT
                    else // dump part
                    {
                        Debug.Log("Replace Meshes: need to to replace part: " +
                                  originalPart.mTemplate.PartName + ".");
                        // Same guards as the first pass: parts in the quest's missing pool, or
                        // already listed, are not dumped again.
                        if (IsPartNotMissing(originalPart.mTemplate) && !NeedToDumpParts.Contains(originalPart))
                        {
                            NeedToDumpParts.Add(originalPart);
                            originalPart.mInfo.AddFault(ExtraProperty.NotNeededInConfiguration);
                            originalPart.mInfo.SetExtraProp(ExtraProperty.NotNeededInConfiguration, 1);
                        }
                    }
                }

            }
            else
            {
                Debug.Log(string.Format("Couldn't find part for {0}.", rpm));
            }
        }

        Debug.Log(string.Format("{0} asessed disassembly, <b>Removes: {1}, Replaces: {2}.</b>", this, NeedToDumpParts.Count, NeedToReplaceParts.Count));
    }
    /// <summary>
    /// Checks the quest's pool of parts that may be made missing, not the parts actually chosen, so
    /// any template in that pool reports false.
    /// </summary>
    bool IsPartNotMissing(Template partTemplate)
    {
        return !mQuest.PartsInitialQuality.MissingParts.PartsCanBeAffected.Contains(partTemplate);
    }
    public void SwitchPartCollidersConvex(bool setToConvex)
    {
        foreach (Part p in Configuration)
        {
            // Each part mesh is expected to carry a MeshCollider.
            p.mMesh.GetComponent<MeshCollider>().convex = setToConvex;
        }
    }

    /// <summary>
    /// Missing parts are chosen first and physically removed, and every later category draws
    /// through the same partsAffected list, so no part is picked for two categories. Missing and
    /// damaged picks exclude the root part; rusted and dirty picks allow it. An exception stops the
    /// remaining categories, but the disassembly flags are still set afterwards.
    /// </summary>
    public void SetPartsQuality(PartsQuality quality, bool requiresCompleteDisassembly)
    {
        List<Part> partsAffected = new List<Part>();

        //Missing parts: ORDER MATTERS!
        try
        {
            List<Part> missing = new List<Part>();
            SetRandomParts(GetPartsByTemplate(quality.MissingParts.PartsCanBeAffected), partsAffected, false, quality.MissingParts.NumberOfPartsAffected, (part) =>
            {
                missing.Add(part);
            });
            // The chosen parts are expanded with their child parts before removal, and the
            // expanded list is what partsAffected records.
            RemoveMissingParts(missing);
            partsAffected.AddRange(missing);

            SetRandomParts(GetPartsByTemplate(quality.DamagedParts.PartsCanBeAffected), partsAffected, false, quality.DamagedParts.NumberOfPartsAffected, (part) => { 
                // Damaged parts also get the rusted coating.
                part.mInfo.SetToInitialStatus(Coating.Rusted, Surface.Damaged); 
            });
            SetRandomParts(GetPartsByTemplate(quality.RustedParts.PartsCanBeAffected), partsAffected, true, quality.RustedParts.NumberOfPartsAffected, (part) => {
                if (part.mInfo.mBasicSubstance != Substance.polymer)
                {
                    // Rusted only
                    part.mInfo.SetToInitialStatus(Coating.Rusted);
                }
                else
                {
                    // Rusted and damaged - this is for plastic parts which don't really rust, but we want them to appear damaged
                    part.mInfo.SetToInitialStatus(Coating.Rusted, Surface.Damaged);
                }

            });
            SetRandomParts(GetPartsByTemplate(quality.DirtyParts.PartsCanBeAffected), partsAffected, true, quality.DirtyParts.NumberOfPartsAffected, (part) => {part.mInfo.SetToInitialStatus(Coating.Dirty); });
        }
        catch(Exception e)
        {
            Debug.LogError(string.Format("Failed Set Parts Quality for: {0}!", this));
            Debug.LogException(e);
        }

        SetPartsDisassembly(requiresCompleteDisassembly);
    }

    /// <summary>
    /// With complete disassembly, every part in the full list must come off. Otherwise only
    /// affected parts are opened: parts that are not good or are removed; parts whose presence
    /// differs between the current and desired sub-configuration; parts needing another substance;
    /// the active configured children of those parts; and every RemoveFirst chain of all of them.
    /// Flags are then set across the full list, so each other part is locked.
    /// </summary>
    public void SetPartsDisassembly(bool requiresCompleteDisassembly)
    {
        if (requiresCompleteDisassembly)
        {
            foreach (var p in FullConfiguration)
            {
                p.CanBeDisassembled = true;
                p.HasToBeDisassembled = true;
            }
        }
        else
        {
            List<Part> partsAffected;
            //At the beginning only broken or missing parts can be disassembled/removed
            partsAffected = new List<Part>();

            foreach (Part p in Configuration)
            {
                if (!p.IsGood || p.mStatus == StatusOfPart.Removed)
                {
                    partsAffected.Add(p);
                }
            }

            if (mQuest.DesiredSubConfigIndex != mQuest.SubConfigIndex)
            {
                foreach (Part p in FullConfiguration)
                {
                    // Covers both directions: a part the desired configuration removes but that is
                    // still shown, or a part the current configuration removes that is hidden and
                    // must return.
                    if ((mTemplate.Configurations[mQuest.DesiredSubConfigIndex].RemoveParts.Contains(p.mTemplate) && p.mMesh.gameObject.activeSelf)
                        || (mTemplate.Configurations[mQuest.SubConfigIndex].RemoveParts.Contains(p.mTemplate) && !p.mMesh.gameObject.activeSelf))
                    {
                        partsAffected.Add(p);
                        GetRemoveOrderHierarchy(p, partsAffected);//ORDER
                    }
                }
            }

            if (mQuest.RequiredSubstances.Count > 0)
            {
                foreach (Part p in Configuration)
                {
                    foreach (SubstanceFeature sf in mQuest.RequiredSubstances)
                    {
                        // Also records the required substance on the part, so later steps know
                        // what to replace it with.
                        if (sf.AffectedSubstance == p.mInfo.mBasicSubstance && sf.RequiredSubstance != p.mInfo.mSpecificSubstance)// seems to work for specific subsatnce case!
                        {
                            partsAffected.Add(p);
                            p.RequiredSubstance = sf.RequiredSubstance; //for specific substance parts!
                        }
                    }
                }
            }

            // for starting status children of affected part must be also affected with respect to hierarchy
            foreach (Part p in partsAffected.ToList())
            {
                if (p.transform.childCount > 0)
                {
                    for (int i = 0; i < p.transform.childCount; i++)
                    {
                        Part pc = p.transform.GetChild(i).GetComponent<Part>();
                        if (pc
                            && !partsAffected.Contains(pc)
                            && Configuration.Contains(pc)
                            && pc.mMesh.gameObject.activeSelf)
                        {
                            partsAffected.Add(pc);
                            GetRemoveOrderHierarchy(pc, partsAffected);//ORDER
                        }
                    }
                }
            }

            // adding remove childred in linear way
            foreach (Part p in partsAffected.ToList())
            {
                GetRemoveOrderHierarchy(p, partsAffected); // disassemble parts that are going to be removed
            }

            // allwing in order parts selected by quest
            foreach (Part p in FullConfiguration)
            {
                p.CanBeDisassembled = partsAffected.Contains(p);
                p.HasToBeDisassembled = partsAffected.Contains(p);
                Debug.Log(string.Format("%%%%% Can disassemble: {0} = {1}.", p, p.CanBeDisassembled));
            }
        }
    }
    /// <summary>
    /// GetComponentsInChildren includes p itself and every active descendant Part; each one not yet
    /// in result is appended.
    /// </summary>
    public void GetSubpartsAndOrderHierarchy(Part p, List<Part> result)
    {
        Debug.Log(p);
        Part[] parts = p.GetComponentsInChildren<Part>();
        foreach (Part part in parts)
        {
            if (!result.Contains(part))
                result.Add(part);
        }
    }
    public void RemoveMissingParts(List<Part> parts)
    {
        // The count is fixed at entry, so only the caller's original parts are expanded; their
        // descendants are already included because the search is recursive.
        for (int index = 0, c = parts.Count; index < c; index++)
        {
            GetSubpartsAndOrderHierarchy(parts[index], parts);
        }

        foreach (Part part in parts)
        {
            Debug.Log(string.Format("Missing part in gun: {0}.", part));
            // The root part is never removed; choosing it only logs an error.
            if (!part.IsRootPart)
                part.RemoveImmediate();
            else
                Debug.LogError(string.Format("Root can't be a missing part in {0}!", mQuest));
        }
    }
    /// <summary>
    /// Appends p's RemoveFirst parts depth-first and returns the same list. The recursion continues
    /// even when a part is already listed, so RemoveFirst must not form cycles.
    /// </summary>
    List<Part> GetRemoveOrderHierarchy(Part p, List<Part> parts)
    {
        foreach (Part cp in p.RemoveFirst)
        {
            if (!parts.Contains(cp))
                parts.Add(cp);
            GetRemoveOrderHierarchy(cp, parts);
        }

        return parts;
    }
    /// <summary>
    /// Picks number distinct parts uniformly at random, with repeats allowed in the draws, and
    /// applies setAction to each. A root part (when not allowed) or an already-set part costs one
    /// of 50 rejections, and successful picks cost nothing. When the budget runs out, fewer parts
    /// than requested get set. Example: 3 candidates with 2 already set and number 1: each draw
    /// hits the free one with chance 1/3.
    /// </summary>
    void SetRandomParts(List<Part> parts, List<Part> alreadySet, bool allowRoot, int number, Action<Part> setAction)
    {
        if(parts.Count<number)
        {
            Debug.LogError(string.Format("Trying to set random parts, but there's fewer parts: {0} than number to be set: {1}!", parts.Count, number));
            // The request is capped at the number of candidates, so an empty candidate list sets
            // nothing.
            number = parts.Count;
        }

        int i = 0;
        int breakAt = 50;
        while (i < number && breakAt>0)
        {
            Part part = parts[Mathf.FloorToInt(UnityEngine.Random.value * parts.Count)];
            if(!allowRoot && part.IsRootPart)
            {
                breakAt--;
                continue;
            }
            else if(alreadySet.Contains(part))
            {
                breakAt--;
                continue;
            }
            else
            {
                setAction(part);
                alreadySet.Add(part);
                i++;
            }
        }
    }



    /// <summary>
    /// Hides each part mesh and then the gun object; disabling the gun also triggers OnDisable,
    /// which unsubscribes from port changes. UnFreeze reverses both steps.
    /// </summary>
    public void Freeze()
    {
        Debug.Log("Freezing Gun: " + gameObject.name);
        foreach (Part p in Configuration)
        {
            p.mMesh.gameObject.SetActive(false);
        }
        gameObject.SetActive(false);
    }
    public void UnFreeze()
    {
        Debug.Log("Unfreezing Gun: " + gameObject.name);
        foreach (Part p in Configuration)
        {
            p.mMesh.gameObject.SetActive(true);
        }
        gameObject.SetActive(true);
    }

    /// <summary>
    /// A null list is ignored. Each attachment is set on every compatible port, not just the first.
    /// </summary>
    public void LoadAttachments(List<AtTemplate> attachments)
    {
        if (attachments == null)
            return;
        foreach (AtTemplate at in attachments)
        {
            foreach (Port p in Ports)
            {
                if (p.CompatibleAttachments.Contains(at))
                {
                    p.SetTo(at, true);
                }
            }
        }
    }

    /// <summary>
    /// Builds a new list on every read, in Ports order, holding only occupied ports.
    /// </summary>
    public List<Attachment> GetAttachments
    {
        get
        {
            List<Attachment> result = new List<Attachment>();
            foreach (Port p in Ports)
            {
                if (p.AttachedToMe)
                    result.Add(p.AttachedToMe);
            }
            return result;

        }
    }
    /// <summary>
    /// Only attachments that are ActivatableAttachment react; the others are left as they are.
    /// </summary>
    public void ActivateAttachments(bool setTo)
    {
        foreach (Attachment a in GetAttachments)
        {
            ActivatableAttachment ac = a as ActivatableAttachment;
            if (ac)
            {
                ac.Activated = setTo;
            }

        }
    }

    /// <summary>
    /// Counts configured parts whose NeedsInspection value is exactly 2.
    /// </summary>
    public int InspectedParts
    {
        get
        {
            int inspected = 0;
            foreach (Part p in this.Configuration)
            {
                if (p.mInfo.GetExtraProp(ExtraProperty.NeedsInspection) == 2)
                {
                    inspected++;
                }
            }

            return inspected;
        }
    }

    /// <summary>
    /// Counts disassemblable configured parts with any NeedsInspection value above 0, which
    /// includes the ones already at 2.
    /// </summary>
    public int InspectionRequiredForParts
    {
        get
        {
            int partsWithInspectionData = 0;
            foreach (Part p in this.Configuration)
            {
                if (p.CanBeDisassembled && p.mInfo.GetExtraProp(ExtraProperty.NeedsInspection) > 0)
                {
                    partsWithInspectionData++;
                }
            }

            return partsWithInspectionData;
        }
    }
    /// <summary>
    /// Fraction of statuses tested, from 0 to 1; an empty list gives 0. Example: 3 of 4 tested
    /// gives 0.75.
    /// </summary>
    public float TestingProgress()
    {
        float result = 0;

        if (Testing.Count > 0)
        {
            foreach (TestStatus to in Testing)
            {
                if (to.IsTested)
                    result++;
            }

            result /= Testing.Count;
        }

        return result;
    }
    /// <summary>
    /// Every required painting entry must be met by at least its partsToPaint configured parts
    /// painted with its type. With no entries the gun counts as painted.
    /// </summary>
    public bool IsGunPainted()
    {
        for (int i = 0; i < mQuest.RequiredPainting.requiredPaintingData.Count; i++)
        {
            int check = 0;
            for (int j = 0; j < Configuration.Count; j++)
            {
                if (Configuration[j].IsPartPaintedRequiredType(mQuest.RequiredPainting.requiredPaintingData[i].RequiredPainting))
                {
                    check++;
                }
            }
            if (check < mQuest.RequiredPainting.requiredPaintingData[i].partsToPaint)
            {
                return (false);
            }
        }
        return (true);
    }
    /// <summary>
    /// Adds the points to the quest. The quest-restored event is skipped while a shooting mini game
    /// is running.
    /// </summary>
    public void HitASportsTarget(int points)
    {
        mQuest.PointsFromShooting += points;
        if (!Shooting.ShootingRange.IS_IN_MINI_GAME)
            ManageEvents.QuestRestored.Invoke(Quest.CURRENT_QUEST);
    }

    /// <summary>
    /// Same as HitASportsTarget with a fixed award of 10 points.
    /// </summary>
    public void HitSomeTarget()
    {
        mQuest.PointsFromShooting += 10;
        if (!Shooting.ShootingRange.IS_IN_MINI_GAME)
            ManageEvents.QuestRestored.Invoke(Quest.CURRENT_QUEST);
    }

    /// <summary>
    /// Share of disassemblable non-root parts that are no longer assembled and not on their way
    /// (a part still moving to the table counts once it lands). With no such parts the phase
    /// counts as complete (1).
    /// </summary>
    public float DisassemblyProgress()
    {
        int stepsPassed = 0;
        int stepCount = 0;

        // Example: four disassemblable non-root parts, one still assembled, one in transit and two
        // on the table give 2 / 4 = 0.5.
        foreach (Part p in Configuration)
        {
            if (p.CanBeDisassembled && !p.IsRootPart)
            {
                stepCount++;

                if (p.mStatus != StatusOfPart.Assembled)
                {
                    if (p.mStatus == StatusOfPart.Removed || p.mStatus != StatusOfPart.InTransit)
                        stepsPassed++;
                }
            }
        }

        if (stepCount == 0)
            return 1;

        return (float)stepsPassed / (float)stepCount;
    }

    /// <summary>
    /// partial is the progress on the part currently being inspected, scaled to one part's share.
    /// Example: 4 required, 1 done, partial 0.5 gives 0.25 + 0.125 = 0.375. The float division does
    /// not throw when the count is zero.
    /// </summary>
    public float InspectionProgress(float partial)
    {
        int inspectionRequired = InspectionRequiredForParts;
        return ((float)InspectedParts / inspectionRequired) + (partial / inspectionRequired);
    }

    /// <summary>
    /// Share of parts to dump that now have the Removed status. An empty list gives 0/0, a float
    /// NaN, not an exception.
    /// </summary>
    public float ConfigurationDumpingProgress()
    {
        int stepsPassed = 0;
        foreach (Part p in NeedToDumpParts)
        {
            if (p.mStatus == StatusOfPart.Removed)
                stepsPassed++;
        }

        return ((float)stepsPassed / (float)NeedToDumpParts.Count);
    }

    /// <summary>
    /// Counts disassemblable parts that are not on the table or not good. The first count after a
    /// configuration change becomes the baseline. Example: baseline 5 gives 0 on the first call, 2
    /// remaining later give 1 - 2/5 = 0.6, and 0 remaining return 1 before the ratio is used.
    /// </summary>
    public float ProcurementProgress()
    {
        int stepsToDo = 0;
        foreach (Part p in Configuration)
        {
            if (p.CanBeDisassembled)
            {
                if (p.mStatus != StatusOfPart.OnTable || !p.IsGood)
                    stepsToDo++;
            }

        }

        if (DEV_ProcurementDifference == -1)
            DEV_ProcurementDifference = stepsToDo;

        float result = 1 - ((float)stepsToDo / (float)DEV_ProcurementDifference);

        if (stepsToDo == 0)
            return 1;

        return (result);
    }

    /// <summary>
    /// Share of all configured parts, the root included, that are oiled.
    /// </summary>
    public float MaintenanceProgress()
    {
        int stepsDone = 0;
        foreach (Part p in Configuration)
        {
            if (p.IsOiled)
                stepsDone++;
        }

        return ((float)stepsDone / (float)Configuration.Count);
    }

    /// <summary>
    /// Share of disassemblable non-root parts that are assembled again, the reverse of
    /// DisassemblyProgress.
    /// </summary>
    public float AssemblyProgress()
    {
        int stepsToDo = 0;
        int stepsDone = 0;
        foreach (Part p in Configuration)
        {
            if (p.CanBeDisassembled && !p.IsRootPart)
            {
                stepsToDo++;
                if (p.mStatus == StatusOfPart.Assembled)
                    stepsDone++;
            }
        }

        return ((float)stepsDone / (float)stepsToDo);
    }

    /// <summary>
    /// Checks each configured part in turn: a non-root part must be assembled, no part may be
    /// removed or not good, every fault must be fixed, and the substance must match each required
    /// substance. The desired configuration must also lack no parts. The first failure returns
    /// false; all of them are logged except the substance check.
    /// </summary>
    public bool IsFunctional
    {
        get
        {
            foreach (Part p in Configuration)
            {
                // The root part is exempt only from the assembled check; the later checks still
                // apply to it.
                if (!p.IsRootPart && p.mStatus != StatusOfPart.Assembled)
                {
                    Debug.Log(string.Format("{0} is not functional, part not assembled: {1}.", this, p));
                    return false;
                }
                if (p.mStatus == StatusOfPart.Removed)
                {
                    Debug.Log(string.Format("{0} is not functional, part removed: {1}.", this, p));
                    return false;
                }
                if (!p.IsGood)
                {
                    Debug.Log(string.Format("{0} is not functional, part not good: {1}.", this, p));
                    return false;
                }
                foreach (KeyValuePair<ExtraProperty, Fault> kvp in p.Faults)
                {
                    if(!kvp.Value.IsFixed)
                    {
                        Debug.Log(string.Format("{0} is not functional, part: {1} has fault: {2}.", this, p, kvp.Key));
                        return false;
                    }
                }

                foreach (SubstanceFeature sf in mQuest.RequiredSubstances)
                {
                    Debug.Log(string.Format("Part: {0}, substance: {1}, affected: {2}, required: {3}.", p, p.mInfo.mBasicSubstance, sf.AffectedSubstance, sf.RequiredSubstance));
                    if (sf.AffectedSubstance == p.mInfo.mBasicSubstance && sf.RequiredSubstance != p.mInfo.mSpecificSubstance)
                    {
                        return false;
                    }
                }
            }

            if (ConfigMissingParts.Count > 0)
            {
                Debug.Log(string.Format("{0} is not functional, missing parts: {1}.", this, ConfigMissingParts.ToStringElements()));
                return false;
            }

            return true;
        }
    }

    public bool IsShotgun => mAnimCtrl.IsShotgun;

    /// <summary>
    /// Templates of the installed attachments, in port order.
    /// </summary>
    public List<AtTemplate> AtConfiguration
    {
        get
        {
            List<AtTemplate> result = new List<AtTemplate>();
            foreach (Attachment a in GetAttachments)
            {
                result.Add(a.PortTemplate);
            }
            return (result);
        }
    }
    /// <summary>
    /// A reflex optic found in the gun stats uses that optic's distance setting i. A reflex optic
    /// not found there falls back to iron-sights entry 0 whatever i is. Other optics, or none, use
    /// iron-sights entry i.
    /// </summary>
    public Vector3 GetAimRotation(int i)
    {
        if (this.Optics != null && this.Optics.mGroup == AttGroup.Reflex)
        {
            int index = mTemplate.GunStats.GetOpticPropertyIndex(this.Optics.PortTemplate, this.Optics.mGroup);
            if (index >= 0)
            {
                return mTemplate.GunStats.KolimatorProperties[index].KolimatorDistancesSettings[i].gunAimRotation;
            }
            else
            {
                return mTemplate.GunStats.IronSightsProperties[0].gunAimRotation;
            }
        }
        else
        {
            return mTemplate.GunStats.IronSightsProperties[i].gunAimRotation;
        }
    }
    /// <summary>
    /// i is only used for iron sights. A reflex or scope optic found in the gun stats gives its own
    /// position; any other optic, or one not found there, uses the attachment's eye offset.
    /// </summary>
    public Vector3 GetAimPosition(int i)
    {
        if (this.Optics == null)
        {
            return mTemplate.GunStats.IronSightsProperties[i].gunAimPosition;
        }

        int index = 0;
        if (this.Optics.mGroup == AttGroup.Reflex)
        {
            index = mTemplate.GunStats.GetOpticPropertyIndex(this.Optics.PortTemplate, this.Optics.mGroup);
            if (index >= 0)
            {
                return mTemplate.GunStats.KolimatorProperties[index].gunAimPosition;
            }
        }
        else if (this.Optics.mGroup == AttGroup.Scope)
        {
            index = mTemplate.GunStats.GetOpticPropertyIndex(this.Optics.PortTemplate, this.Optics.mGroup);
            if (index >= 0)
            {
                return mTemplate.GunStats.ScopeProperties[index].gunAimPosition;
            }
        }

        return this.Optics.OpticsEyeOffset;
    }
    /// <summary>
    /// Assumes Optics is set and is a scope listed in the gun stats; no fallback exists.
    /// </summary>
    public Vector3 GetScopeRotation(int i)
    {

        int index = mTemplate.GunStats.GetOpticPropertyIndex(this.Optics.PortTemplate, this.Optics.mGroup);
        return mTemplate.GunStats.ScopeProperties[index].ScopeDistancesSettings[i].scopeCameraRotation;
    }
    /// <summary>
    /// Same assumption as GetScopeRotation, for a reflex sight listed under the kolimator
    /// properties.
    /// </summary>
    public Vector3 GetKolimatorRotation(int i)
    {
        int index = mTemplate.GunStats.GetOpticPropertyIndex(this.Optics.PortTemplate, this.Optics.mGroup);
        return mTemplate.GunStats.KolimatorProperties[index].KolimatorDistancesSettings[i].KolimatorRotation;
    }

    public Vector3 GetGunHandLow
    {
        get
        {
            return mTemplate.GunStats.GunHandLow;
        }
    }

    public Vector3 GetGunWhileRunPos
    {
        get
        {
            return mTemplate.GunStats.GunHandWhileRunPos;
        }
    }

    public Vector3 GetGunWhileRunRot
    {
        get
        {
            return mTemplate.GunStats.GunHandWhileRunRot;
        }
    }


    /// <summary>
    /// All listed objects get the same layer value in hand. Out of hand, minor elements get a
    /// different value from everything else. The part meshes, minor pieces and attachments are set
    /// after the renderer pass, so their values are the ones that last.
    /// </summary>
    public void SetLayersForInHand(bool inHand)
    {
        foreach (Renderer r in transform.GetComponentsInChildren<Renderer>())
        {
            r.gameObject.layer = inHand ? 16 : 8;
            
        }
        foreach (Part part in Configuration)
        {
            part.mMesh.gameObject.layer = inHand ? 16 : 8;
            foreach (MinorElement mn in part.mMinorElements)
            {
                mn.gameObject.layer = inHand ? 16 : 11;
            }
            foreach (MinorRemove minorRemove in part.mMinorRemoves)
            {
                minorRemove.gameObject.layer = inHand ? 16 : 8;
            }
        }
        foreach (Attachment at in GetAttachments)
        {
            at.gameObject.layer = inHand ? 16 : 8;
        }
    }
    /// <summary>
    /// Puts every non-root part back on the gun: assembled status, active objects, reattached, and
    /// its minor pieces set up again. It then applies configuration i with the non-gameplay rules,
    /// which swap meshes at once.
    /// </summary>
    public void ResetToConfiguration(int i)
    {
        this.Configuration = new List<Part>(FullConfiguration);
        foreach (Part p in Configuration)
        {
            if(!p.IsRootPart)
            {
                p.mStatus = StatusOfPart.Assembled;
                p.mMesh.gameObject.SetActive(true);
                p.gameObject.SetActive(true);
                p.AttachImmediate(null);
                foreach (MinorRemove mmR in p.mMinorRemoves)
                {
                    mmR.Setup(true);
                }
                foreach (MinorElement mmE in p.mMinorElements)
                {
                    mmE.Setup(true);
                }
            }
        }
        SetToConfiguration(i, false);
    }

    /// <summary>
    /// CurrentConfig is updated only when i is within the template's configuration count; otherwise
    /// the call logs and changes nothing.
    /// </summary>
    public void SetToConfiguration(int i, bool duringGameplay = false)
    {
        Debug.Log(string.Format("{0} <b>Set to configuration: {1}</b>", this, i));
        if (mTemplate)
        {
            if (mTemplate.Configurations.Count > i)
            {
                CurrentConfig = i;
                SetToConfiguration(mTemplate.Configurations[i], duringGameplay);
            }
            else
            {
                Debug.LogError(string.Format("{0} can't change config to {1}, out of range!", this, i));
            }
        }
        else
        {
            Debug.LogError(string.Format("{0} can't change config without template!", this));
        }
    }

    /// <summary>
    /// Rebuilds Configuration and Ports from the full list. Parts already removed are laid on the
    /// assembly table. Mesh replacements then run, followed by newConf's removals. Removed parts
    /// still in the configuration finally take a good copy from the inventory when one exists. The
    /// ordering matters: replacements re-key the lookup before the removals resolve their templates
    /// through it.
    /// </summary>
    void SetToConfiguration(TemplGun.ConfigForGun newConf, bool duringGameplay)
    {
        // Resets the procurement baseline so ProcurementProgress measures from the new
        // configuration.
        DEV_ProcurementDifference = -1;

        var debugSB = new StringBuilder(128);
        debugSB.Append("Setting: ");
        debugSB.Append(this);
        debugSB.Append(" to configuration: ");
        debugSB.Append(newConf.ID);
        debugSB.Append(" ");
        debugSB.Append(newConf.Name);
        debugSB.Append(", during gameplay: ");
        debugSB.Append(duringGameplay);
        debugSB.Append(".");
        Debug.Log(debugSB);

        this.Configuration = new List<Part>(FullConfiguration);
        Ports.Clear();

        // Before removals, Ports collects every configured part's ports; replacements and removals
        // then take some of them out again.
        foreach (Part p in Configuration)
        {
            //this part is removed from the gun: configuration
            if (p.mStatus == StatusOfPart.Removed)
            {
                p.gameObject.SetActive(true); p.mMesh.gameObject.SetActive(true); Workspaces.AssemblyTable.INSTANCE.SetPartAsRemovedOnTable(p);
                foreach (MinorRemove minorRemove in p.mMinorRemoves)
                {
                    minorRemove.Setup(false);
                }
                foreach (MinorElement minorElement in p.mMinorElements)
                {
                    minorElement.Setup(false);
                }
            }

            Ports.AddRange(p.PortsForAttachments);
        }

        foreach (TemplGun.ReplacePartMesh rpm in newConf.ReplaceMeshes)
        {
            Part originalPart;
            if (GetPartByTemplates(rpm.originalTemplate, out originalPart))
            {
                Template originalTemplate = originalPart.mTemplate;
                //REPLACE MESH WITH DIFERENT ONE
                if (originalTemplate != rpm.swapForTemplate)
                {
                    // In gameplay a machine-modifiable rule only queues the part and flags it. Any
                    // other rule in gameplay swaps info and mesh at once and puts the part on the
                    // table as removed. Outside gameplay the swap is applied directly with
                    // SetToInfo. The two swapping branches both re-key the lookup.
                    if (rpm.ModifyOnMachine & duringGameplay)
                    {
                        Debug.Log("Need to modify part: " + originalTemplate.PartName);
                        if (!NeedToReplaceParts.ContainsKey(rpm))
                        {
                            NeedToReplaceParts.Add(rpm, originalPart); //add to dictionary of parts we need to modify directly on machine
                        }

                        originalPart.mInfo.AddFault(ExtraProperty.NeedsModification); //add fault to show udner Target info
                        originalPart.mInfo.SetExtraProp(ExtraProperty.NeedsModification, 1);
                    }
                    else if (duringGameplay)
                    {
                        Debug.Log(string.Format("Removing: {0} on change configuration, check if this makes sense!", originalPart));
                        if (!NeedToReplaceParts.ContainsKey(rpm))
                        {
                            NeedToReplaceParts.Add(rpm, originalPart);
                        }
                        originalPart.mInfo = new InfoOnPart(originalPart.mInfo, rpm.swapForTemplate);
                        originalPart.mMesh.OverrideMesh(rpm.swapForTemplate.mMesh);
                        Workspaces.AssemblyTable.INSTANCE.SetPartAsRemovedOnTable(originalPart);
                        // Removing the old key before adding the new one keeps the lookup at one
                        // entry per part; Add throws if the swap template is already a key.
                        configTemplateToPart.Remove(originalTemplate);
                        configTemplateToPart.Add(rpm.swapForTemplate, originalPart);
                        
                    }
                    else
                    {
                        Debug.Log(string.Format("Replacing: {0} -> {1}.", originalPart, rpm.swapForTemplate));
                        originalPart.mInfo = new InfoOnPart(originalPart.mInfo, rpm.swapForTemplate);
                        originalPart.mMesh.OverrideMesh(rpm.swapForTemplate.mMesh);
                        originalPart.SetToInfo(originalPart.mInfo);
                        configTemplateToPart.Remove(originalTemplate);
                        configTemplateToPart.Add(rpm.swapForTemplate, originalPart);
                    }
                }

                // When the replacement template has no port, the original part's ports are
                // withdrawn from the gun.
                if (!rpm.templateHasPort)
                {
                    List<Port> ports = originalPart.PortsForAttachments;
                    for (int i = 0; i < ports.Count; i++)
                    {
                        this.Ports.Remove(ports[i]);
                    }
                }
            }
            else
            {
                Debug.Log(string.Format("Trying to set to configuration, but no part for templates: {0}.", rpm.originalTemplate.ToStringElements()));
            }
        }

        //REMOVE ORIGINAL PART
        foreach (Template remove in newConf.RemoveParts)
        {
            Part p = GetPartByTemplate(remove);
            if (p)
            {
                p.gameObject.SetActive(false);
                p.mMesh.gameObject.SetActive(false);

                p.mStatus = StatusOfPart.Removed;
                // Removed parts leave Configuration and Ports, but they stay in the lookup and in
                // FullConfiguration.
                this.Configuration.Remove(p);
                if (p.PortsForAttachments.Count > 0)
                {
                    foreach (Port prt in p.PortsForAttachments)
                    {
                        this.Ports.Remove(prt);
                    }
                }

                // A part's info can name a different template than the part after a swap. When the
                // new configuration keeps that info template, the part registered under it is put
                // on the table, takes the info, and loses the Removed fault.
                if (!newConf.RemoveParts.Contains(p.mInfo.mTemplate))//For some reason some become identical - if not that identical parts need to be swapped
                {
                    Part prt = GetPartByTemplate(p.mInfo.mTemplate);
                    if (prt)
                    {
                        prt.PutOnTableImmediate();

                        //CRITICAL - this is not always identical, consider fry swapping machined hammer for hammer
                        prt.SetToInfo(p.mInfo);
                        prt.mInfo.RemoveFault(ExtraProperty.Removed);
                    }
                }

            }
            else
            {
                Debug.LogError(string.Format("Trying to set to configuration, but no part for template: {0}", remove));
            }
        }

        // Parts marked Removed that the configuration still needs try to take a good copy from the
        // inventory; if none is there they stay removed.
        foreach (Part p in Configuration)
        {
            if (p.mStatus == StatusOfPart.Removed)
            {
                InfoOnPart removedPartOldInfo = Inventory.INSTANCE.TakeOutGoodOnly(p);
                if (removedPartOldInfo != null)
                {
                    Debug.Log(string.Format("Removed part: {0}, found in inventory: {1}, placing.", p, removedPartOldInfo));
                    p.SetToInfo(removedPartOldInfo);
                    p.PutOnTableImmediate();
                    p.mInfo.RemoveFault(ExtraProperty.Removed);
                }
            }
        }

        Subconfig = newConf.ID;
        ConfigurationChangedEvent.Invoke(Subconfig);
    }

    /// <summary>
    /// Completes a queued modification. The rule must be in NeedToReplaceParts, because the indexer
    /// throws for an unknown key. The mesh and template are swapped, the lookup is re-keyed, and
    /// the rule is dequeued.
    /// </summary>
    public void ReplacePartTemplate(TemplGun.ReplacePartMesh r)
    {
        Part partToModify = NeedToReplaceParts[r];
        Debug.Log(string.Format("Modified part:{0}, {1}", partToModify, r));
        Template originalTemplate = partToModify.mTemplate;
        if (partToModify && originalTemplate != r.swapForTemplate)
        {
            partToModify.mMesh.OverrideMesh(r.swapForTemplate.mMesh);
            partToModify.mInfo.mTemplate = null;
            partToModify.mInfo.mTemplate = r.swapForTemplate;
            partToModify.SetToInfo(partToModify.mInfo); //SetToInfo checks if something changed as mTemplate

            configTemplateToPart.Remove(originalTemplate);
            configTemplateToPart.Add(r.swapForTemplate, partToModify);
            
            NeedToReplaceParts.Remove(r);
            Debug.Log(string.Format("Modified Part, from: {0} to: {1}.", originalTemplate.PartName, r.swapForTemplate));
        }
        else
        {
            Debug.LogError(string.Format("Replace Part Template, don't need to replace: {0} or no part: {1}.", r, partToModify));
        }
    }

    /// <summary>
    /// Uses the rule from SubconfigToSwapTo for this part's template. Machine-modification rules
    /// are left for ReplacePartTemplate(ReplacePartMesh); others swap the mesh and info and re-key
    /// the lookup without calling SetToInfo.
    /// </summary>
    public void ReplacePartTemplate(Part originalPart)
    {
        TemplGun.ReplacePartMesh r = ReplacePart(originalPart.mTemplate);
        if (r != null)
        {
            if (!r.ModifyOnMachine)
            {

                if (originalPart.mTemplate != r.swapForTemplate)
                {
                    originalPart.mMesh.OverrideMesh(r.swapForTemplate.mMesh);
                    originalPart.mInfo = new InfoOnPart(originalPart.mInfo, r.swapForTemplate);
                    configTemplateToPart.Remove(originalPart.mTemplate);
                    configTemplateToPart.Add(r.swapForTemplate, originalPart);
                    Debug.Log(string.Format("Replace Part Template: {0} -> {1}.", originalPart, r.swapForTemplate));
                }
            }
        }
    }

    /// <summary>
    /// Returns the first rule in the target configuration whose original templates include this
    /// one, or null when there is no target or no match.
    /// </summary>
    public TemplGun.ReplacePartMesh ReplacePart(Template originalTemplate)
    {
        if (SubconfigToSwapTo != null)
        {
            var replaceMeshes = SubconfigToSwapTo.ReplaceMeshes;
            for (int i = 0; i < replaceMeshes.Count; i++)
            {
                if (replaceMeshes[i].originalTemplate.Contains(originalTemplate))
                    return replaceMeshes[i];
            }
        }

        return null;
    }

    /// <summary>
    /// The configuration is restored first so that Configuration lines up with the saved parts.
    /// Attachments come next, and the test statuses and animator state come last.
    /// </summary>
    public void RestoreDataFromSave(Quest savedQuest, Save.SaveGun saveGunContainer)
    {
        RestoreGunConfig(saveGunContainer, savedQuest.CurrentPhase);
        LoadAttachments(saveGunContainer.currentAttachments);
        SetGunTesting(saveGunContainer);
    }

    private void RestoreGunConfig(Save.SaveGun saveGunContainer, Phase questPhase)
    {
        // Rebuilds the part list for the saved configuration; the saved part records are then
        // matched to it by index, so the save must hold at least Configuration.Count parts.
        SetToConfiguration(saveGunContainer.gunConfigurationIndex, false);

        Subconfig = saveGunContainer.gunConfigurationIndex;
        CurrentConfig = Subconfig;

        for (var index = 0; index < Configuration.Count; index++)
        {
            var part = this.Configuration[index];
            var partMesh = saveGunContainer.gunParts[index];

            part.RestoreDataFromSave(partMesh, questPhase, GetPartByID);
        }

        // When the save recorded a different target sub-configuration, the dump and replace lists
        // are rebuilt for it. Unlike GunAsessDisassembly, parts already removed are skipped, and a
        // part with kept identical twins takes info from each of them in turn, so the last one
        // applies.
        if (saveGunContainer.selectedSubconfigIndex >= 0 &&
            saveGunContainer.gunConfigurationIndex != saveGunContainer.selectedSubconfigIndex)
        {
            SubconfigToSwapTo = mTemplate.GetConfigByID(saveGunContainer.selectedSubconfigIndex);

            NeedToDumpParts.Clear();
            NeedToReplaceParts.Clear();
            for (int i = 0; i < Configuration.Count; i++)
            {
                if (SubconfigToSwapTo.RemoveParts.Contains(Configuration[i].mTemplate) && Configuration[i].mStatus != StatusOfPart.Removed)
                {
                    if (SubconfigToSwapTo.RemoveParts.Intersect(Configuration[i].mTemplate.IdenticalTo).Count() == Configuration[i].mTemplate.IdenticalTo.Count())
                    {
                        if (!NeedToDumpParts.Contains(Configuration[i]))
                            NeedToDumpParts.Add(Configuration[i]);
                        Configuration[i].mInfo.AddFault(ExtraProperty.NotNeededInConfiguration);
                    }
                    else // an identical part to one in Removes is present in current configuration, adding info - we will use part stuck to existing on gun debumented
                    {
                        for (int t = 0; t < Configuration[i].mTemplate.IdenticalTo.Count; t++)
                        {
                            if (!SubconfigToSwapTo.RemoveParts.Contains(Configuration[i].mTemplate.IdenticalTo[t]))
                            {
                                Configuration[i].SetToInfo(
                                    GetPartByTemplate(Configuration[i].mTemplate.IdenticalTo[t]).mInfo);
                            }
                        }
                    }
                }
                
                // The substance check is repeated once per required substance; the Contains check
                // keeps the part listed once.
                for (int substanceFeature = 0; substanceFeature < mQuest.RequiredSubstances.Count; substanceFeature++)
                {
                    if (Configuration[i].IsRequiringSubstanceChange(mQuest.RequiredSubstances))
                    {
                        if (!NeedToDumpParts.Contains(Configuration[i]))
                            NeedToDumpParts.Add(Configuration[i]);
                        Configuration[i].mInfo.AddFault(ExtraProperty.NeedsCustomReplacement);
                    }
                }
            }

            for (int i = 0; i < SubconfigToSwapTo.ReplaceMeshes.Count; i++)
            {
                TemplGun.ReplacePartMesh rpm = SubconfigToSwapTo.ReplaceMeshes[i];
                Part originalPart;
                if (GetPartByTemplates(rpm.originalTemplate, out originalPart))
                {
                    Template originalTemplate = originalPart.mTemplate;
                    if (originalTemplate != rpm.swapForTemplate)
                    {
                        if (rpm.ModifyOnMachine)
                        {
                            // A value of 2 is what RestoreGunConfig treats as already modified
                            // before the save: the swap is applied now instead of being queued
                            // again.
                            if (originalPart.mInfo.GetExtraProp(ExtraProperty.NeedsModification) == 2)
                            {
                                originalPart.mInfo = new InfoOnPart(originalPart.mInfo, rpm.swapForTemplate);
                                originalPart.mMesh.OverrideMesh(rpm.swapForTemplate.mMesh);
                                originalPart.SetMaterialToInfo();
                                configTemplateToPart.Remove(originalTemplate);
                                configTemplateToPart.Add(rpm.swapForTemplate, originalPart);
                            }
                            else
                            {
                                if (!NeedToReplaceParts.ContainsKey(rpm))
                                {
                                    NeedToReplaceParts.Add(rpm, originalPart); //add to dictionary of parts we need to modify directly on machine
                                }

                                originalPart.mInfo.AddFault(ExtraProperty.NeedsModification); //add fault to show udner Target info
                                originalPart.mInfo.SetExtraProp(ExtraProperty.NeedsModification, 1);
                            }
                        }
                        else if (originalPart.mStatus == StatusOfPart.Removed)
                        {
                            Workspaces.AssemblyTable.INSTANCE.RemovePartImmediate(originalPart);
                        }
                        else if (!NeedToDumpParts.Contains(originalPart))
                        {
                            NeedToDumpParts.Add(originalPart);
                            originalPart.mInfo.AddFault(ExtraProperty.NotNeededInConfiguration);
                            originalPart.mInfo.SetExtraProp(ExtraProperty.NotNeededInConfiguration, 1);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Matches the part's template PartID and returns the first configured part, or null.
    /// </summary>
    public Part GetPartByID(string partID)
    {
        for (int i = 0; i < Configuration.Count; i++)
        {
            if (Configuration[i].mTemplate.PartID == partID)
            {
                return Configuration[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Sums the modifier of configuration CurrentConfig, used as an index, and the modifiers of the
    /// installed attachments. Unlike GetStatValue it adds no base stat from the template.
    /// </summary>
    public float StatValue(GunStatisticsType type)
    {
        float mod = 0;

        mod += mTemplate.Configurations[CurrentConfig].GetStatisticsModificator(type);

        for (int i = 0; i < Ports.Count; i++)
        {
            if (Ports[i].AttachedToMe != null)
            {
                mod += Ports[i].AttachedToMe.GetStatisticsModificator(type);
            }
        }

        return mod;
    }

    /// <summary>
    /// A part counts as missing when it is absent from Configuration and the desired configuration
    /// does not remove it. A part whose info now points at another part through the lookup is a
    /// swap: both that part and the looked-up part are excluded, and they are removed from the
    /// result afterwards.
    /// </summary>
    public List<Part> ConfigMissingParts
    {
        get
        {
            List<Part> missingParts = new List<Part>();
            List<Part> parts = new List<Part>();
            List<Template> removed = mTemplate.Configurations[mQuest.DesiredSubConfigIndex].RemoveParts;

            for (int i = 0; i < FullConfiguration.Count; i++)
            {
                Part p = GetPartByTemplate(FullConfiguration[i].mInfo.mTemplate);

                if (p != FullConfiguration[i] && !removed.Contains(p.mTemplate))
                {
                    //we found parts that were replaced (e.g. machined hamer) we exclude the original one and old one from consideration (Galil ACE 21 Removal of Trigger quest)
                    parts.Add(p);
                    parts.Add(FullConfiguration[i]);
                }
                else if (!Configuration.Contains(FullConfiguration[i]) && !removed.Contains(FullConfiguration[i].mTemplate))
                {
                    missingParts.Add(FullConfiguration[i]);
                }
            }

            // Post process parts replaced - look Galil ACE 21 Removal of Trigger quest
            foreach (Part p in parts)
            {
                missingParts.Remove(p);
            }

            return missingParts;
        }
    }

    /// <summary>
    /// Returns the attachment on the first muzzle port, which is null when that port is empty, even
    /// if a later muzzle port is occupied.
    /// </summary>
    public Attachment IsMuzzleAttached
    {
        get
        {
            foreach (var port in Ports)
            {
                if (port.MuzzleAttachment)
                    return port.AttachedToMe;
            }

            return null;
        }
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder("|" + "Gun: " + mTemplate.GunName);


        if (mTemplate.Configurations.Count < 1)
            return (sb.ToString());
        // Uses CurrentConfig as the index and returns early when the template has no
        // configurations.
        sb.Append("Configuration: " + mTemplate.Configurations[CurrentConfig].Name);

        if (mQuest)
        {
            if (mQuest.IsOwnedGun)
                sb.Append(" that I own|");
            else
                sb.Append(string.Format(" from client: {0}|", mQuest.QuestClient));
        }

        return sb.ToString();
    }

    /// <summary>
    /// Unlike StatValue, the configuration is looked up by Subconfig ID, and the template's base
    /// stat is added. Example: config +2, one attachment +1 and base 10 give 13.
    /// </summary>
    public float GetStatValue(GunStatisticsType t)//combine exported template values with this values
    {
        float val = 0;
        var config = mTemplate.GetConfigByID(Subconfig);
        if (config != null)
        {
            val += config.GetStatisticsModificator(t);
        }

        foreach (Attachment a in GetAttachments)
        {
            val += a.GetStatisticsModificator(t);
        }

        val += mTemplate.GunStats.GetValue(t);

        return val;
    }

    /// <summary>
    /// True when at least one compatible port is free. Example: two compatible ports with one
    /// occupied give 2 &gt; 1, so true.
    /// </summary>
    public bool CanInstallAttachment(AtTemplate attachment)
    {
        int compatible = 0;
        int occupied = 0;
        for (int i = 0; i < Ports.Count; i++)
        {
            if (Ports[i].CompatibleAttachments.Contains(attachment))
            {
                compatible++;
                if (Ports[i].AttachedToMe != null)
                    occupied++;
            }
        }
        return compatible>0 && compatible>occupied;
    }

    /// <summary>
    /// Checks compatibility only and ignores whether the ports are occupied.
    /// </summary>
    public bool AttachmentCanBeInstalled(AtTemplate attachment)
    {
        for (int i = 0; i < Ports.Count; i++)
        {
            if (Ports[i].CompatibleAttachments.Contains(attachment))
            {
                return (true);
            }
        }
        return (false);
    }

    /// <summary>
    /// Returns whatever sits on the first occupied compatible port, which need not be this
    /// template.
    /// </summary>
    public Attachment PortAttachment(AtTemplate attachment)
    {
        for (int i = 0; i < Ports.Count; i++)
        {
            if (Ports[i].CompatibleAttachments.Contains(attachment) && Ports[i].AttachedToMe != null)
            {
                return Ports[i].AttachedToMe;
            }
        }

        return null;
    }
    /// <summary>
    /// Requires an exact template match on an occupied port.
    /// </summary>
    public bool IsAttachmentInstalled(AtTemplate attachment)
    {
        for (int i = 0; i < Ports.Count; i++)
        {
            if (Ports[i].AttachedToMe != null && Ports[i].AttachedToMe.PortTemplate == attachment)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Counts how many configured parts use each paint and reports the most-used one: a pattern's
    /// sprite when it has a pattern name, otherwise its color. Ties go to the first paint in the
    /// dictionary's enumeration order. It returns false with the defaults when no part is painted.
    /// </summary>
    public bool IsGunPainted(out Sprite mainPatternSprite, out Color mainColor)
    {
        mainPatternSprite = null;
        mainColor = Color.white;

        var usedPaints = new Dictionary<PaintData, int>();
        
        for (int i = 0; i < Configuration.Count; i++)
        {
            if (Configuration[i].mInfo.Paint == null)
                continue;
            if(usedPaints.ContainsKey(Configuration[i].mInfo.Paint))
            {
                usedPaints[Configuration[i].mInfo.Paint] += 1;
            }
            else
            {
                usedPaints.Add(Configuration[i].mInfo.Paint, 1);
            }
        }

        if (usedPaints.Count > 0)
        {
            PaintData mainPaint = usedPaints.FirstOrDefault(x => x.Value == usedPaints.Values.Max()).Key;
            if (mainPaint.PatternName == "")
            {
                mainColor = mainPaint.Color;
            }
            else
            {
                mainPatternSprite = mainPaint.PaintPatternSprite;
            }
            
            return true;
        }

        return (false);
    }
    //in c2 there are missing parts that need procurement
    public List<Template> PartsNeededForConfigurations(int c1, int c2)
    {
        List<Template> a1 = mTemplate.Configurations[c1].RemoveParts;
        List<Template> a2 = mTemplate.Configurations[c2].RemoveParts;
        List<Template> diff = new List<Template>();
        foreach(Template t in a1)
        {
            if(!a2.Contains(t))
            {
                diff.Add(t);
            }
        }
        return diff;
    }

    /// <summary>
    /// Lists broken or removed parts whose basic substance is among the given ones and whose
    /// template is made on this machine.
    /// </summary>
    public List<Part> GetPartsCanBeCreatedOnMachine(MachineToCreatePart machine, List<Substance> substances)
    {
        List<Part> parts = new List<Part>();
        for (int i = 0; i < Configuration.Count; i++)
        {
            if (Configuration[i].IsBroken || Configuration[i].mStatus == StatusOfPart.Removed)
            {
                if (substances.Contains(Configuration[i].mInfo.mBasicSubstance) &&
                    Configuration[i].mTemplate.canCreateOnMachine == machine)
                {
                    parts.Add(Configuration[i]);
                }
            }
        }

        return parts;
    }

    /// <summary>
    /// Outside the procurement phase it always answers false. Otherwise it reports whether any
    /// broken or removed part cannot be made on this machine from the given substances, the reverse
    /// of the filter in GetPartsCanBeCreatedOnMachine.
    /// </summary>
    public bool ArePartsNotAvailableToCreateOnMachine(MachineToCreatePart machine, List<Substance> substances)
    {
        if (mQuest.CurrentPhase != Phase.Procurement)
            return false;

        for (int i = 0; i < Configuration.Count; i++)
        {
            if (Configuration[i].IsBroken || Configuration[i].mStatus == StatusOfPart.Removed)
            {
                if (!substances.Contains(Configuration[i].mInfo.mBasicSubstance) ||
                    Configuration[i].mTemplate.canCreateOnMachine != machine)
                {
                    return true;
                }
            }
        }

        return false;
    }
    /// <summary>
    /// Swap-in templates from the target configuration for which no part exists yet.
    /// </summary>
    public List<Template> PartsRequiredForConfig() //parts available only to create
    {
        List<Template> temp = new List<Template>();
        if (SubconfigToSwapTo != null)
        {
            List<TemplGun.ReplacePartMesh> list = this.SubconfigToSwapTo.ReplaceMeshes;
            for (int i = 0; i < list.Count; i++)
            {
                if (GetPartByTemplate(list[i].swapForTemplate) == null)
                {
                    temp.Add(list[i].swapForTemplate);
                }
            }
        }

        return (temp);
    }

    /// <summary>
    /// Starts from the base value of configuration CurrentConfig. It subtracts a broken part's full
    /// price and half the price for a part that is rusty, dirty or bare; both deductions can apply
    /// to one part. It then adds the attachment prices. Example: base 100 with one broken rusty
    /// part priced 20 and one 15-priced attachment gives 100 - 20 - 10 + 15 = 85.
    /// </summary>
    public float GunValue
    {
        get
        {
            float value = mTemplate.Configurations[CurrentConfig].gunConfigBaseValue;
            for (int i = 0; i < Configuration.Count; i++)
            {
                if (Configuration[i].IsBroken)
                {
                    value -= Configuration[i].mTemplate.Price;
                }

                if (Configuration[i].IsRusty || Configuration[i].IsDirty || Configuration[i].IsBare)
                {
                    value -= Configuration[i].mTemplate.Price * 0.5f;
                }
            }

            for (int i = 0; i < Ports.Count; i++)
            {
                Attachment a = Ports[i].AttachedToMe;
                if (a != null)
                {
                    value += a.Price;
                }
            }

            return value;
        }
    }

    /// <summary>
    /// Returns the first damaged part recorded with this property, or null.
    /// </summary>
    public Part PartWithDamage(ExtraProperty damageType)
    {
        for (int i = 0; i < DamagedParts.Count; i++)
        {
            if (DamagedParts[i].mProperty == damageType)
                return DamagedParts[i].mPart;
        }

        return (null);
    }

    /// <summary>
    /// Unregisters at once because Destroy only takes effect at the end of the frame; OnDestroy
    /// repeats the check.
    /// </summary>
    public void RemoveAndDestroy()
    {
        if (ACTIVE_GUNS.Contains(this))
            ACTIVE_GUNS.Remove(this);
        Destroy(this.gameObject);
    }

    private void OnDisable()
    {
        ManageEvents.PortAttachmentChangedEvent.RemoveListener(OnAttachmentChanged);
    }

    /// <summary>
    /// Notifies every active Guns.Module found in the scene, unregisters the gun, and then runs the
    /// optional callback.
    /// </summary>
    void OnDestroy()
    {
        foreach (Guns.Module p in Object.FindObjectsOfType<Guns.Module>())
        {
            p.OnGunDestroyed(this);
        }

        if (ACTIVE_GUNS.Contains(this))
            ACTIVE_GUNS.Remove(this);

        if (OnDestroyAction!=null)
            OnDestroyAction.Invoke();
    }
    
    /// <summary>
    /// Links a test part to its testing data, a UnityEvent wrapping the animator call, and the
    /// label shown on scan. The empty constructor supports serialization and keeps the default
    /// label.
    /// </summary>
    [Serializable]
    public class PartToTestAction
    {
        public Part mPart;
        public TestingData mTesting;
        public UnityEngine.Events.UnityEvent mEvent;
        /// <summary>
        /// The initializer runs for both constructors; the parameterized one then replaces the
        /// label with its description.
        /// </summary>
        public string OnScanInfo = I2.Loc.LocalizationManager.GetTranslation("Workspace/L_GUN_CLICK_TO_TEST_TEMP");

        public PartToTestAction()
        {
        }

        public PartToTestAction(Part p, TestingData testing, UnityEngine.Events.UnityAction a, string description)
        {
            mPart = p;
            mTesting = testing;
            mEvent = new UnityEngine.Events.UnityEvent();
            mEvent.AddListener(a);
            OnScanInfo = description;
        }
    }
}
