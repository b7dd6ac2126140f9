/*
 * Workspace machine that, on an empty-handed click, gathers the parts it can work on from the gun
 * on the assembly table. These are damaged parts whose info has an operation in Operations, and
 * replacement parts whose template matches a modify operation's original template. The handler
 * returns true only if parts were found and no operation is running. PartChosen starts the
 * operation that matches a chosen part's info.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Workspaces
{
    public class Machine : Interactive
    {
        public string UIInfoFix = "Machine\nYou can fix faulty parts here.";
        public string UIInfoNothing = "Machine\nNone of the parts you have right now can be fixed on it.";

        public MachineOperations Operations;

        public bool DEV_Verbose;

        protected override void Awake()
        {
            base.Awake();

            if (Operations == null)
            {
                Debug.LogError($"{this} doesn't have dependencies!");
            }
        }

        protected override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// Returns false while an operation runs or when nothing usable is found;
        /// Interactive.OnClick does not read this result.
        /// </summary>
        public override bool OnNothingPresented()
        {
            if (Operations.IsOpRunningNow) return false;

            List<Part> usables = GetUsableParts();
            if (usables.Count > 0)
            {
                ShowUI(usables);
                return true;
            }
            else
            {
                return false;
            }
        }
        
        List<Part> GetUsableParts()
        {
            var r = new List<Part>();

            StringBuilder builder = new StringBuilder("Got usable parts: ");

            Gun workedOnGun = AssemblyTable.INSTANCE.CurrentlyWorkedOnGun;

            if (workedOnGun)
            {
                foreach (var d in workedOnGun.DamagedParts)
                {
                    if (CanBeUsed(d))
                    {
                        r.Add(d.mPart);
                        builder.Append($"d: {d} ");
                    }
                }

                // Indexing by kvp.Key yields the same part as kvp.Value; null entries are skipped.
                foreach (var kvp in workedOnGun.NeedToReplaceParts)
                {
                    Part replaceFrom = workedOnGun.NeedToReplaceParts[kvp.Key];
                    if (replaceFrom)
                    {
                        foreach (var opMod in Operations.ModifyPartsOps)
                        {
                            // A part is added once for each matching modify operation, so it can
                            // appear more than once.
                            if (opMod.OriginalTemplate == replaceFrom.mTemplate)
                            {
                                r.Add(replaceFrom);
                                builder.Append($"r: {replaceFrom} ");
                            }
                        }
                    }
                }
            }

            // The collected list is logged only when DEV_Verbose is set.
            if (DEV_Verbose)
            {
                Debug.Log(builder);
            }
            return r;
        }

        private void ShowUI(List<Part> usable)
        {

        }

        /// <summary>
        /// Overload for a damage record, separate from the parameterless CanBeUsed that drives the
        /// cursor prompt.
        /// </summary>
        bool CanBeUsed(Damage d)
        {
            return Operations.GetOperation(d.mPart.mInfo) != null;
        }

        /// <summary>
        /// Does nothing for a null part. The operation is looked up by the given info and started
        /// only if one exists.
        /// </summary>
        void PartChosen(InfoOnPart i, Part p)
        {
            if (p == null) return;

            MachineOperations.OpDetails op = Operations.GetOperation(i);
            if (op != null)
            {
                Operations.StartOperation(p, op);
            }

            Gun workedOnGun = AssemblyTable.INSTANCE.CurrentlyWorkedOnGun;
            if (workedOnGun)
            {
                // The scan stops at the first entry whose original templates contain the chosen
                // part's template.
                foreach (var replaceKvp in workedOnGun.NeedToReplaceParts)
                {
                    var originalTemplate = replaceKvp.Key.originalTemplate;
                    if (originalTemplate.Contains(p.mTemplate))
                    {
                        return;
                    }
                }
            }
        }
    }
}
