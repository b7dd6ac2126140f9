// The data that contracts, auctions, mail and paints rest on, in their plainest working form: the clients, the
// contracts (Quest prefabs: the two that every new game starts with and the level's pool of random ones, each with
// the parts it comes with dirty, rusty, damaged or missing), the player levels with their progression mail, the
// auctions pool, the letters, the paint patterns and the loading screen's tips.
using System.Collections.Generic;
using Quests;
using UnityEngine;

namespace Start
{
    public static partial class GameData
    {
        public static ClientSet Clients;
        public static NPC Boss;
        public static readonly List<GameObject> StartingContracts = new List<GameObject>();
        public static readonly List<Level> Levels = new List<Level>();
        public static GameObject QuestForAuction;
        public static PoolOfAuctions Auctions;
        public static Mail WelcomeMail, ProgressionMail;
        public static readonly List<Pattern> Patterns = new List<Pattern>();
        public static readonly List<LoadingTipData> LoadingTips = new List<LoadingTipData>();

        private static bool built;

        /// <summary>Makes the data once per run: templates and prefabs outlive every scene, as assets do.</summary>
        public static void Build()
        {
            if (built)
                return;
            built = true;
            BuildGuns();

            Clients = ScriptableObject.CreateInstance<ClientSet>();
            Clients.name = "Clients";
            Clients.Names = new[] { "John", "Mary", "Peter", "Anna", "Robert", "Linda" };
            Clients.Surnames = new[] { "Miller", "Novak", "Walker", "Kowalski", "Fischer" };
            Clients.MailProviders = new[] { "mail.example", "post.example" };
            Boss = ScriptableObject.CreateInstance<NPC>();
            Boss.NameLocKey = "Mail/BOSS_NAME";
            Boss.SurnameLocKey = "Mail/BOSS_SURNAME";
            Boss.Email = "boss@workshop.example";

            StartingContracts.Add(Contract("PISTOL_CLEANUP", Pistol, 250, 60, dirty: 2, rusty: 1));
            StartingContracts.Add(Contract("SHOTGUN_REPAIR", Shotgun, 400, 150, dirty: 1, damaged: 1, missing: 1));
            Level first = NewLevel("Level1", 2, Contract("PISTOL_REPAIR", Pistol, 300, 120, damaged: 1, missing: 1),
                Contract("SHOTGUN_CLEANUP", Shotgun, 280, 60, dirty: 2), Contract("PISTOL_RUST", Pistol, 320, 80, rusty: 2),
                Contract("SHOTGUN_RUST", Shotgun, 360, 100, rusty: 2, dirty: 1));
            Quest progression = Contract("PROGRESSION_RUST", Shotgun, 600, 200, rusty: 3).GetComponent<Quest>();
            progression.mQuestID = QuestID.RustRemoval;
            first.ProgressionQuestPrefab = progression;
            NewLevel("Level2", 3, first.ContractsPool.ConvertAll(c => c.QuestPrefab.gameObject).ToArray());

            WelcomeMail = NewMail("WELCOME", 1, new Mail.MailButton { ButtonTextLocKey = "Mail/B_OPEN_JOBS", Command = "JumpToTab", Argument = 0 });
            ProgressionMail = NewMail("PROGRESSION", 2, new Mail.MailButton { ButtonTextLocKey = "Mail/B_TAKE_JOB", Command = "ProgressQuest", Argument = 0 });
            first.ProgressionMail.Add(ProgressionMail);

            QuestForAuction = Make.Prefab("Owned gun", typeof(Quest));
            QuestForAuction.GetComponent<Quest>().RequiredSkills = new List<Quest.Skill>();
            QuestForAuction.GetComponent<Quest>().RequiredPainting = new PaintingFeature();
            Auctions = ScriptableObject.CreateInstance<PoolOfAuctions>();
            Auctions.name = Auctions.ID = "default";
            Auctions.AuctionsPerGenerate = 2;
            Auctions.AuctionPrefabs.Add(Auction("PISTOL_WORN", Pistol, 150, AuctionItem.Condition.Maintenance, dirty: 2));
            Auctions.AuctionPrefabs.Add(Auction("PISTOL_GOOD", Pistol, 260, AuctionItem.Condition.Good));
            Auctions.AuctionPrefabs.Add(Auction("SHOTGUN_RUSTY", Shotgun, 220, AuctionItem.Condition.Bad, rusty: 2, damaged: 1));

            foreach (string name in new[] { "Camo", "Stripes" })
            {
                Pattern p = ScriptableObject.CreateInstance<Pattern>();
                p.name = p.Name = name;
                p.mUISprite = BlankSprite;
                p.mTexture = BlankSprite.texture;
                Patterns.Add(p);
            }
            LoadingTips.Add(new LoadingTipData("Tips/TIP_CLEAN", 4f));
            LoadingTips.Add(new LoadingTipData("Tips/TIP_SAVE", 4f));
        }

        /// <summary>A contract on the gun, with so many of its parts (root excluded where the game excludes it)
        /// coming dirty, rusty, damaged or missing.</summary>
        private static GameObject Contract(string key, TemplGun gun, int reward, int budget, int dirty = 0, int rusty = 0, int damaged = 0, int missing = 0)
        {
            GameObject prefab = Make.Prefab("Contract " + key, typeof(Quest));
            Quest q = prefab.GetComponent<Quest>();
            q.localizationKeyTitle = "Quests/" + key;
            q.localizationKeyDescription = "Quests/" + key + "_DESC";
            q.localizationKeyCongratsMail = "Quests/" + key + "_THANKS";
            q.localizationKeyGunName = gun.LocKeyGunName;
            q.GunID = gun.GunID;
            q.DesiredSubConfigIndex = 0;
            q.Reward = reward;
            q.PartsBudget = budget;
            q.RequiredSkills = new List<Quest.Skill>();
            q.RequiredPainting = new PaintingFeature();
            q.PartsInitialQuality = Quality(gun, dirty, rusty, damaged, missing);
            return prefab;
        }

        private static PartsQuality Quality(TemplGun gun, int dirty, int rusty, int damaged, int missing)
        {
            List<Template> all = new List<Template>(), loose = new List<Template>();
            foreach (Part p in gun.Prefab.GetComponentInChildren<Gun>().Configuration)
            {
                all.Add(p.mTemplate);
                if (!p.IsRootPart)
                    loose.Add(p.mTemplate);
            }
            return new PartsQuality
            {
                DirtyParts = new PartsQualContainer(all, dirty),
                RustedParts = new PartsQualContainer(all, rusty),
                DamagedParts = new PartsQualContainer(loose, damaged),
                MissingParts = new PartsQualContainer(loose, missing),
            };
        }

        private static Level NewLevel(string id, int requiredContracts, params GameObject[] pool)
        {
            Level level = ScriptableObject.CreateInstance<Level>();
            level.name = level.ID = id;
            level.RequiredContracts = requiredContracts;
            foreach (GameObject q in pool)
                level.ContractsPool.Add(new Level.ContractDetials(q.GetComponent<Quest>(), 1));
            Levels.Add(level);
            return level;
        }

        private static Mail NewMail(string key, int id, params Mail.MailButton[] buttons)
        {
            Mail mail = ScriptableObject.CreateInstance<Mail>();
            mail.name = key;
            mail.TitleLocKey = "Mail/" + key;
            mail.ContentLocKey = "Mail/" + key + "_TEXT";
            Make.Set(mail, "Sender", Boss);
            mail.Buttons.AddRange(buttons);
            mail.mailID = id;
            return mail;
        }

        private static AuctionItem Auction(string key, TemplGun gun, int price, AuctionItem.Condition condition, int dirty = 0, int rusty = 0, int damaged = 0)
        {
            AuctionItem a = Make.Prefab("Auction " + key, typeof(AuctionItem)).GetComponent<AuctionItem>();
            a.NameKey = "Auctions/" + key;
            a.DescriptionKey = "Auctions/" + key + "_DESC";
            a.Price = price;
            a.CurrentBid = price / 2;
            a.GunTemplate = gun;
            a.GunCondition = condition;
            a.PartsInitialQuality = Quality(gun, dirty, rusty, damaged, 0);
            a.Photo = BlankSprite;
            return a;
        }
    }
}
