// Stand-in for the game (global namespace): a plain replacement written from the mod's calls, not the game's code.
// Small helpers and holders: the string hash, save path, game version, biome enum, ZNetView, ObjectDB,
// WearNTear and Feast.
// Caller-driven behaviour:
//   "text".GetStableHashCode()              deterministic 32-bit FNV-1a hash of the UTF-16 chars.
//   Utils.SetSaveDataPath(path)
//   Version.CurrentVersion.ToString()       the game version text.
//   ZNetView: IsValid() is true once its object has woken in the world (Awake ran), false on templates;
//            IsOwner() equals IsValid().
//   ObjectDB: AddComponent<ObjectDB>() on an active object (Awake sets ObjectDB.instance), or set instance
//            directly; GetItemPrefab searches the list at every call.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class StringExtensionMethods
{
    /// <summary>Deterministic across processes (FNV-1a over the UTF-16 code units).</summary>
    public static int GetStableHashCode(this string s)
    {
        unchecked
        {
            uint hash = 2166136261;
            foreach (char c in s ?? "") { hash ^= c; hash *= 16777619; }
            return (int)hash;
        }
    }
}

public static class Utils
{
    private static string s_saveDataPath = Path.Combine(AppContext.BaseDirectory, "SaveData");
    public static void SetSaveDataPath(string path) => s_saveDataPath = path;
}

public static class Version
{
    public static readonly System.Version CurrentVersion = new System.Version(0, 221, 4);
}

public class Heightmap : MonoBehaviour
{
    public enum Biome { None = 0, Meadows = 1, Swamp = 2, Mountain = 4, BlackForest = 8, Plains = 16, AshLands = 32, DeepNorth = 64, Ocean = 256, Mistlands = 512 }
}

public class ZNetView : MonoBehaviour
{
    private bool m_valid;
    private void Awake() => m_valid = true;
    public bool IsValid() => m_valid && this;
    public bool IsOwner() => IsValid();
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;
    public List<GameObject> m_items = new List<GameObject>();
    public List<Recipe> m_recipes = new List<Recipe>();
    public List<StatusEffect> m_StatusEffects = new List<StatusEffect>();
    private void Awake() => instance = this;
    public GameObject GetItemPrefab(string name)
    {
        foreach (GameObject item in m_items) if (item && item.name == name) return item;
        return null;
    }
}

public class WearNTear : MonoBehaviour
{
    public GameObject m_new, m_worn, m_broken;
    public GameObject m_wet, m_snow, m_snowWorn, m_snowBroken;
    public GameObject[] m_fragmentRoots = new GameObject[0];
    public bool m_autoCreateFragments = true;
    public float m_health = 100f;
    public bool m_noRoofWear;
    public bool m_supports = true;
}

public class Feast : MonoBehaviour
{
    public ItemDrop m_foodItem;
    public int m_eatStacks = 5;
}
