using UnityEngine;

namespace Quests
{
    ///This script allows to take pictures of a quest gun.
    ///USE IN EDITOR ONLY!

    class AuctionAutoPhoto : MonoBehaviour
    {
        public AuctionItem          Auction;
        public RenderTexture        Render;
        public Transform            GunLocator;
        public bool                 SpawnGun;
        /// <summary>
        /// Editor project path where the sprites are written.
        /// </summary>
        public string               SpritePath = "Assets/Placeholders/Prefabs/Auctions/Sprites";
        
        private Gun currentGun;
        private Quest currentQuest;
    }
}
