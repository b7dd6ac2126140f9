/*
 * Drives the assembly-table tutorial. The base tutorial calls GetStep with a step index, and each
 * step returns a localized help key and the UI rectangle to point at; the step is also recorded so
 * Update can animate it. Steps 4 and 5 find a workspace option by its translated label and flip
 * its toggle on and off every InteractiveVisualDelay seconds. Step 6 leaves the
 * complete-disassembly option switched on. SkipStepTo drops the steps that need an assembly or
 * disassembly phase, and TryFirstOpen runs when the phase event reports Disassembly.
 */
using UnityEngine;

namespace UserInterface
{
    class AssemblyTutorial : UITutorial
    {
        string initialKey = "Help/AssemblyInitial";
        string goalsKey = "Help/AssemblyGoals";
        string partKey = "Help/AssemblyPart";
        string optionsKey = "Help/AssemblyOptions";
        string exploadedKey = "Help/AssemblyExploaded";
        string navKey = "Help/AssemblyNav";
        string fullDisKey = "Help/AssemblyFullDis";
        string leaveKey = "Help/AssemblyLeave";

        /// <summary>
        /// Length in seconds of each on or off half of the toggle animation, so a full cycle lasts
        /// twice this.
        /// </summary>
        [SerializeField] float InteractiveVisualDelay = 2f;

        [SerializeField]
        RectTransform goalsWindow;
        [SerializeField]
        RectTransform partWindow, optionsArea, navigationArea, leaveArea;

        /// <summary>
        /// Last half-cycle state seen by PingOrPong, so the action runs only when that state
        /// changes.
        /// </summary>
        bool ping = false;

        /// <summary>
        /// Option found in step 4 or 5 whose toggle is being animated; cleared in step 6 and on
        /// Close.
        /// </summary>
        WorspaceSettingsDisplay currentSetting = null;

        /// <summary>
        /// True in the Assembly and Disassembly phases; SkipStepTo uses it to skip steps that need
        /// one of them.
        /// </summary>
        bool currentPhaseCondition
        {
            get
            {
                return Quest.CURRENT_PHASE == Phase.Assembly || Quest.CURRENT_PHASE == Phase.Disassembly;
            }
        }

        private void Start()
        {
            ManageEvents.AssemblyPhaseEvent.AddListener(OnAssemblyPhase);
        }

        private void OnDestroy()
        {
            ManageEvents.AssemblyPhaseEvent.RemoveListener(OnAssemblyPhase);
        }
        private void Update()
        {
            // Runs every frame for the active step: steps 4 and 5 blink the chosen option, and
            // step 2 keeps the current gun's root part in the part details panel.
            switch (currentStep)
            {
                case 4:
                    PingOrPong(ToggleTheToggle);
                    break;
                case 5:
                    PingOrPong(ToggleTheToggle);
                    break;
                case 2:
                    ManageEvents.ShowPartDetails.Invoke(Quest.CURRENT_GUN.mRootPart, false);
                    break;
                default:
                    break;
            }
        }

        void PingOrPong(System.Action<bool> action)
        {
            // With the default delay of 2 the cycle is 4 seconds: at 5 s the remainder 1 gives
            // false, and at 7 s the remainder 3 gives true.
            bool p = Time.timeSinceLevelLoad % (InteractiveVisualDelay * 2) > InteractiveVisualDelay;
            // Invokes only on a change, so the action fires once per half cycle rather than every
            // frame.
            if (p != ping)
            {
                ping = p;
                action?.Invoke(p);
            }
        }

        void ToggleTheToggle(bool b)
        {
            if (currentSetting)
            {
                currentSetting.ToggleTheToggle(b);
                window.gameObject.SetActive(true);
            }
        }

        void OnAssemblyPhase(Phase p)
        {
            if (p == Phase.Disassembly)
            {
                TryFirstOpen();
            }
        }

        public override bool GetStep(int step, out TutorialData stepData, TutorialWindow window)
        {
            Debug.Log("Assembly tutorial step: " + step + ".");

            // Each step asks for the workspace settings to be shown before its data is built.
            ManageEvents.ShowWorkspaceSettings.Invoke(true);

            // Stored so ToggleTheToggle and step 6 can reactivate the tutorial window later.
            this.window = window;
            currentStep = step;
            switch (step)
            {
                case 0:
                    stepData = new TutorialData(initialKey, null);
                    break;
                case 1:
                    stepData = new TutorialData(goalsKey, goalsWindow, false, 3);
                    break;
                case 2:
                    stepData = new TutorialData(partKey, partWindow, false);
                    break;
                case 3:
                    stepData = new TutorialData(optionsKey, optionsArea);
                    break;
                case 4:
                    // The exploded-mode option is matched by its translated label, so the match
                    // follows the current language; if nothing matches, ex stays null and the step
                    // points at nothing.
                    WorspaceSettingsDisplay[] explosionOptions = optionsArea.GetComponentsInChildren<WorspaceSettingsDisplay>();

                    string explodedLocKey = I2.Loc.LocalizationManager.GetTranslation("Workspace/OPTION_EXPLOADED_MODE");

                    RectTransform ex = null;
                    foreach (var go in explosionOptions)
                    {
                        if (go.IdentifyByLocKey(explodedLocKey))
                        {
                            ex = go.GetComponent<RectTransform>();
                            currentSetting = null;
                            currentSetting = go;
                            break;
                        }
                    }

                    stepData = new TutorialData(exploadedKey, ex);
                    break;
                case 5:
                    WorspaceSettingsDisplay[] fullOptions = optionsArea.GetComponentsInChildren<WorspaceSettingsDisplay>();

                    string nKey = I2.Loc.LocalizationManager.GetTranslation("Workspace/OPTION_COMPLETE_DISASSEMBLY");

                    // Switches the exploded-mode option from step 4 off before the reference is
                    // replaced.
                    currentSetting?.ToggleTheToggle(false);

                    RectTransform fs = null;
                    foreach (var go in fullOptions)
                    {
                        if (go.IdentifyByLocKey(nKey))
                        {
                            fs = go.GetComponent<RectTransform>();
                            currentSetting = null;
                            currentSetting = go;
                            break;
                        }
                    }
                    stepData = new TutorialData(fullDisKey, fs);
                    break;

                case 6:
                    // Leaves the complete-disassembly option switched on and drops the reference
                    // so no later step touches it.
                    if (currentSetting)
                    {
                        currentSetting.ToggleTheToggle(true);
                        currentSetting = null;
                        window.gameObject.SetActive(true);
                    }
                    stepData = new TutorialData(navKey, navigationArea, false, 3);
                    break;
                case 7:
                    stepData = new TutorialData(leaveKey, leaveArea, true);
                    break;
                default:
                    // Any index past 7 ends the tutorial: the step becomes -1 and false is
                    // returned with empty data.
                    currentStep = -1;
                    stepData = new TutorialData();
                    return false;
            }
            return true;
        }

        public override int SkipStepTo(int step)
        {
            // Outside the assembly and disassembly phases, a jump to step 1 lands on 2 and a jump
            // to 4 lands on 6, skipping the goals step and both option steps.
            if (step == 1)
            {
                if (!currentPhaseCondition)
                {
                    step = 2;
                }
            }

            else if (step == 4 && !currentPhaseCondition)
            {
                step = 6;
            }
            return step;
        }

        public override bool BlockTutorialOutOfWorkspace()
        {
            // True, meaning blocked, whenever the player is not at the assembly table.
            return Player.CURRENT_WORKSPACE == null || Player.CURRENT_WORKSPACE != Workspaces.AssemblyTable.INSTANCE;
        }

        public override void Close()
        {
            base.Close();

            // Forgets the animated option so a reopened tutorial does not start with a stale one.
            currentSetting = null;
        }


    }
}
