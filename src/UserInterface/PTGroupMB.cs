/*
 * A button hook that filters the shop's parts list by its assigned part group.
 */
using UnityEngine;

namespace UserInterface
{
    internal class PTGroupMB : MonoBehaviour
    {
        public ShopForBasicParts Shop;
        public PtGroup mGroup;

        public void Display()
        {
            Shop.UserSetFilterByGroup(mGroup);
        }
    }
}
