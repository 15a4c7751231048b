/*
 * Collects every loaded CookingStation, including those that FindObjectsOfTypeAll returns from
 * prefabs, with its slots, fuel, overcook settings, build cost and cooking conversions. It writes
 * them as indented JSON to oven-native.json.
 */
using System;
using System.IO;
using System.Linq;
using HarmonyLib;
using Newtonsoft.Json;
using UnityEngine;
namespace HearthTable;
internal static class OvenAudit
{
    internal static void Run()
    {
        var ovens = Resources.FindObjectsOfTypeAll<CookingStation>().Select(c => new
        {
            id = c.gameObject.name, name = c.m_name, slots = c.m_slots.Length, fuel = c.m_fuelItem ? c.m_fuelItem.gameObject.name : null,
            overcook = c.m_canOvercookItems, bonus = c.m_canGiveBonusYield, overburn = c.m_overCookedItem ? c.m_overCookedItem.gameObject.name : null,
            construction = c.GetComponent<Piece>() ? c.GetComponent<Piece>().m_resources.Select(r => new { id = r.m_resItem.gameObject.name, amount = r.m_amount }).ToArray() : null,
            conversions = c.m_conversion.Select(v => new {
                from = v.m_from.gameObject.name, to = v.m_to.gameObject.name, cookSeconds = v.m_cookTime
            }).ToArray()
        }).ToArray();
        // The file goes into the directory containing the path named by
        // HEARTH_TABLE_SELFTEST_OUTPUT, not to that path itself.
        File.WriteAllText(Path.Combine(Path.GetDirectoryName(Environment.GetEnvironmentVariable("HEARTH_TABLE_SELFTEST_OUTPUT")), "oven-native.json"),
            JsonConvert.SerializeObject(ovens, Formatting.Indented));
    }
}
