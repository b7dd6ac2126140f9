/*
 * Works with the assembly table as the place where dumpable parts go in and replacement parts come
 * out. Update flashes an outline and tints the listed renderers green while the bucket has
 * something useful to do. TryPutPartInto moves a part into the bucket, hides it and reports it to
 * the table. GetPartFrom takes the part's data out of the inventory and moves its mesh from the
 * bucket back to its disassembled locator. Clicks, grab releases and TryInteract all lead into
 * these two paths, gated by the quest phase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using EPOOutline;

namespace Workspaces
{
    public class BucketOfParts : MonoBehaviour, IClickable, IGrabPartTarget
    {
        public AssemblyTable mAssemblyTable;
        public float transitionTime = 0.5f;
        public LeanTweenType transtionTween = LeanTweenType.easeInOutSine;

        public string InventoryWindowDescription = "Parts compatible with the current gun in the bucket.\n";

        public List<Renderer> Renderers;
        public Outlinable mOutline;
        /// <summary>
        /// Period passed to Mathf.PingPong. With 0.3 the value runs 0→0.3→0 over 0.6 s and is below
        /// 0.15 for a continuous 0.3 s of each cycle, so the outline blinks 0.3 s on and 0.3 s off.
        /// </summary>
        public float flashingFrequency = 0.3f;

        /// <summary>
        /// Builds a new delegate on each access, refocusing the table with the same arguments used
        /// after a dump.
        /// </summary>
        System.Action LookAtMyAssTable => () =>
        {
            mAssemblyTable.Focus(-1000, 0.1f);
        };

        private void Awake()
        {
            // Disabling the component stops Update from running, so the later code never reaches a
            // null table or outline.
            if (mAssemblyTable == null || mOutline == null)
            {
                Debug.LogError($"{this} doesn't have dependencies!");
                enabled = false;
                return;
            }
        }


        // Update is called once per frame
        void Update()
        {
            // Reset every frame, so the outline stays lit only in the "on" half of the blink and
            // only while a condition below holds.
            mOutline.enabled = false;

            if (Mathf.PingPong(Time.timeSinceLevelLoad, flashingFrequency) < flashingFrequency * 0.5f)
            {
                if (mAssemblyTable && mOutline != null)
                {
                    if (HasSomePartForAssemblyTable)
                    {
                        mOutline.enabled = true;
                    }

                    // In these phases the bucket also blinks when the part currently held at the
                    // table passes CanDump.
                    if (Quest.CURRENT_PHASE == Phase.DumpToConfig || Quest.CURRENT_PHASE == Phase.Procurement)
                    {
                        if (CanDump(AssemblyTable.INSTANCE.CurrentlyWorkedOnPart))
                        {
                            mOutline.enabled = true;
                        }
                    }
                }
            }
            // Renderer tint follows the final outline state: green while lit, white otherwise.
            if (mOutline.enabled)
            {
                foreach (Renderer r in Renderers)
                {
                    r.material.color = Color.green;
                }
            }
            else
            {
                foreach (Renderer r in Renderers)
                {
                    r.material.color = Color.white;
                }
            }
        }

        public bool HasSomePartForAssemblyTable
        {
            get
            {
                // Only in Procurement with the player at the table. It gathers the templates of
                // removed parts and is true when the inventory holds a good part matching any of
                // them. With nothing removed it is false.
                if (Quest.CURRENT_PHASE == Phase.Procurement && Player.INSTANCE.CurrentWorkspace == AssemblyTable.INSTANCE)
                {
                    var g = Quest.CURRENT_GUN;
                    var missing = new List<Template>();
                    foreach (Part p in g.Configuration)
                    {
                        if (p.mStatus == StatusOfPart.Removed)
                        {
                            missing.Add(p.mTemplate);
                        }
                    }

                    if (missing.Count > 0 && Inventory.GET_PARTS(i => i.IsGood && missing.Contains(i.mTemplate)).Count > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        public void WaitAndLookAtBucket(float waitTime = 1f)
        {
            StartCoroutine(WaitAndLookRoutine(waitTime));
        }
        private System.Collections.IEnumerator WaitAndLookRoutine(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            ManageEvents.CameraFocusEvent.Invoke(transform, -1, -1);
        }


        // Put a part in
        public bool TryPutPartInto(Part p, System.Action onComplete = null)
        {
            Debug.Log($"Trying to put part into {this}, {p}, it is in NeedToDump = {p.mGun.NeedToDumpParts.Contains(p)}");

            if (!CanDump(p))
            {
                return false;
            }

            // Marking the part InTransit makes CanDump fail for it, and disabling the collider
            // stops it being clicked, so it cannot be dumped twice while it is moving.
            p.mStatus = StatusOfPart.InTransit;
            p.mMesh.mCollider.enabled = false;

            // Move ends with the status set to Removed. The callback hides the mesh, notifies the
            // table, detaches the part from its boss, runs onComplete and refocuses the table.
            p.Move(transform, transitionTime, transtionTween, StatusOfPart.Removed, () =>
            {
                p.mMesh.mRenderer.enabled = false;
                mAssemblyTable.OnPutIntoBucket(p, this);
                p.mBoss = null;

                if (!p.IsBroken)
                {
                    Inventory.STORE(p);
                }

                onComplete?.Invoke();
                mAssemblyTable.Focus(-1000, 0.1f);
            });
            return true;
        }

        // Take a part out
        public bool GetPartFrom(Part p)
        {
            // Fails with an error log when the inventory cannot hand the part back. Otherwise the
            // stored info is written onto the part and its faults are re-rolled from the gun's
            // quest.
            if (Inventory.INSTANCE.CanTakeOut(p))
            {
                p.SetToInfo(Inventory.INSTANCE.TakeOut(p));                
                p.mInfo.SetFaults(p.mGun.mQuest);
            }
            else
            {
                Debug.LogError("Somehow part " + p + " was not in the bucket but it tried to GetPartFrom it");
                return false;
            }

            p.mStatus = StatusOfPart.InTransit;
            p.mMesh.mRenderer.enabled = true;
            // The mesh starts at the bucket so it is seen rising out of it. The collider and the
            // table as boss come back only when the move completes.
            p.mMesh.transform.position = transform.position;

            p.Move(p.locatorDisassembled, transitionTime, transtionTween, StatusOfPart.OnTable, () =>
            {
                p.mMesh.mCollider.enabled = true;
                p.mBoss = mAssemblyTable;
            });
            return true;
        }
        /// <summary>
        /// Applies the info to every configuration part with a matching template, and each of those
        /// goes through GetPartFrom.
        /// </summary>
        public void GetPartFrom(InfoOnPart i, Gun g)
        {
            foreach (Part p in g.Configuration)
            {
                if (p.mTemplate == i.mTemplate)
                {
                    p.SetToInfo(i);
                    GetPartFrom(p);
                }
            }
        }
        public void GetPartsFrom(Dictionary<InfoOnPart, Part> parts)
        {
            // Does nothing when no gun is on the table.
            Gun g = AssemblyTable.INSTANCE.CurrentlyWorkedOnGun;
            if (g == null)
            {
                return;
            }
            foreach (var p in parts)
            {
                GetPartFrom(p.Key, g);
            }
        }
        public bool OnScan(bool cursorPointing = true)
        {
            ManageEvents.SetCursorActive.Invoke();
            return true;
        }

        /// <summary>
        /// Clicks count only while the player is at this bucket's own table.
        /// </summary>
        public bool OnClick()
        {
            return Player.INSTANCE.CurrentWorkspace == mAssemblyTable && TryInteract();
        }
        public bool OnPress(int id)
        {
            return false;
        }

        public bool TryInteract()
        {
            // Outside Disassembly and Procurement the bucket ignores interaction.
            if (Quest.CURRENT_PHASE != Phase.Disassembly && Quest.CURRENT_PHASE != Phase.Procurement)
            {
                return false;
            }
            // A part held at the table is offered for dumping, and true is returned whatever
            // TryPutPartInto decides.
            if (mAssemblyTable.CurrentlyWorkedOnPart)
            {
                TryPutPartInto(mAssemblyTable.CurrentlyWorkedOnPart, () => mAssemblyTable.Focus(-1000, 0.1f));
                return true;
            }
            else if (Quest.CURRENT_PHASE == Phase.Procurement)
            {
                if (mAssemblyTable.CurrentlyWorkedOnGun)
                {
                    Debug.Log("User tries to pick part from: " + this);
                    var gun = mAssemblyTable.CurrentlyWorkedOnGun;
                    if (gun != null)
                    {
                        List<Template> partsMissingInTheGun = new List<Template>();
                        foreach (Part p in gun.Configuration)
                        {
                            if (p.mStatus == StatusOfPart.Removed)
                            {
                                partsMissingInTheGun.Add(p.mTemplate);
                            }
                        }
                        if (partsMissingInTheGun.Count > 0)
                        {
                            // Without a held part in Procurement, asks the inventory for this
                            // gun's available parts, filtered to good parts whose template is
                            // missing from the gun.
                            Inventory.GET_AVAILABLE_PARTS(false, mAssemblyTable.CurrentlyWorkedOnGun.GunName,
                                i => partsMissingInTheGun.Contains(i.mTemplate) && i.IsGood);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A part can be dumped only when it is non-null, free of subparts, broken, has no mDamage
        /// and is either on the table or in interaction.
        /// </summary>
        private bool CanDump(Part p)
        {
            if (p == null)
            {
                return false;
            }
            return p.IsSubpartsFree && p.IsBroken && !p.mDamage && (p.mStatus == StatusOfPart.InInteraction || p.mStatus == StatusOfPart.OnTable);
        }

        public bool OnGrab()
        {
            return false;
        }

        /// <summary>
        /// As a grab target, releasing a held part over the bucket tries to dump it. A null release
        /// is ignored.
        /// </summary>
        public void OnGrabEnded(Part partHeld)
        {
            Debug.Log($"Grab ended on {this} trying to put part into: {partHeld}");
            if(partHeld == null)
            {
                return;
            }
            TryPutPartInto(partHeld);
        }
    }
}
