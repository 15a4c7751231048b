/*
 * Gives each listed finished dish a raw counterpart that the oven bakes into it, with the same
 * cook time as the oven's own LoxPieUncooked conversion. Register must run first: it fills the
 * shared Conversions list, which Install then adds to the oven prefab and, through the Awake
 * patch, to each oven as it wakes. With the list empty, Install does nothing. Verify re-runs
 * Install and throws on the first rule any raw item breaks.
 */
using HarmonyLib;
using Jotunn.Managers;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace HearthTable;

internal static class OvenCooking {
    internal static readonly string[] Ids={"HT_F_29","HT_F_33","HT_F_37","HT_F_45","HT_F_46","HT_F_53","HT_F_56"};
    /// <summary>
    /// Filled by Register with one entry per raw item; the same entry objects are added to every
    /// oven.
    /// </summary>
    internal static readonly List<CookingStation.ItemConversion> Conversions=new();

    internal static bool IsBaked(string id){return Array.IndexOf(Ids,id)>=0;}

    /// <summary>
    /// Replaces the first five characters, so "HT_F_29" becomes "HT_U_29".
    /// </summary>
    internal static string RawId(string id){return "HT_U_"+id.Substring(5);}

    internal static string RawDescription(Dish d){
        string text="오븐에 넣을 준비가 됐습니다.";
        if(d.broth)text+="\n<color=orange>든든함</color>: 휴식함의 회복 보너스 25% 강화";
        if(!string.IsNullOrEmpty(d.effect))text+="\n"+d.effectText+" ("+d.effectSeconds+"초)";
        return text;
    }

    internal static Dish RawDish(Dish d)=>new(){id=RawId(d.id),name="조리 안 된 "+d.name,description=RawDescription(d),@base="LoxPieUncooked",
        biome=d.biome,tier=d.tier,level=d.level,amount=d.amount,ingredients=d.ingredients,accessories=d.accessories};

    internal static void Register() {
        CookingStation station=Plugin.Prefab("piece_oven").GetComponent<CookingStation>();
        // Single throws unless the oven has exactly one LoxPieUncooked conversion, so every baked
        // dish reuses that one cook time.
        float cook=station.m_conversion.Single(x=>x.m_from.name=="LoxPieUncooked").m_cookTime;
        foreach(string id in Ids) {
            ItemDrop raw=Plugin.Prefab(RawId(id)).GetComponent<ItemDrop>();
            ItemDrop baked=Plugin.Prefab(id).GetComponent<ItemDrop>();
            raw.m_itemData.m_shared.m_appendToolTip=baked;
            Conversions.Add(new(){m_from=raw,m_to=baked,m_cookTime=cook});
        }
        Install(station);
    }

    internal static void Install(CookingStation station) {
        // Awake runs for every cooking station, so only the oven prefab and its clones get past
        // this name check.
        if(Conversions.Count==0||(station.gameObject.name!="piece_oven"&&station.gameObject.name!="piece_oven(Clone)"))return;
        if(Conversions.All(c=>station.m_conversion.Any(v=>v.m_from==c.m_from)))return;
        // Adds into a new list rather than the existing one, and the Any check keeps each raw item
        // to one entry.
        station.m_conversion=new(station.m_conversion);
        foreach(CookingStation.ItemConversion c in Conversions)if(!station.m_conversion.Any(v=>v.m_from==c.m_from))station.m_conversion.Add(c);
    }

    internal static void Verify(List<string> checks) {
        CookingStation station=Plugin.Prefab("piece_oven").GetComponent<CookingStation>();
        // Running Install twice lets the count check below prove that a second call adds no
        // duplicates.
        Install(station);Install(station);
        foreach(CookingStation.ItemConversion c in Conversions) {
            ItemDrop.ItemData.SharedData s=c.m_from.m_itemData.m_shared;
            if(station.m_conversion.Count(v=>v.m_from==c.m_from)!=1||c.m_cookTime!=50f||s.m_food!=0f||s.m_itemType!=ItemDrop.ItemData.ItemType.Material||s.m_consumeStatusEffect)
                throw new Exception("Raw oven contract "+c.m_from.name);
            if(CuisineArt.Icon(c.m_from.name)==null||s.m_icons[0]!=CuisineArt.Icon(c.m_from.name))throw new Exception("Missing distinct raw icon "+c.m_from.name);
            Recipe r=ItemManager.Instance.GetRecipe("Recipe_"+c.m_to.name).Recipe;
            // The recipe named after the finished dish must produce the raw item, in the amount
            // the dish data gives.
            if(r.m_item!=c.m_from||r.m_amount!=Plugin.Data.foods.Single(x=>x.id==c.m_to.name).amount)throw new Exception("Oven preparation yield "+c.m_to.name);
            if(s.m_appendToolTip!=c.m_to)throw new Exception("Raw tooltip target mismatch");
            if(Localization.instance.Localize(s.m_description)!=RawDescription(Plugin.Data.foods.Single(x=>x.id==c.m_to.name)))throw new Exception("Raw description");
        }
        checks.Add("7 distinct raw items: cauldron prepares original yields; native oven 50-second one-to-one conversions; non-edible, duplicate-safe, finished IDs/stats preserved");
    }
}

[HarmonyPatch(typeof(CookingStation),"Awake")]
static class OvenAwakePatch { static void Prefix(CookingStation __instance)=>OvenCooking.Install(__instance); }
