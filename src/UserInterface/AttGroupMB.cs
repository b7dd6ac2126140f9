/*
 * Hands the assigned attachment group to the shop's Display when Display is called.
 */
using UnityEngine;

namespace UserInterface
{
    public class AttGroupMB : MonoBehaviour
    {
        public ShopForAttachments Shop;
        
        public AttGroup mGroup;

        public void Display()
        {
            this.Shop.Display(this.mGroup);
        }
    }
}
