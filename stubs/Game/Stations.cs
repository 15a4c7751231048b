// Stand-in for the game (global namespace): a plain replacement written from the mod's calls, not the game's code.
// Crafting stations, station extensions and cooking stations (the oven).
// Caller-driven behaviour:
//   CraftingStation.Interact(Player user): the player starts using the station (Player.SetCraftingStation).
//   CraftingStation.GetLevel(true) = 1 + GetExtentionCount(); GetExtentionCount() = m_attachedExtensions.Count
//          (every entry once; entries of destroyed extensions stay, nothing removes them).
//   StationExtension: when it wakes in the world (Awake, retried in Start) it adds itself once to the
//          nearest live CraftingStation whose m_name equals m_craftingStation.m_name within m_maxStationDistance
//          (CraftingStation.AddExtension, no duplicates). Its OnDestroy does not
//          detach it.
//   CookingStation (slot count = m_slots.Length):
//          int AddItem(ItemDrop rawItem)   puts the item into the first free slot when a conversion's m_from
//                                          matches it (same object or same name); returns the slot or -1.
//          Update() (each engine frame) adds Time.deltaTime to each slot; after m_cookTime the slot holds m_to.
//          ItemDrop GetSlotItem(int slot)  what the slot holds (raw or baked), null when empty.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class CraftingStation : MonoBehaviour
{
    public string m_name = "";
    public List<StationExtension> m_attachedExtensions = new List<StationExtension>();

    private void Awake() => m_attachedExtensions = new List<StationExtension>();

    public bool Interact(Player user)
    {
        if (!user) return false;
        user.SetCraftingStation(this);
        return true;
    }

    public int GetLevel(bool checkExtensions = true) => checkExtensions ? 1 + GetExtentionCount() : 1;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public int GetExtentionCount() => m_attachedExtensions.Count;

    public void AddExtension(StationExtension extension)
    {
        if (!m_attachedExtensions.Contains(extension)) m_attachedExtensions.Add(extension);
    }
}

public class StationExtension : MonoBehaviour
{
    public CraftingStation m_craftingStation;
    public float m_maxStationDistance = 5f;
    public bool m_stack;
    public GameObject m_connectionPrefab;
    public Vector3 m_connectionOffset;
    public bool m_continousConnection;
    public float m_hoverOffset;
    private CraftingStation m_attachedStation;

    private void Awake() => TryAttach();
    private void Start() { if (!m_attachedStation) TryAttach(); }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnDestroy() => m_attachedStation = null;

    private void TryAttach()
    {
        if (!m_craftingStation) return;
        CraftingStation best = null;
        float bestDistance = float.MaxValue;
        foreach (CraftingStation station in FindObjectsByType<CraftingStation>(FindObjectsSortMode.None))
        {
            if (!station || station.m_name != m_craftingStation.m_name) continue;
            float distance = Vector3.Distance(station.transform.position, transform.position);
            if (distance <= m_maxStationDistance && distance < bestDistance) { best = station; bestDistance = distance; }
        }
        if (!best) return;
        best.AddExtension(this);
        m_attachedStation = best;
    }
}

public class CookingStation : MonoBehaviour
{
    [Serializable]
    public class ItemConversion
    {
        public ItemDrop m_from;
        public ItemDrop m_to;
        public float m_cookTime = 10f;
    }

    public string m_name = "";
    public Transform[] m_slots = new Transform[0];
    public ItemDrop m_fuelItem;
    public ItemDrop m_overCookedItem;
    public bool m_canOvercookItems;
    public bool m_canGiveBonusYield;
    public List<ItemConversion> m_conversion = new List<ItemConversion>();
    private ItemDrop[] m_slotItems = new ItemDrop[0];
    private float[] m_slotTimes = new float[0];

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        m_slotItems = new ItemDrop[m_slots.Length];
        m_slotTimes = new float[m_slots.Length];
    }

    private void EnsureSlots()
    {
        if (m_slotItems.Length == m_slots.Length) return;
        Array.Resize(ref m_slotItems, m_slots.Length);
        Array.Resize(ref m_slotTimes, m_slots.Length);
    }

    private ItemConversion GetConversion(ItemDrop from)
    {
        if (!from) return null;
        foreach (ItemConversion c in m_conversion)
            if (c != null && c.m_from && (c.m_from == from || c.m_from.name == from.name)) return c;
        return null;
    }

    public int AddItem(ItemDrop rawItem)
    {
        EnsureSlots();
        ItemConversion conversion = GetConversion(rawItem);
        if (conversion == null) return -1;
        for (int i = 0; i < m_slotItems.Length; i++)
        {
            if (m_slotItems[i]) continue;
            m_slotItems[i] = conversion.m_from;
            m_slotTimes[i] = 0f;
            return i;
        }
        return -1;
    }

    public ItemDrop GetSlotItem(int slot) { EnsureSlots(); return m_slotItems[slot] ? m_slotItems[slot] : null; }

    private void Update()
    {
        EnsureSlots();
        for (int i = 0; i < m_slotItems.Length; i++)
        {
            ItemConversion conversion = GetConversion(m_slotItems[i]);
            if (conversion == null) continue;
            m_slotTimes[i] += Time.deltaTime;
            if (m_slotTimes[i] >= conversion.m_cookTime) { m_slotItems[i] = conversion.m_to; m_slotTimes[i] = 0f; }
        }
    }
}
