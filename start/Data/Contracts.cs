// The data that contracts, auctions, mail and paints rest on, in their plainest working form: the clients, the
// contracts (Quest prefabs: the two that every new game starts with and the level's pool of random ones, each with
// the parts it comes with dirty, rusty, damaged or missing, and the skill it needs), the player levels with their
// progression mail and contract (the first level's letter has the CNC mill's new control panel delivered, with a
// shotgun whose trigger group is to be milled; the second's brings a rusty shotgun), the auctions pool, the letters, the Mafia's steps and letters, the paint patterns and the loading
// screen's tips.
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
        public static Mail WelcomeMail, CNCMail, ProgressionMail;
        /// <summary>The skills that the contracts need and a new gunsmith has.</summary>
        public static readonly Quest.Skill[] Skills = { Quest.Skill.Maintenance, Quest.Skill.Repair };
        public static NPC Mafioso;
        public static readonly List<Step> MafiaSteps = new List<Step>();
        public static Mail ShakedownRequest, ShakedownOverdue, SpecialOffer;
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

            const Quest.Skill maintenance = Quest.Skill.Maintenance, repair = Quest.Skill.Repair;
            StartingContracts.Add(Contract("PISTOL_CLEANUP", Pistol, 250, 60, maintenance, dirty: 2, rusty: 1));
            StartingContracts.Add(Contract("SHOTGUN_REPAIR", Shotgun, 400, 150, repair, dirty: 1, damaged: 1, missing: 1));
            // A level's progression letter comes when its count of contracts is reached (Player.TryAllowProgressLevel): the
            // prologue's tutorial sets the sub-level back to 0 whenever a contract is packed, so one sent contract reaches 1.
            Level first = NewLevel("Level1", 1, Contract("PISTOL_REPAIR", Pistol, 300, 120, repair, damaged: 1, missing: 1),
                Contract("SHOTGUN_CLEANUP", Shotgun, 280, 60, maintenance, dirty: 2), Contract("PISTOL_RUST", Pistol, 320, 80, maintenance, rusty: 2),
                Contract("SHOTGUN_RUST", Shotgun, 360, 100, maintenance, rusty: 2, dirty: 1));
            // A new game offers more contracts than the shipping area has places for gun cases (four).
            StartingContracts.AddRange(first.ContractsPool.GetRange(0, 3).ConvertAll(c => c.QuestPrefab.gameObject));
            GameObject[] pool = first.ContractsPool.ConvertAll(c => c.QuestPrefab.gameObject).ToArray();
            Quest cnc = Contract("PROGRESSION_CNC", Shotgun, 500, 150, repair).GetComponent<Quest>();
            cnc.mQuestID = QuestID.CNC;
            cnc.PartsInitialQuality.DamagedParts = new PartsQualContainer(new List<Template> { PartTemplate(Shotgun, "trigger_group") }, 1);
            first.ProgressionQuestPrefab = cnc;
            Level second = NewLevel("Level2", 1, pool);
            Quest progression = Contract("PROGRESSION_RUST", Shotgun, 600, 200, maintenance, rusty: 3).GetComponent<Quest>();
            progression.mQuestID = QuestID.RustRemoval;
            second.ProgressionQuestPrefab = progression;
            NewLevel("Level3", 1, pool);

            WelcomeMail = NewMail("WELCOME", 1, Boss, MailButton("B_OPEN_JOBS", "JumpToTab", 0));
            ProgressionMail = NewMail("PROGRESSION", 2, Boss, MailButton("B_TAKE_JOB", "ProgressQuest", 0));
            second.ProgressionMail.Add(ProgressionMail);
            CNCMail = NewMail("CNC", 8, Boss, MailButton("B_TAKE_CNC_JOB", "UnlockCNC", 0));
            first.ProgressionMail.Add(CNCMail);

            // The Mafia: after two contracts it asks for protection money; once the player pays, it asks again every
            // few contracts, and after five more it offers a deal.
            Mafioso = ScriptableObject.CreateInstance<NPC>();
            Mafioso.NameLocKey = "Mail/MAFIA_NAME";
            Mafioso.SurnameLocKey = "Mail/MAFIA_SURNAME";
            Mafioso.Email = "friend@family.example";
            MafiaStep("Quiet", 2, null);
            MafiaStep("Protection", -1, NewMail("MAFIA_PROTECTION", 3, Mafioso, MailButton("B_PAY_PROTECTION", "StartShakedowns", 0)));
            MafiaStep("Shakedowns", 5, null);
            MafiaStep("Deal", -1, NewMail("MAFIA_DEAL", 4, Mafioso, MailButton("B_ACCEPT_DEAL", "EndShakedowns", 1), MailButton("B_REFUSE_DEAL", "EndShakedowns", 0)));
            ShakedownRequest = NewMail("MAFIA_SHAKEDOWN", 5, Mafioso, MailButton("B_PAY_SHAKEDOWN", "PayShakedown", 0));
            ShakedownOverdue = NewMail("MAFIA_OVERDUE", 6, Mafioso, MailButton("B_PAY_SHAKEDOWN", "PayShakedown", 0));
            SpecialOffer = NewMail("MAFIA_OFFER", 7, Mafioso, MailButton("B_TAKE_OFFER", "TakeSpecialOffer", 0));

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

            // Two pistols, one whose barrel and one whose magazine alone comes damaged: work for the assembly and testing tables only.
            foreach (string part in new[] { "barrel", "magazine" })
            {
                GameObject contract = Contract("PISTOL_" + part.ToUpperInvariant(), Pistol, 300, 200, repair);
                contract.GetComponent<Quest>().PartsInitialQuality.DamagedParts = new PartsQualContainer(new List<Template> { PartTemplate(Pistol, part) }, 1);
                StartingContracts.Add(contract);
            }
        }

        /// <summary>A contract on the gun that needs the skill (none: no skill), with so many of its parts (root excluded
        /// where the game excludes it) coming dirty, rusty, damaged or missing.</summary>
        private static GameObject Contract(string key, TemplGun gun, int reward, int budget, Quest.Skill skill = Quest.Skill.none, int dirty = 0, int rusty = 0, int damaged = 0, int missing = 0)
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
            q.RequiredSkills = skill == Quest.Skill.none ? new List<Quest.Skill>() : new List<Quest.Skill> { skill };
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
            // Only a fault that some parts have names the parts that may have it.
            PartsQualContainer Parts(List<Template> parts, int count) => new PartsQualContainer(count > 0 ? parts : new List<Template>(), count);
            return new PartsQuality
            {
                DirtyParts = Parts(all, dirty),
                RustedParts = Parts(all, rusty),
                DamagedParts = Parts(loose, damaged),
                MissingParts = Parts(loose, missing),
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

        private static Mail NewMail(string key, int id, NPC sender, params Mail.MailButton[] buttons)
        {
            Mail mail = ScriptableObject.CreateInstance<Mail>();
            mail.name = key;
            mail.TitleLocKey = "Mail/" + key;
            mail.ContentLocKey = "Mail/" + key + "_TEXT";
            Make.Set(mail, "Sender", sender);
            mail.Buttons.AddRange(buttons);
            mail.mailID = id;
            return mail;
        }

        private static Mail.MailButton MailButton(string key, string command, int argument) => new Mail.MailButton { ButtonTextLocKey = "Mail/" + key, Command = command, Argument = argument };

        private static void MafiaStep(string id, int waitForContracts, Mail mail)
        {
            Step step = ScriptableObject.CreateInstance<Step>();
            step.name = step.ID = id;
            step.WaitForANumberOfQuests = waitForContracts;
            MafiaSteps.Add(Make.Set(step, "ReceiveMailOnThisStep", mail));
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
