/*
 * Declares plain data records with public fields and no logic: a catalog holds arrays of dishes
 * and intermediates plus accessory lookup tables, and each dish lists its ingredients as item and
 * amount pairs.
 */
using BepInEx;
using HarmonyLib;
using Jotunn.Managers;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace HearthTable
{
    public sealed class Ingredient { public string item; public int amount; }
    public sealed class Dish
    {
        /// <summary>
        /// The @ prefix lets the C# keyword base be used as a field name.
        /// </summary>
        public string id; public string name; public string biome; public string @base; public int level; public int amount;
        public string effect; public string effectText; public string description; public string role; public string archetype; public string art; public string comparison;
        public int effectSeconds; public int tier; public float hp, sta, eitr, regen, duration, effectPower;
        public bool broth; public Ingredient[] ingredients; public string[] accessories;
    }
    public sealed class Catalog
    {
        public string version; public Dish[] foods; public Dish[] intermediates;
        public Dictionary<string, string> accessoryNames; public Dictionary<string, string> accessoryDescriptions; public Dictionary<string, Ingredient[]> accessoryCosts;
    }

    /// <summary>
    /// A Unity component whose only state is one string Id, with no behaviour of its own.
    /// </summary>
    public sealed class Accessory : MonoBehaviour { public string Id; }
}
