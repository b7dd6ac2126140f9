/*
 * Holds one auction listing for a gun: localized name and description keys, asking price, starting
 * bid, condition, gun template with sub-configuration, initial part quality and photo.
 * InitializeItem records the pool and picks a quest client, either from RandomQuestGiver or from a
 * random entry of the shared client list. FullDscText turns the configuration, condition and part
 * problems into rich text. AuctionWon charges the player and stores a SaveAuction record, and
 * Overwrite copies a prefab's listing data onto this instance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using CyriLin;
using Save;

/// <summary> Sync with AuctionConfig ScriptableObject. </summary>
public class AuctionItem : MonoBehaviour {

	[LocalizedString]
	public string NameKey = "Gun Auction";
	[LocalizedString][TextArea]
	public string DescriptionKey = "Description.";
	public int Price = 200;
	public int CurrentBid = 50;

  	// Configurations
	public int GunSubConfId = 0; // The GSItem gun subconfiguration ID.
    public Condition GunCondition;
	public TemplGun GunTemplate;
	public PartsQuality PartsInitialQuality = new PartsQuality ();
    public Quests.ClientSet RandomQuestGiver;
    public UnityEngine.Sprite Photo;

	/// <summary> An Auction enum variable for Condition. </summary>
	public enum Condition {New, Good, Maintenance, Bad, VeryBad}

	/// <summary>
	/// Not serialized by Unity; stays an empty client until InitializeItem replaces it.
	/// </summary>
	[NonSerialized]
	public Quests.Client QuestClient = new Quests.Client("", "", "");

	[NonSerialized]
	public string PoolID = "default";

	public string Name { get { return I2.Loc.LocalizationManager.GetTranslation(NameKey); } }
	public string Description { get {	return I2.Loc.LocalizationManager.GetTranslation(DescriptionKey); } }

    public string FullDscText
    {
        get {

            StringBuilder st = new StringBuilder();

            // GunTemplate must be set here, since the configuration name is looked up on it by
            // GunSubConfId.
            st.AppendLine("<b>" + I2.Loc.LocalizationManager.GetTranslation("Auctions/Configuration") + ":</b> " + GunTemplate.GetConfigByID(GunSubConfId).Name);
            // The key comes from the enum name, so Good reads Auctions/Condition_Good; the part
            // problems summary follows.
            st.AppendLine("<b>" + I2.Loc.LocalizationManager.GetTranslation("Auctions/Condition") + ":</b> " + I2.Loc.LocalizationManager.GetTranslation(string.Format("Auctions/Condition_{0}", GunCondition))+". "+ProblemsDescription(PartsInitialQuality));
            st.AppendLine();
            st.AppendLine(Description);

            return st.ToString();
        }
    }

	public void InitializeItem(string poolID) {

		PoolID = poolID;

			if (Photo == null || GunTemplate == null) {
				Debug.LogError("Initializing Auction without necessary data! Pool: "+poolID+".");
			}
			if (RandomQuestGiver != null) {

				QuestClient = RandomQuestGiver.GetClient ();

			} else {
				// Without a dedicated giver, a client is drawn from a random entry of the shared
				// client list.
				QuestClient = Internetz.INSTANCE.QuestRandomClients.GetRandomValue ().GetClient ();
			}
	}

	public void AuctionWon(int price) {

		Internetz.INSTANCE.SetAuctionGunAlert (GunTemplate, false);
		Internetz.INSTANCE.PlayerBoughtItem (this);

        Player.INSTANCE.Money -= price;

        // The record is built from this item, then its sale price is set to the amount actually
        // paid.
        SaveAuction ac = new SaveAuction(this);
        ac.PriceSold = price;

		Player.INSTANCE.auctionsWon.Add(ac);
	}


	public void Overwrite(AuctionItem prefab) {

        this.gameObject.name = prefab.Name + "_Clone";
        this.NameKey = prefab.NameKey;
        this.DescriptionKey = prefab.DescriptionKey;
        this.Price = prefab.Price;
        this.GunSubConfId = prefab.GunSubConfId;
        this.CurrentBid = prefab.CurrentBid;
        this.GunCondition = prefab.GunCondition;
        this.GunTemplate = prefab.GunTemplate;
        // The parts containers are assigned into this item's own PartsQuality rather than
        // replacing it with the prefab's object; QuestClient and PoolID are not copied.
        this.PartsInitialQuality.DamagedParts = prefab.PartsInitialQuality.DamagedParts;
        this.PartsInitialQuality.RustedParts = prefab.PartsInitialQuality.RustedParts;
        this.PartsInitialQuality.DirtyParts= prefab.PartsInitialQuality.DirtyParts;
        this.PartsInitialQuality.MissingParts= prefab.PartsInitialQuality.MissingParts;
        this.RandomQuestGiver = prefab.RandomQuestGiver;
        this.Photo = prefab.Photo;
    }


    /// <summary>
    /// Lists up to four part groups from damaged, missing and rusted parts, then adds rust-removal
    /// and wood-refinish notes decided only by rusted parts' substances; dirty parts are ignored.
    /// Example: groups A and B plus a rusted steel part give the Problems_Group text, "A, B. ",
    /// then the rust note.
    /// </summary>
    static string ProblemsDescription(PartsQuality q)
    {
        bool requiresRustRemoval = false;
        bool requiresWoodRefinish = false;

        
        List<PtGroup> probemsGroups = new List<PtGroup>();

        AppendToGroup(q.DamagedParts, probemsGroups);
        AppendToGroup(q.MissingParts, probemsGroups);
        AppendToGroup(q.RustedParts, probemsGroups);

        foreach (Template t in q.RustedParts.PartsCanBeAffected)
        {
            if (t.mSubstance == Substance.wood)
                requiresWoodRefinish = true;

            if (t.mSubstance == Substance.steel || t.mSubstance == Substance.aluminium)
                requiresRustRemoval = true;
        }

        StringBuilder str = new StringBuilder();

        if (probemsGroups.Count > 0)
        {
            str.Append(I2.Loc.LocalizationManager.GetTranslation("Auctions/Problems_Group"));
            str.Append(' ');

            foreach (PtGroup gr in probemsGroups)
            {
                str.Append(I2.Loc.LocalizationManager.GetTranslation(String.Format("Auctions/{0}", gr)));
                str.Append(", ");
            }

            // Drops the final comma and space left by the loop before closing the sentence.
            str.Remove(str.Length - 2, 2);
            str.Append(". ");

        }

        if (requiresRustRemoval)
        {
            str.Append(I2.Loc.LocalizationManager.GetTranslation("Auctions/Require_Rust_Removal"));
            str.Append(' ');
        }

        if (requiresWoodRefinish)
        {
            str.Append(I2.Loc.LocalizationManager.GetTranslation("Auctions/Require_Wood_Refinish"));
            str.Append(' ');

        }


        return str.ToString();
    }

    static void AppendToGroup (PartsQualContainer q, List<PtGroup> groups)
    {
        foreach (Template t in q.PartsCanBeAffected)
        {
            // Checked before adding, so the list stops growing once it holds four groups, shared
            // across all three calls.
            if (groups.Count > 3)
                return;

            if(!groups.Contains(t.mGroup))
                groups.Add(t.mGroup);
        }
    }

}
