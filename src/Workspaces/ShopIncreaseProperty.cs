/*
 * Extends property eligibility so the template must be listed and the first modification must
 * still be below its value. An empty Modifications list gives false.
 */
using System.Linq;
using UnityEngine;

namespace Workspaces {
    public class ShopIncreaseProperty : ShopModifyProperty {
        public override bool Eligible(InfoOnPart i) {
            if (EligibleParts.Contains(i.mTemplate))
                foreach (PartProperty prop in Modifications)
                    if (i.GetExtraProp(prop.Key) >= prop.Value)
                        return false;
                    else
                        return true;

            return false;
        }
    }
}
