/*
 * Machine component that keeps a material inventory with one count per Substance. When interacted
 * with while no machine operation is running, it logs that its UI is shown. Awake sets every
 * Substance to zero and then adds ten each of wood, aluminium, polymer and steel. StoreMaterial
 * and UsedMaterial adjust the counts afterwards. Operations must be assigned, because
 * OnNothingPresented reads it.
 */
using UnityEngine;
using System.Collections.Generic;
using Workspaces;
    
namespace Machines
{
    [System.Obsolete("Cleaning up flow, part maker is discarded, we make parts same as other machine operations - only for current gun")]
    public class PartMaker : Interactive
    {
        public MachineOperations Operations;

        public string UIInfo = "Machine\nYou can make new parts here.";
        public Dictionary<Substance, int> AvailableMaterial = new Dictionary<Substance, int>();
    
        protected override void Awake()
        {
            base.Awake();
            if (Operations == null)
            {
                Debug.LogError($"{this} doesn't have dependencies!");
            }

            // Because every enum value is seeded, a count exists for any defined Substance, so
            // UsedMaterial's indexer finds its key.
            foreach (Substance item in System.Enum.GetValues(typeof(Substance)))
            {
                AvailableMaterial.Add(item, 0);
            }
        
            Debug.Log($"DEV: Adding some material stock to {this}");
            StoreMaterial(Substance.wood, 10);
            StoreMaterial(Substance.aluminium, 10);
            StoreMaterial(Substance.polymer, 10);
            StoreMaterial(Substance.steel, 10);
        }

        protected override void Update()
        {
            base.Update();
            Debug.LogWarning($"Set a new way of deactivating {this} after IsInterative removed");
        }
    
        public override bool OnNothingPresented()
        {
            // While an operation runs, no UI is shown and false is returned.
            if (Operations.IsOpRunningNow)
            {
                return false;
            }

            ShowUI();
            return true;
        }

        public void StoreMaterial(Substance s, int i)
        {
            // Adds to an existing count or creates the entry. For example, storing 10 on an
            // existing 10 gives 20.
            if (!AvailableMaterial.ContainsKey(s))
            {
                AvailableMaterial.Add(s, i);
            }
            else
            {
                AvailableMaterial[s] += i;
            }
        }

        public void StoreMaterial(Substance s)
        {
            if (!AvailableMaterial.ContainsKey(s))
            {
                AvailableMaterial.Add(s, 1);
            }
            else
            {
                AvailableMaterial[s]++;
            }
        }
    
        public void UsedMaterial(Substance s)
        {
            // Decrements by one with no lower-bound check, so 0 becomes -1.
            AvailableMaterial[s]--;
        }

        void ShowUI()
        {
            Debug.Log($"Showing make parts UI for: {Operations} by: {this}");
        }
    }
}
