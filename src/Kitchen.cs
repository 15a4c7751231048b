/*
 * Blocks recipes that have a rule unless the player is at the right station type and level, knows
 * every ingredient, and has the required accessory pieces near the station. HaveRequirements,
 * GetAvailableRecipes and DoCrafting are all patched to use the same check. While
 * GetAvailableRecipes runs, the accessory scan for each station is cached so the many Allowed
 * calls scan only once, and the finalizer ends the batch even on error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using Jotunn.Entities;
using Jotunn.Managers;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace HearthTable;
internal static class Kitchen
{
    /// <summary>
    /// The depth counter lets batches nest. The cache is cleared only when the outermost batch
    /// begins and when it ends.
    /// </summary>
    private static int batchDepth;
    private static readonly Dictionary<CraftingStation, HashSet<string>> Batch = new Dictionary<CraftingStation, HashSet<string>>();
    internal static int ScanCount;
    internal static void BeginBatch()
    {
        if (batchDepth++ == 0) Batch.Clear();
    }
    internal static void EndBatch()
    {
        // An unmatched EndBatch at depth zero is ignored, so the depth never goes negative.
        if (batchDepth > 0 && --batchDepth == 0) Batch.Clear();
    }
    internal static HashSet<string> Near(CraftingStation station)
    {
        // Outside a batch the cache is not used, so each call rescans and increments ScanCount.
        if (station && batchDepth > 0 && Batch.TryGetValue(station, out var batched)) return batched;
        var found = new HashSet<string>();
        if (!station) return found;
        ScanCount++;
        var pieces = new List<Piece>();
        Piece.GetAllPiecesInRadius(station.transform.position, 4f, pieces);
        foreach (var p in pieces)
        {
            if (!p || !p.gameObject.activeInHierarchy) continue;
            var accessory = p.GetComponent<Accessory>();
            var view = p.GetComponent<ZNetView>();
            if (!accessory || !view || !view.IsValid()) continue;
            // Compared as squared distances: a Strainer counts within 2 units (4), and other
            // accessories within 4 units (16), the same radius as the query.
            var reach = accessory.Id == "Strainer" ? 2f : 4f;
            if ((p.transform.position - station.transform.position).sqrMagnitude <= reach * reach) found.Add(accessory.Id);
        }
        if (batchDepth > 0) Batch[station] = found;
        return found;
    }
    internal static bool Allowed(Player player, Recipe recipe)
    {
        // A null recipe, or one with no rule, is never restricted.
        if (!recipe || !Plugin.Rules.TryGetValue(recipe.name, out var rule)) return true;
        if (!player) return false;
        var station = player.GetCurrentCraftingStation();
        // The station is matched by name against the recipe's station and must reach the rule's
        // level.
        if (!station || station.m_name != recipe.m_craftingStation.m_name || station.GetLevel(true) < rule.level) return false;
        if (recipe.m_resources.Any(r => !player.IsKnownMaterial(r.m_resItem.m_itemData.m_shared.m_name))) return false;
        if (rule.accessories.Length == 0) return true;
        var installed = Near(station);
        for (var i = 0; i < rule.accessories.Length; i++) if (!installed.Contains(rule.accessories[i])) return false;
        return true;
    }
}

[HarmonyPatch(typeof(Player), nameof(Player.HaveRequirements), new[] { typeof(Recipe), typeof(bool), typeof(int), typeof(int) })]
internal static class RequirementsPatch
{
    private static void Postfix(Player __instance, Recipe __0, ref bool __result)
    {
        if (__result && !Kitchen.Allowed(__instance, __0)) __result = false;
    }
}

[HarmonyPatch(typeof(Player), nameof(Player.GetAvailableRecipes))]
internal static class ListPatch
{
    private static void Prefix(Player __instance)
    {
        Kitchen.BeginBatch();
        RecipeDiscovery.Refresh(__instance);
    }
    /// <summary>
    /// A Harmony finalizer runs even when the original or a patch throws, so the batch depth is
    /// always restored.
    /// </summary>
    private static void Finalizer() => Kitchen.EndBatch();
    private static void Postfix(Player __instance, ref List<Recipe> __0)
    {
        RecipeVisibilityDiagnostic.Check(__instance, __0);
        // The diagnostic sees the unfiltered list before any restricted recipes are removed.
        __0.RemoveAll(r => !Kitchen.Allowed(__instance, r));
    }
}


[HarmonyPatch(typeof(InventoryGui), "DoCrafting")]
internal static class CraftPatch
{
    /// <summary>
    /// Returning false skips the original DoCrafting, so a recipe that fails the check is never
    /// crafted.
    /// </summary>
    private static bool Prefix(Player __0, Recipe ___m_craftRecipe) => Kitchen.Allowed(__0, ___m_craftRecipe);
}
