// Stand-in for the game (global namespace): a plain replacement written from the mod's calls, not the game's code.
// Items, recipes and the inventory.
// Caller-driven behaviour:
//   Inventory (Player.GetInventory()):
//     ItemDrop.ItemData AddItem(GameObject itemPrefab, int amount)  adds to the stack of the same shared m_name
//                                                                   (or a new one); the owner learns the material.
//     int CountItems(string sharedName);
//     bool RemoveItem(string sharedName, int amount)                 false (and nothing removed) when too few.
//     List<ItemDrop.ItemData> GetAllItems()
//   ItemDrop.ItemData.m_shared is shared by every ItemData made from one prefab (AddItem keeps the reference).
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    [Serializable]
    public class ItemData
    {
        public SharedData m_shared = new SharedData();
        public int m_stack = 1;
        public int m_quality = 1;
        public GameObject m_dropPrefab;

        public ItemData Clone() => (ItemData)MemberwiseClone();

        public enum ItemType { None, Material, Consumable, Tool, Trophy, Misc }

        [Serializable]
        public class SharedData
        {
            public string m_name = "";
            public string m_description = "";
            public ItemType m_itemType = ItemType.Material;
            public int m_maxStackSize = 1;
            public int m_maxQuality = 1;
            public float m_weight = 1f;
            public float m_food, m_foodStamina, m_foodEitr, m_foodRegen, m_foodBurnTime;
            public bool m_isDrink;
            public StatusEffect m_consumeStatusEffect, m_equipStatusEffect, m_setStatusEffect;
            public Sprite[] m_icons = new Sprite[0];
            public ItemDrop m_appendToolTip;
            public PieceTable m_buildPieces;
        }
    }
}

public class Recipe : ScriptableObject
{
    public ItemDrop m_item;
    public int m_amount = 1;
    public bool m_enabled = true;
    public int m_minStationLevel = 1;
    public CraftingStation m_craftingStation;
    public Piece.Requirement[] m_resources = new Piece.Requirement[0];
}

public class Inventory
{
    private readonly List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();
    private readonly Player m_owner;
    public Inventory(Player owner) { m_owner = owner; }

    public List<ItemDrop.ItemData> GetAllItems() => m_inventory;

    public ItemDrop.ItemData AddItem(GameObject itemPrefab, int amount)
    {
        ItemDrop drop = itemPrefab ? itemPrefab.GetComponent<ItemDrop>() : null;
        if (!drop || amount <= 0) return null;
        ItemDrop.ItemData item = m_inventory.Find(i => i.m_shared.m_name == drop.m_itemData.m_shared.m_name);
        if (item != null) item.m_stack += amount;
        else
        {
            item = drop.m_itemData.Clone();
            item.m_stack = amount;
            item.m_dropPrefab = itemPrefab;
            m_inventory.Add(item);
        }
        if (m_owner) m_owner.AddKnownItem(item);
        return item;
    }

    public int CountItems(string sharedName)
    {
        int count = 0;
        foreach (ItemDrop.ItemData item in m_inventory) if (item.m_shared.m_name == sharedName) count += item.m_stack;
        return count;
    }

    public bool RemoveItem(string sharedName, int amount)
    {
        if (CountItems(sharedName) < amount) return false;
        for (int i = m_inventory.Count - 1; i >= 0 && amount > 0; i--)
        {
            ItemDrop.ItemData item = m_inventory[i];
            if (item.m_shared.m_name != sharedName) continue;
            int taken = Math.Min(amount, item.m_stack);
            item.m_stack -= taken; amount -= taken;
            if (item.m_stack <= 0) m_inventory.RemoveAt(i);
        }
        return true;
    }
}
