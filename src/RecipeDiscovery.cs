/*
 * Helps the local player's crafting list catch up with recipes. Refresh asks the game to rebuild
 * known recipes as soon as any ruled recipe is enabled, unknown and affordable at the current
 * station. A separate diagnostic watches the single recipe HT_F_58 and logs why it is or isn't
 * shown. It checks at most every two seconds and logs only when the reported state changes.
 */
using HarmonyLib;
using Jotunn.Managers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace HearthTable;

internal static class RecipeDiscovery {
    internal static void Refresh(Player player) {
        if(!player||player!=Player.m_localPlayer||!player.GetCurrentCraftingStation())return;
        foreach(string recipeName in Plugin.Rules.Keys) {
            var custom=ItemManager.Instance.GetRecipe(recipeName);
            if(custom==null)continue;
            Recipe recipe=custom.Recipe;
            // The first recipe that is enabled, not yet known and within the player's requirements
            // triggers the private UpdateKnownRecipesList by reflection; the loop then returns, so
            // that method runs at most once per call.
            if(!recipe.m_enabled||player.IsRecipeKnown(recipe.m_item.m_itemData.m_shared.m_name)||!player.HaveRequirements(recipe,true,0,1))continue;
            AccessTools.Method(typeof(Player),"UpdateKnownRecipesList").Invoke(player,null);
            return;
        }
    }
}

internal static class RecipeVisibilityDiagnostic {
    private static float nextCheck;
    private static string previous;
    /// <summary>
    /// Any exception from the checks pauses the diagnostic for 60 seconds instead of retrying on
    /// the next 2-second tick.
    /// </summary>
    internal static void Check(Player player,List<Recipe> available){try{CheckCore(player,available);}catch(Exception){nextCheck=Time.unscaledTime+60f;}}
    private static void CheckCore(Player player,List<Recipe> available) {
        if(player!=Player.m_localPlayer||Time.unscaledTime<nextCheck)return;nextCheck=Time.unscaledTime+2f;
        var custom=ItemManager.Instance.GetRecipe("Recipe_HT_F_58");if(custom==null||!player)return;
        Recipe recipe=custom.Recipe;CraftingStation station=player.GetCurrentCraftingStation();
        // Clearing previous when the player leaves the recipe's station makes the next visit log
        // the state again, even if it is unchanged.
        if(!station||station.m_name!=recipe.m_craftingStation.m_name){previous=null;return;}
        HashSet<string> near=Kitchen.Near(station);
        var pieces=new List<Piece>();Piece.GetAllPiecesInRadius(station.transform.position,8f,pieces);
        // Coolers are pieces within 8 m whose Accessory id is Cool. Their distances use two
        // decimals in invariant culture, such as 3.25m.
        var coolers=pieces.Where(p=>p&&p.GetComponent<Accessory>()&&p.GetComponent<Accessory>().Id=="Cool").ToArray();
        string distances=string.Join(",",coolers.Select(p=>Vector3.Distance(p.transform.position,station.transform.position).ToString("F2",CultureInfo.InvariantCulture)+"m"));
        var search=AccessTools.Field(typeof(Player),"s_FilterCraft").GetValue(null) as IEnumerable<string>;
        var message="Recipe visibility HT_F_58: enabled="+recipe.m_enabled+"; registered="+ObjectDB.instance.m_recipes.Contains(recipe)+"; known="+player.IsRecipeKnown(recipe.m_item.m_itemData.m_shared.m_name)
            +"; availableBeforeHearthFilter="+available.Contains(recipe)+"; hearthAllowed="+Kitchen.Allowed(player,recipe)+"; stationLevel="+station.GetLevel(true)+"/"+recipe.m_minStationLevel
            +"; coolingInRange="+near.Contains("Cool")+"; coolingDistances=["+distances+"]; materials=["+string.Join(",",recipe.m_resources.Select(r=>r.m_resItem.name+":"+player.IsKnownMaterial(r.m_resItem.m_itemData.m_shared.m_name)))+"]; search=["+(search==null?"":string.Join(",",search))+"]";
        // Comparing against the last message keeps an unchanged state from being logged every two
        // seconds.
        if(message!=previous){previous=message;Plugin.DiagnosticLog.LogInfo(message);}
    }
}
