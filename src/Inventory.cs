/*
 * Keeps the player's stock of gun parts and attachments in one shared Inventory instance. Each
 * part is held twice: once in a flat list and once in a list grouped by the gun name of its
 * template, so adds and removals update both. Attachments are counted per template instead. The
 * upper-case static methods forward to INSTANCE. The GET_AVAILABLE_PARTS methods combine stored
 * parts with free parts of the gun on the table into an AvailableParts result, which can then be
 * filtered or sorted in place.
 */
using Controllers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Workspaces;

public class Inventory
{
    /// <summary>
    /// Every upper-case static member reads or changes this one instance, so all callers share the
    /// same stock.
    /// </summary>
    public static Inventory INSTANCE = new Inventory();

    public static Workspace CURRENT_CLIENT { get; set; }

    /// <summary>
    /// Flat list of every stored part, in the order they were added; most lookups and the counts
    /// walk this list.
    /// </summary>
    List<InfoOnPart> storedParts = new List<InfoOnPart>();
    /// <summary>
    /// Groups the same InfoOnPart objects by the GunName of their template. Keys are added when
    /// first needed and only Clear removes them, so a group can be left empty.
    /// </summary>
    Dictionary<string, List<InfoOnPart>> sortedParts = new Dictionary<string, List<InfoOnPart>>();

    /// <summary>
    /// Number held for each attachment template, changed through the Increment and Reduction
    /// helpers.
    /// </summary>
    Dictionary<AtTemplate, int> storedAttachments = new Dictionary<AtTemplate, int>();

    public Inventory()
    {

    }

    /// <summary>
    /// Clear all storage
    /// </summary>
    public void Clear()
    {
        // All three stores are emptied together so the flat list and the gun groups stay in step.
        storedParts.Clear();
        sortedParts.Clear();
        storedAttachments.Clear();
    }

    #region Adding to inventory
    /// <summary>
    /// Store part, if it's not "removed"
    /// </summary>
    void Store(Part p)
    {
        // A part already marked Removed is logged and skipped rather than stored.
        if (p.mStatus == StatusOfPart.Removed)
        {
            Debug.Log($"Trying to store: {p}, but it's removed.");
            return;
        }
        Store(p.mInfo);
    }

    //Add info with it's template to inventory
    void Store(InfoOnPart i)
    {
        Debug.Log($"Part stored: {i}");

        storedParts.Add(i);

        // The group key comes from the template's GunName; later removals look the group up
        // through the part's own GunName.
        var gun = i.mTemplate.GunName;

        if (!sortedParts.ContainsKey(gun))
            sortedParts.Add(gun, new List<InfoOnPart>());

        sortedParts[gun].Add(i);
    }
    #endregion



    #region Taking out of inventory
    /// <summary>
    /// Check if inventory has this template
    /// </summary>
    public bool CanTakeOut(Template t)
    {
        foreach (var item in storedParts)
        {
            // A part matches when it has the same template or one listed in the requested
            // template's IdenticalTo.
            if (item.mTemplate == t || t.IdenticalTo.Contains(item.mTemplate))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Check if there's any parts matching exactly. No identical used.
    /// </summary>
    public bool CanTakeOut(Part p)
    {
        // Looks for this exact InfoOnPart entry, so an equal template alone does not count.
        return storedParts.Contains(p.mInfo);
    }

    /// <summary>
    /// Remove from storage
    /// </summary>
    public void TakePartOut(InfoOnPart i)
    {
        storedParts.Remove(i);

        // The key check lets a part that has no group be removed without throwing.
        if (sortedParts.ContainsKey(i.GunName))
            sortedParts[i.GunName].Remove(i);
    }

    public Container TakePart(InfoOnPart i)
    {
        // Takes a container and a part cloner from ContainersManager and places the cloner at the
        // player's carry hand. Init then receives the part info and the container before the part
        // leaves the inventory.
        Container c = ContainersManager.GET_CONTAINER();
        Cloner ct = ContainersManager.GET_PART_CLONER();
        ct.transform.position = Player.INSTANCE.mCarryHand.position;
        ct.transform.rotation = Player.INSTANCE.mCarryHand.rotation;
        ct.Init(i, c);

        // Removal happens after the cloner is set up, so the returned container stands in for the
        // part that was taken out.
        TakePartOut(i);


        return c;
    }

    /// <summary>
    /// Only returns non-broken part
    /// </summary>
    public InfoOnPart TakeOutGoodOnly(Part p)
    {
        // Picks the first part in storage order that IsGood and matches the template directly or
        // through IdenticalTo.
        foreach (InfoOnPart item in storedParts.Where(a=>a.IsGood && (a.mTemplate == p.mTemplate || p.mTemplate.IdenticalTo.Contains(a.mTemplate))))
        {
            // Returning right after the removal means the enumerator never advances over the
            // changed list, which would throw.
            storedParts.Remove(item);
            sortedParts[item.GunName].Remove(item);
            Debug.Log($"Taking out of inventory: {item}");
            return item;
        }

        return null;
    }

    /// <summary>
    /// From the given template find the first stored part and give it to the user.
    /// </summary>
    public InfoOnPart TakeOut(Part p)
    {
        Debug.Log($"Part taken out of inventory: {p}");
        // TakeBest chooses the part; when it finds one, its gun group entry is dropped here, and
        // null is passed straight back.
        var part = storedParts.TakeBest(p);
        if (part != null)
        {
            sortedParts[part.GunName].Remove(part);
        }
        return part;
    }
    #endregion

    #region Other methods

    public void DiscardPart(InfoOnPart i)
    {
        Debug.Log($"Part discarded: {i}");
        storedParts.Remove(i);
        if (sortedParts.ContainsKey(i.GunName))
            sortedParts[i.GunName].Remove(i);
    }

    /// <summary>
    /// Sell part and give money
    /// </summary>
    public void SellPart(InfoOnPart i)
    {
        Debug.Log($"Part sold: {i}");
        storedParts.Remove(i);
        sortedParts[i.GunName].Remove(i);
        // The gun group is indexed without a key check, so the part's group must exist. The payout
        // is half the price rounded up: a price of 15 gives 7.5 and pays 8.
        Player.INSTANCE.Money += Mathf.CeilToInt(i.mTemplate.Price / 2f);
    }



    List<InfoOnPart> getStoredParts(Template[] templates = null)
    {
        // Without templates, the live stored list itself is returned, so a caller that changes it
        // changes the inventory.
        if (templates == null)
            return storedParts;

        string NamesOfTemplates = "Getting stored parts: ";

        foreach (var template in templates)
        {
            NamesOfTemplates += template.PartID + ", ";
        }
        Debug.Log(NamesOfTemplates);

        List<InfoOnPart> part = new List<InfoOnPart>();

        foreach (InfoOnPart item in storedParts)
        {
            // Only an exact template match is kept here; IdenticalTo is not consulted.
            if (templates.Contains(item.mTemplate))
                part.Add(item);
        }

        // Uses the default ordering of InfoOnPart.
        part.Sort();

        return part;
    }

    /// <summary>
    /// Get parts with this filter
    /// </summary>
    List<InfoOnPart> getStoredParts(Func<InfoOnPart, bool> filter)
    {
        // A null filter gives an unsorted copy, while a filtered result is sorted.
        if (filter == null)
            return storedParts.ToList();

        List<InfoOnPart> part = new List<InfoOnPart>();

        foreach (InfoOnPart item in storedParts)
        {
            if (filter(item))
                part.Add(item);
        }

        part.Sort();

        return part;
    }


    /// <summary>
    /// Counts the non-broken stored parts of this template or identical templates.
    /// </summary>
    public static int COUNT_STORED(Template t)
    {
        int n = 0;


        foreach (var item in INSTANCE.storedParts)
        {
            if (item.mTemplate == t || t.IdenticalTo.Contains(item.mTemplate))
            {
                // Counts only items whose IsBroken is false, so the total can be lower than the
                // number of matching parts.
                if (!item.IsBroken)
                n++;
            }
        }

        return n;
    }

    public static int COUNT_STORED_PARTS()
    {
        return INSTANCE.storedParts.Count;
    }

    public static int COUNT_STORED_ATTACHMENTS()
    {
        // Counts distinct attachment templates, not the total number of attachments held.
        return INSTANCE.storedAttachments.Count();
    }

    public static List<InfoOnPart> GET_PARTS(Func<InfoOnPart, bool> filter)
    {
        return INSTANCE.getStoredParts(filter);
    }


    /// <summary>
    /// Returns the first matching part in storage order without removing it or checking its
    /// condition.
    /// </summary>
    public static InfoOnPart GET_PART(Template t)
    {
        foreach (InfoOnPart item in INSTANCE.storedParts)
        {
            if (t == item.mTemplate || t.IdenticalTo.Contains(item.mTemplate))
            {
                return item;
            }
        }

        return null;
    }

    public static void TAKE_PART_OUT(InfoOnPart i)
    {
        INSTANCE.TakePartOut(i);
    }


    /// <summary>
    /// Inventory parts come from a filtered copy of the whole store. Free table parts are added
    /// only when includeCurrentGun is true, and the tab name is passed on.
    /// </summary>
    public static AvailableParts GET_AVAILABLE_PARTS(bool includeCurrentGun, Func<InfoOnPart, bool> filter, string validTabName = "")
    {
        Debug.Log($"<color=blue>Inventory: Get available parts: include table: {includeCurrentGun}, sort by filter: {filter != null}.</color>");
        List<Part> table;

        if (includeCurrentGun)
            table = GET_PARTS_ON_TABLE(filter);
        else
            table = new List<Part>();

        return new AvailableParts(INSTANCE.getStoredParts(filter), table, validTabName);
    }


    /// <summary>
    /// Get parts in inventory with specific gun name
    /// </summary>
    /// <param name="includeCurrentGun">Also include free parts of the disassembled gun on the table</param>
    public static AvailableParts GET_AVAILABLE_PARTS(bool includeCurrentGun, string gunName, Func<InfoOnPart, bool> filter)
    {
        Debug.Log($"<color=blue>Inventory: Get available parts by gun name: {gunName}, include table: {includeCurrentGun}, sort by filter: {filter != null}.</color>");
        List<InfoOnPart> partsInv = new List<InfoOnPart>();

        List<Part> table;


        // A gun name with no group yields no inventory parts rather than an error; these parts
        // keep group order and are not sorted.
        if (INSTANCE.sortedParts.ContainsKey(gunName))
        {
            foreach (InfoOnPart item in INSTANCE.sortedParts[gunName])
            {
                if (filter == null)
                    partsInv.Add(item);
                else
                {
                    if (filter(item))
                        partsInv.Add(item);
                }
            }
        }

        if (includeCurrentGun)
            table = GET_PARTS_ON_TABLE(filter);
        else
            table = new List<Part>();


        // No tab name is given, so AvailableParts falls back to its default.
        return new AvailableParts(partsInv, table);
    }
    

    public static List<Part> GET_PARTS_ON_TABLE(Func<InfoOnPart, bool> filter = null)
    {
        List<Part> parts = new List<Part>();

        // Quest.CURRENT_GUN is tested as a Unity object, so a missing or destroyed gun gives an
        // empty list.
        if (Quest.CURRENT_GUN)
        {
            // Table parts count only in the Procurement phase; in any other phase the gun is
            // treated as not disassembled.
            if(Quest.CURRENT_PHASE != Phase.Procurement)
                Debug.Log($"Excluding current gun as it is not disassembled");
            else
                foreach (var configurationPart in Quest.CURRENT_GUN.Configuration)
                {
                    // A part qualifies when it lies on the table and IsSubpartsFree holds; any
                    // filter is applied to its mInfo.
                    if(configurationPart.mStatus == StatusOfPart.OnTable && configurationPart.IsSubpartsFree)
                    {
                        if (filter == null)
                            parts.Add(configurationPart);
                        else
                        {
                            if (filter(configurationPart.mInfo))
                                parts.Add(configurationPart);
                        }
                    }
                }
        }

        parts.Sort();

        return parts;
    }

    public static void STORE(Part p)
    {
        INSTANCE.Store(p);
    }

    public static void STORE(InfoOnPart i)
    {
        INSTANCE.Store(i);
    }

    public static void STORE(AtTemplate t)
    {
        INSTANCE.Store(t);
    }

    /// <summary>
    /// A snapshot of the group keys, which can include gun names whose groups are now empty.
    /// </summary>
    public static List<string> GET_STORED_GUN_NAMES => INSTANCE.sortedParts.Keys.ToList();
    #endregion

    public void SellPart(AtTemplate a)
    {
        // Payment happens only when an attachment of this template was actually taken out of
        // storage.
        if (TakeOut(a))
        {
            Attachment att = DeliveryService.GET_ATTACHMENT_PREFAB(a);
            if (att)
            {
                // Half the attachment price rounded up, as for parts and as the sell window offers, for
                // example a price of 15 gives 8. A missing prefab still removes the attachment but pays nothing.
                Player.INSTANCE.Money += Mathf.CeilToInt(att.Price / 2f);
            }
        }
    }

    private void Store(AtTemplate att)
    {
        storedAttachments.Increment(att);
    }

    public bool TakeOut(AtTemplate att)
    {
        // Success depends only on the template having an entry, whatever its count, unlike
        // IS_ATTACHMENT_IN_STORAGE, which also needs a count above zero.
        if (storedAttachments.ContainsKey(att))
        {
            storedAttachments.Reduction(att);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds a new dictionary holding only the port's compatible attachments that are in storage,
    /// with their counts. Because it is a separate copy, the overload below can add to it without
    /// changing storage.
    /// </summary>
    Dictionary<AtTemplate, int> GetStoredAttachments(Port o)
    {
        Dictionary<AtTemplate, int> valid = new Dictionary<AtTemplate, int>();

        foreach (var att in o.CompatibleAttachments)
        {
            if(storedAttachments.ContainsKey(att))
                valid.Add(att, storedAttachments[att]);
        }

        return valid;
    }

    /// <summary>
    /// While picking up parts, there's template duplicates. Avoid them
    /// </summary>
    Dictionary<AtTemplate, int> GetStoredAttachments(Port o, Gun g)
    {
        // The only port that passes the test is o itself, so this adds one to the count for the
        // attachment now fitted on that port, creating its entry if needed.
        Dictionary<AtTemplate, int> valid = GetStoredAttachments(o);

        // If there's any ports on the gun, that already has
        // a attachment, that we look to re-sell
        // show the attachments duplicates
        foreach (var port in g.Ports)
        {
            if (port.AttachedToMe && port == o)
            {
                valid.Increment(port.AttachedToMe.PortTemplate);
            }
        }

        return valid;
    }

    /// <summary>
    /// Returns the live dictionary, unlike the port overloads, which return copies.
    /// </summary>
    public static Dictionary<AtTemplate, int> GET_STORED_ATTACHMENTS() => INSTANCE.storedAttachments;
    public static Dictionary<AtTemplate, int> GET_STORED_ATTACHMENTS(Port o) => INSTANCE.GetStoredAttachments(o);
    public static Dictionary<AtTemplate, int> GET_STORED_ATTACHMENTS(Port o, Gun g) => INSTANCE.GetStoredAttachments(o, g);

    public static bool IS_ATTACHMENT_IN_STORAGE(AtTemplate template)
    {
        // Needs both an entry and a positive count.
        if(INSTANCE.storedAttachments.ContainsKey(template) &&
            INSTANCE.storedAttachments[template] > 0)
            return true;
        return false;
    }
}

/// <summary>
/// Bundles the parts offered for a choice: stored parts, free parts on the table, and the name of
/// the tab that lists the valid ones.
/// </summary>
public class AvailableParts
{

    public string ValidTabName;

    public List<InfoOnPart> PartsInInventory { get; private set; }

    public List<Part> DisassembledPartsOnTable { get; private set; }

    public bool HasAnyParts
    {
        get
        {
            return PartsInInventory.Count > 0 || DisassembledPartsOnTable.Count > 0;
        }
    }

    public AvailableParts(List<InfoOnPart> inInventory,
                        List<Part> onTable,
                        string validTabName = "")
    {
        // Inventory parts are copied, but the table list is kept as passed, so Filter and Sort
        // change the caller's table list too.
        if (inInventory != null)
            PartsInInventory = inInventory.ToList(); // take ownership
        else
            inInventory = new List<InfoOnPart>();

        if (onTable != null)
            DisassembledPartsOnTable = onTable;
        else
            onTable = new List<Part>();

        // An empty name is replaced with "Valid".
        if (validTabName == "")
            ValidTabName = "Valid";
        else
            ValidTabName = validTabName;

        Debug.Log($"Available parts in inventory: {inInventory.Count}, on table: {onTable.Count}, Valid tab named: {ValidTabName}");
    }

    [Obsolete("Better filter while creating!")]
    public AvailableParts Filter(Func<InfoOnPart, bool> condition)
    {
        // Walks backwards so RemoveAt shifts only entries already checked; Filter changes this
        // object in place and returns it for chaining.
        for (int i = PartsInInventory.Count - 1; i > -1; i--)
        {
            if (!condition(PartsInInventory[i]))
                PartsInInventory.RemoveAt(i);
        }

        for (int i = DisassembledPartsOnTable.Count - 1; i > -1; i--)
        {
            if (!condition(DisassembledPartsOnTable[i].mInfo))
                DisassembledPartsOnTable.RemoveAt(i);
        }

        return this;
    }

    public AvailableParts Sort(Comparison<InfoOnPart> compare)
    {
        PartsInInventory.Sort(compare);
        // Table parts are ordered by the same comparison applied to their mInfo.
        DisassembledPartsOnTable.Sort((x, y) => compare(x.mInfo, y.mInfo));
        return this;
    }
}
