/*
 * A button hook that clears the shop's gun filter when IsClearTag is set, and otherwise filters
 * the shop by Tag.
 */
using UnityEngine;

namespace UserInterface
{
    internal class GunGroupMB : MonoBehaviour
    {
        public TagOfGun Tag;
        public bool IsClearTag;
        public ShopForBasicParts Shop;

        public void SetFilter()
        {
            if (IsClearTag) { Shop.UserClearFilterByGun(); return;}
            Shop.UserSetFilterByGun(Tag);
        }
    }
}
