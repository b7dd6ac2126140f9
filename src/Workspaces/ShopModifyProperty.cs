/*
 * A shop operation for listed templates. Finishing writes each modification into the part's extra
 * properties, and later entries with the same key overwrite earlier ones.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Workspaces {
    public class ShopModifyProperty : ShopOperation {
        public Template[] EligibleParts;
        public List<PartProperty> Modifications;

        public override bool Eligible(InfoOnPart i) {
            return EligibleParts.Contains(i.mTemplate);
        }

        public override void FinishOperation(InfoOnPart i) {
            foreach(PartProperty prop in Modifications) {
                Debug.Log($"Setting: {prop.Key} to {prop.Value} for {i}");
                i.SetExtraProp(prop.Key, prop.Value);
            }
        }
    }
}
