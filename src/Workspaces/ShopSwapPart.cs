/*
 * A shop operation for listed templates that, when finished, replaces the part's template with
 * ResultOfOperation.
 */
using System.Linq;
using UnityEngine;

namespace Workspaces {
    public class ShopSwapPart : ShopOperation {
        public Template[] EligibleParts;
        public Template ResultOfOperation;

        public override void FinishOperation(InfoOnPart i) {
            i.mTemplate = null;
            i.mTemplate = ResultOfOperation;
        }

        public override bool Eligible(InfoOnPart i) {
            return EligibleParts.Contains(i.mTemplate);
        }
    }
}
