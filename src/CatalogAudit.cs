/*
 * Writes a snapshot of the game's items, recipes, cooking conversions, feasts, biome values, build
 * pieces and station extensions as indented JSON files in a given folder. Capture first runs
 * HeartyAudit.Capture on the same folder. It then switches the game's localization to Korean, so
 * every localized name in the output is Korean text. A finally block restores the previously
 * selected language even if a step throws. Items and recipes whose prefab names start with "HT_"
 * are left out, while the build catalog adds this plugin's own "HT_A_" accessory pieces. Each file
 * is written as soon as its data is gathered, so a failure part way leaves the earlier files in
 * place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx;
using HarmonyLib;
using Jotunn.Managers;
using Newtonsoft.Json;
using UnityEngine;

namespace HearthTable
{
    internal static class CatalogAudit
    {
        /// <summary>
        /// The folder must already exist, because File.WriteAllText does not create directories,
        /// and ObjectDB.instance and Localization.instance must be set up.
        /// </summary>
        internal static void Capture(string folder)
        {
            HeartyAudit.Capture(folder);
            var loc = Localization.instance;
            // Saved before the switch so the finally block can put the player's language back.
            string beforeLanguage = loc.GetSelectedLanguage();
            try
            {
                // If Korean cannot be loaded, no file from this method is written, though
                // HeartyAudit.Capture has already written its output; finally still restores the
                // old language.
                if (!loc.SetupLanguage("Korean"))
                    throw new Exception("Korean localization unavailable");

                // Grouping by name collapses prefabs that share a name, so ToDictionary never
                // throws on a duplicate key. The dictionary serializes as a JSON object keyed by
                // prefab name.
                var items = ObjectDB.instance.m_items
                    .Where(g => g && !g.name.StartsWith("HT_") && g.GetComponent<ItemDrop>())
                    .GroupBy(g => g.name)
                    .ToDictionary(g => g.Key, g =>
                    {
                        // Only the first prefab of each name group supplies the data. Token is the
                        // name key without its leading '$', for example "$item_x" becomes
                        // "item_x".
                        ItemDrop.ItemData.SharedData s = g.First().GetComponent<ItemDrop>().m_itemData.m_shared;
                        return new
                        {
                            Prefab = g.Key,
                            Token = s.m_name.TrimStart('$'),
                            Name = loc.Localize(s.m_name),
                            Health = s.m_food,
                            Stamina = s.m_foodStamina,
                            Eitr = s.m_foodEitr,
                            Regen = s.m_foodRegen,
                            Duration = s.m_foodBurnTime,
                            ItemType = (int)s.m_itemType
                        };
                    });
                // Recipes with no output item are dropped, and ingredient slots with no item are
                // skipped; Station is an empty string for recipes crafted without a station.
                var recipes = ObjectDB.instance.m_recipes
                    .Where(r => r && r.m_item && !r.m_item.name.StartsWith("HT_"))
                    .Select(r => new
                    {
                        Name = r.name,
                        Item = r.m_item.name,
                        Amount = r.m_amount,
                        MinStationLevel = r.m_minStationLevel,
                        Station = r.m_craftingStation ? r.m_craftingStation.name : "",
                        Ingredients = r.m_resources.Where(i => i.m_resItem).Select(i => new { Prefab = i.m_resItem.name, Amount = i.m_amount })
                    })
                    .ToArray();
                // The game version is stored alongside the data so a snapshot can be matched to
                // the build it came from.
                File.WriteAllText(Path.Combine(folder, "current-objectdb.json"),
                    JsonConvert.SerializeObject(new { GameVersion = Version.CurrentVersion.ToString(), Items = items, Recipes = recipes }, Formatting.Indented));

                // FindObjectsOfTypeAll also returns inactive objects and loaded prefab assets, not
                // only scene instances. The result holds one row per conversion per station, and
                // conversions missing either end are skipped.
                var stationConversions = Resources.FindObjectsOfTypeAll<CookingStation>()
                    .Where(c => c.m_conversion != null)
                    .SelectMany(c => c.m_conversion.Where(x => x.m_from && x.m_to)
                        .Select(x => new
                        {
                            Station = c.gameObject.name,
                            From = x.m_from.gameObject.name,
                            To = x.m_to.gameObject.name,
                            CookTime = x.m_cookTime,
                            BonusYield = c.m_canGiveBonusYield
                        }))
                    .ToArray();
                // Requirements is null in the JSON when the feast object has no Piece component.
                var feasts = Resources.FindObjectsOfTypeAll<Feast>()
                    .Where(f => f.m_foodItem)
                    .Select(f => new
                    {
                        Prefab = f.gameObject.name,
                        FoodItem = f.m_foodItem.gameObject.name,
                        EatStacks = f.m_eatStacks,
                        Requirements = f.GetComponent<Piece>()
                            ? f.GetComponent<Piece>().m_resources.Where(x => x.m_resItem).Select(x => new { Prefab = x.m_resItem.gameObject.name, Amount = x.m_amount }).ToArray()
                            : null
                    })
                    .ToArray();
                File.WriteAllText(Path.Combine(folder, "food-conversions.json"),
                    JsonConvert.SerializeObject(new { StationConversions = stationConversions, Feasts = feasts }, Formatting.Indented));
                // Each Heightmap.Biome member is stored with its integer value and its name.
                File.WriteAllText(Path.Combine(folder, "biome-enum.json"),
                    JsonConvert.SerializeObject(Enum.GetValues(typeof(Heightmap.Biome)).Cast<Heightmap.Biome>()
                        .Select(b => new { Value = (int)b, Name = b.ToString() }).ToArray(), Formatting.Indented));

                // Assumes an item prefab named "Hammer" exists; its piece table is the source of
                // vanilla build pieces.
                PieceTable buildPieces = ObjectDB.instance.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces;
                // An accessory key with no registered prefab yields null, which the Where drops.
                // Distinct keeps a piece only once if it appears in both sources.
                GameObject[] pieces = buildPieces.m_pieces
                    .Concat(Plugin.Data.accessoryNames.Keys.Select(k => PrefabManager.Instance.GetPrefab("HT_A_" + k)))
                    .Where(g => g && g.GetComponent<Piece>())
                    .Distinct().ToArray();
                var buildings = pieces
                    .Select(g =>
                    {
                        // Resource names are localized from each ingredient item's shared name
                        // token.
                        Piece piece = g.GetComponent<Piece>();
                        return new
                        {
                            Prefab = g.name,
                            Name = loc.Localize(piece.m_name),
                            DescriptionToken = piece.m_description,
                            Description = loc.Localize(piece.m_description),
                            Resources = piece.m_resources.Where(x => x.m_resItem).Select(x => new
                            {
                                Prefab = x.m_resItem.gameObject.name,
                                Name = loc.Localize(x.m_resItem.m_itemData.m_shared.m_name),
                                Amount = x.m_amount
                            }).ToArray()
                        };
                    })
                    .ToArray();
                File.WriteAllText(Path.Combine(folder, "building-catalog.json"),
                    JsonConvert.SerializeObject(buildings, Formatting.Indented));

                // Extensions are read only from the Hammer table, so accessory pieces never appear
                // in this file. Station and ConnectionPrefab are empty strings when unset, and
                // ConnectionOffset is written as the Vector3 text form.
                var extensions = buildPieces.m_pieces
                    .Where(g => g && g.GetComponent<StationExtension>())
                    .Select(g =>
                    {
                        StationExtension e = g.GetComponent<StationExtension>();
                        Piece piece = g.GetComponent<Piece>();
                        return new
                        {
                            Prefab = g.name,
                            Token = piece.m_name,
                            Name = loc.Localize(piece.m_name),
                            Station = e.m_craftingStation ? e.m_craftingStation.name : "",
                            MaxStationDistance = e.m_maxStationDistance,
                            Stack = e.m_stack,
                            ConnectionPrefab = e.m_connectionPrefab ? e.m_connectionPrefab.name : "",
                            ConnectionOffset = e.m_connectionOffset.ToString(),
                            ContinuousConnection = e.m_continousConnection,
                            HoverOffset = e.m_hoverOffset,
                            IsUpgrade = piece.m_isUpgrade,
                            SpaceRequirement = piece.m_spaceRequirement
                        };
                    })
                    .ToArray();
                File.WriteAllText(Path.Combine(folder, "station-extension-prefabs.json"),
                    JsonConvert.SerializeObject(extensions, Formatting.Indented));
            }
            finally { loc.SetupLanguage(beforeLanguage); }
        }
    }
}
