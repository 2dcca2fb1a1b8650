// Stand-in for NGUI's inventory example (InvBaseItem, InvGameItem, InvDatabase, InvEquipment): item
// templates held by databases in the scene, item instances with a quality and level, and a character's
// equipment with one item per slot. Nothing is drawn or attached. Not NGUI.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>An item template in a database.</summary>
[Serializable]
public class InvBaseItem
{
    public enum Slot { None, Weapon, Shield, Body, Shoulders, Bracers, Boots, Trinket, _LastDoNotUse }

    /// <summary>The item's id within its database (the low 16 bits of a full item id).</summary>
    public int id16;
    public string name;
    public Slot slot = Slot.None;
    public int minItemLevel = 1;
    public int maxItemLevel = 50;
}

/// <summary>An item a character holds: a template with a quality and a level.</summary>
[Serializable]
public class InvGameItem
{
    public enum Quality { Broken, Cursed, Damaged, Worn, Sturdy, Polished, Improved, Crafted, Superior, Enchanted, Epic, Legendary, _LastDoNotUse }

    [SerializeField] int mBaseItemID;
    [SerializeField] InvBaseItem mBaseItem;
    public Quality quality = Quality.Sturdy;
    public int itemLevel = 1;

    InvGameItem() { }
    public InvGameItem(int id, InvBaseItem bi) { mBaseItemID = id; mBaseItem = bi; }

    public int baseItemID { get { return mBaseItemID; } }
    public InvBaseItem baseItem { get { return mBaseItem ?? (mBaseItem = InvDatabase.FindByID(mBaseItemID)); } }
}

/// <summary>A list of item templates; every active database in the scene is in InvDatabase.list.</summary>
public class InvDatabase : MonoBehaviour
{
    public int databaseID;
    public List<InvBaseItem> items = new List<InvBaseItem>();

    public static InvDatabase[] list { get { return Array.ConvertAll(FindObjectsOfType(typeof(InvDatabase)), o => (InvDatabase)o); } }

    /// <summary>A full item id is (databaseID &lt;&lt; 16) | id16.</summary>
    public static InvBaseItem FindByID(int id32)
    {
        int dbID = id32 >> 16, itemID = id32 & 0xFFFF;
        foreach (InvDatabase db in list)
        {
            if (db.databaseID != dbID) continue;
            foreach (InvBaseItem item in db.items) if (item != null && item.id16 == itemID) return item;
        }
        return null;
    }
}

/// <summary>What a character wears: one item per slot.</summary>
public class InvEquipment : MonoBehaviour
{
    [SerializeField] InvGameItem[] mItems = new InvGameItem[(int)InvBaseItem.Slot._LastDoNotUse];

    public InvGameItem[] equippedItems { get { return mItems; } }

    /// <summary>Puts the item in its slot and returns the item it displaced (null if none). An item with
    /// no slot cannot be worn and is returned as it is.</summary>
    public InvGameItem Equip(InvGameItem item)
    {
        if (item == null || item.baseItem == null || item.baseItem.slot == InvBaseItem.Slot.None) return item;
        int slot = (int)item.baseItem.slot;
        InvGameItem previous = mItems[slot];
        mItems[slot] = item;
        return previous;
    }
}
