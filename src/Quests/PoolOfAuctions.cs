using System.Collections.Generic;
using UnityEngine;

namespace Quests
{
    [CreateAssetMenu(menuName = "Gunsmith/PoolOfAuctions")]
    public class PoolOfAuctions : ScriptableObject
    {
        public string ID = "default";
        public int AuctionsPerGenerate = 5;
        public List<AuctionItem> AuctionPrefabs = new List<AuctionItem>();

        public bool GetByName(string nameKey, out AuctionItem result)
        {
            foreach (AuctionItem item in AuctionPrefabs)
            {
                if (item.NameKey == nameKey)
                {
                    result = item;
                    return true;
                }
            }

            result = null;
            return false;
        }

        /// <summary>
        /// By filtering out already used auctions we ensure that never will an auction item show up twice so no unintentional duplicates will occur.
        /// </summary>
        /// <param name="used"></param>
        public List<AuctionItem> GetAvailable(List<Save.SaveAuction> used)
        {
            List<AuctionItem> availableItems = new List<AuctionItem>(AuctionPrefabs);

            // With 10 prefabs, 5 per generate and 5 used, 10 <= 10 so filtering runs; with 6 used it
            // repeats the pool.
            if (used.Count + AuctionsPerGenerate <= availableItems.Count)
            {
                // The outer loop repeats the same removal; after the first pass the rest change
                // nothing.
                for (int i = 0; i < AuctionsPerGenerate; i++)
                {
                    foreach (AuctionItem pref in AuctionPrefabs)
                    {
                        foreach (Save.SaveAuction saved in used)
                        {
                            if (pref.NameKey == saved.AuctionNameKey)
                            {
                                availableItems.Remove(pref);
                            }
                        }
                    }
                }
            }
            else
            {
                Debug.LogWarning("Player used up auction pool: " + ID + "! Repeating old auctions...");
            }

            return availableItems;
        }
    }
}
