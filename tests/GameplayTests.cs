/*
 * Checks the mod's gameplay rules inside one booted process with xUnit. The Booted fixture boots
 * once, and every test shares its player and world. To keep one test's pieces out of another's
 * reach, tests place their stations at separate x offsets (100, 200, 300 and onward), and several
 * reset foods, status effects or the crafting station before they return. DeclarationOrder sorts
 * the tests by source order, so J99, which destroys the plug-in and checks that its Harmony
 * patches are gone, runs after all others. Between steps the tests call Host.Run so that timed
 * work, such as the oven's baking, happens before the next assertion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HarmonyLib;
using HearthTable.Example;
using Jotunn.Managers;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace HearthTable.Tests;

/// <summary>Boots the mod once, through the example's host code, for the gameplay tests.</summary>
public sealed class Booted
{
    /// <summary>
    /// Field initialisers run before the constructor body, so the mod is booted here before the
    /// constructor lets it run for a tenth of a second.
    /// </summary>
    public readonly Player Player = Host.Boot();
    public Booted() => Host.Run(.1f);
}

/// <summary>Runs the tests in the order they are written: the last one destroys the plug-in.</summary>
public sealed class DeclarationOrder : ITestCaseOrderer
{
    /// <summary>
    /// Within one class, method metadata tokens rise in the order the methods are declared, so
    /// sorting by them gives source order.
    /// </summary>
    public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase =>
        testCases.OrderBy(t => ((IReflectionMethodInfo)t.TestMethod.Method).MethodInfo.MetadataToken);
}

/// <summary>
/// The gameplay jobs, in one process booted as the host boots the mod, driven through the game
/// stand-in's own methods; each test works at its own spot in the world.
/// </summary>
[TestCaseOrderer("HearthTable.Tests.DeclarationOrder", "HearthTable.Tests")]
public class GameplayTests : IClassFixture<Booted>
{
    private readonly Player player;
    /// <summary>
    /// xUnit builds this class anew for each test but hands each one the same Booted instance, so
    /// all tests act on one player.
    /// </summary>
    public GameplayTests(Booted booted) => player = booted.Player;

    private static GameObject Place(string prefab, Vector3 at) => UnityEngine.Object.Instantiate(PrefabManager.Instance.GetPrefab(prefab), at, Quaternion.identity);
    private static CraftingStation Cauldron(Vector3 at) => Place("piece_cauldron", at).GetComponent<CraftingStation>();
    /// <summary>
    /// Recipes are found by the name "Recipe_" plus the dish id, so a dish with id HT_X gives
    /// Recipe_HT_X, the form J01 counts.
    /// </summary>
    private static Recipe RecipeOf(Dish dish) => ItemManager.Instance.GetRecipe("Recipe_" + dish.id).Recipe;
    private static ItemDrop.ItemData Item(string id) => PrefabManager.Instance.GetPrefab(id).GetComponent<ItemDrop>().m_itemData;
    /// <summary>
    /// GetAvailableRecipes fills the list passed by reference. A recipe whose kitchen conditions
    /// fail is expected to be absent from it.
    /// </summary>
    private List<Recipe> Available()
    {
        var list = new List<Recipe>();
        player.GetAvailableRecipes(ref list);
        return list;
    }
    private void ClearEffectsAndFoods()
    {
        player.GetFoods().Clear();
        // The effects are copied to an array first, so removing them does not alter the collection
        // being walked.
        foreach (StatusEffect effect in player.GetSEMan().GetStatusEffects().ToArray()) player.GetSEMan().RemoveStatusEffect(effect, false);
    }
    /// <summary>Clears effects and foods, then starts Rested.</summary>
    private SEMan StartRested()
    {
        ClearEffectsAndFoods();
        SEMan seman = player.GetSEMan();
        // Single fails unless ObjectDB holds exactly one SE_Rested, the Rested effect that the
        // Hearty tests depend on.
        seman.AddStatusEffect(ObjectDB.instance.m_StatusEffects.OfType<SE_Rested>().Single(), true);
        return seman;
    }
    /// <summary>
    /// A broth with no gourmet effect, so eating it can bring the Hearty marker without also adding
    /// an HT_Gourmet effect; First throws if the catalog has none.
    /// </summary>
    private static ItemDrop.ItemData PlainBroth() => Item(Plugin.Data.foods.First(d => d.broth && string.IsNullOrEmpty(d.effect)).id);
    /// <summary>
    /// Reads in Korean, the language the catalog's name fields are checked against. The previous
    /// language is restored in finally, so a failing read does not leave later tests in Korean.
    /// </summary>
    private static string InKorean(Func<string> read)
    {
        string before = Localization.instance.GetSelectedLanguage();
        Localization.instance.SetupLanguage("Korean");
        try { return read(); } finally { Localization.instance.SetupLanguage(before); }
    }

    [Fact]
    public void J01_RegistrationPutsTheCatalogIntoTheGame()
    {
        ObjectDB db = ObjectDB.instance;
        // The counts are fixed to the catalog: 83 HT_ items and 76 enabled HT recipes whose
        // station is the cauldron prefab, the same figures the self-test check in ModeRunTests
        // reports.
        Assert.Equal(83, db.m_items.Count(x => x.name.StartsWith("HT_")));
        CraftingStation cauldron = PrefabManager.Instance.GetPrefab("piece_cauldron").GetComponent<CraftingStation>();
        Assert.Equal(76, db.m_recipes.Count(r => r.name.StartsWith("Recipe_HT_") && r.m_enabled && r.m_craftingStation == cauldron));
        // There is one HT_Gourmet status effect per dish that has an effect, plus two others; J07
        // finds active gourmet effects through this category.
        Assert.Equal(Plugin.Data.foods.Count(d => !string.IsNullOrEmpty(d.effect)) + 2, db.m_StatusEffects.Count(s => s.m_category == "HT_Gourmet"));
        Assert.Contains(db.m_StatusEffects, s => s == Hearty.Template);
        // Where keeps the HT_A_ pieces in menu order, so both which accessories the hammer offers
        // and their sequence must equal BuildMenuOrder.Order.
        Assert.Equal(BuildMenuOrder.Order, db.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces.m_pieces.Select(p => p.name).Where(n => n.StartsWith("HT_A_")));
        // Localising $ plus the first food's id in Korean must give that dish's name field.
        Assert.Equal(Plugin.Data.foods[0].name, InKorean(() => Localization.instance.Localize("$" + Plugin.Data.foods[0].id)));
    }

    [Fact]
    public void J06_ARuledRecipeNeedsTheCauldronItsLevelMaterialsAndAccessories()
    {
        // A dish whose only accessory is the Strainer, at level 1 or 2, and not baked in the oven,
        // so a cauldron, at most one extension and one Strainer make up its whole kitchen.
        Dish dish = Plugin.Data.foods.First(d => d.accessories.SequenceEqual(new[] { "Strainer" }) && d.level <= 2 && !OvenCooking.IsBaked(d.id));
        Recipe recipe = RecipeOf(dish);
        Vector3 at = new Vector3(100, 0, 0);
        CraftingStation station = Cauldron(at);
        // The level test below places level - 1 butcher tables for a dish, so a level 2 dish needs
        // one here.
        if (dish.level == 2) Place("cauldron_ext3_butchertable", at + new Vector3(2, 0, 0));
        // Exactly the recipe's materials are given, so from here the only missing condition is the
        // Strainer.
        foreach (Piece.Requirement r in recipe.m_resources) player.GetInventory().AddItem(r.m_resItem.gameObject, r.m_amount);
        // The player takes the cauldron as its station, and 1.1 seconds pass before the
        // known-recipe checks.
        station.Interact(player);
        Host.Run(1.1f);
        string result = recipe.m_item.m_itemData.m_shared.m_name;
        // DoCrafting crafts whatever m_craftRecipe names, so the recipe is set once and used for
        // both attempts.
        InventoryGui.instance.m_craftRecipe = recipe;
        // Without the Strainer the recipe is neither listed nor known, and crafting yields
        // nothing.
        Assert.DoesNotContain(recipe, Available());
        Assert.False(player.IsRecipeKnown(result));
        InventoryGui.instance.DoCrafting(player);
        Assert.Equal(0, player.GetInventory().CountItems(result));
        // A Strainer placed in reach changes the kitchen, so the known recipes refresh.
        GameObject strainer = Place("HT_A_Strainer", at + new Vector3(1.5f, 0, 0));
        Host.Run(1.1f);
        Assert.True(player.IsRecipeKnown(result));
        Assert.Contains(recipe, Available());
        InventoryGui.instance.DoCrafting(player);
        // Now crafting yields the dish's amount, counted by the result's item name.
        Assert.Equal(dish.amount, player.GetInventory().CountItems(result));
        // Known, but no longer listed once the Strainer is gone.
        UnityEngine.Object.Destroy(strainer);
        Assert.DoesNotContain(recipe, Available());
        // Another station never lists it.
        player.SetCraftingStation(Place("piece_bench01", at + new Vector3(0, 0, 30)).GetComponent<CraftingStation>());
        Assert.DoesNotContain(recipe, Available());
        player.SetCraftingStation(null);
    }

    [Fact]
    public void KitchenAllowedRefusesEachMissingCondition()
    {
        // The dish needs level 2 or more and some accessory, so each kind of condition can be
        // withheld in turn.
        Dish dish = Plugin.Data.foods.First(d => d.level >= 2 && d.accessories.Length > 0);
        Recipe recipe = RecipeOf(dish);
        Vector3 at = new Vector3(200, 0, 0);
        CraftingStation station = Cauldron(at);
        // The conditions are met one at a time: first no player, then no station, then a workbench
        // 30 m off, then the cauldron with too few levels. Allowed turns true only once all of
        // them are met.
        Assert.False(Kitchen.Allowed(null, recipe));
        player.SetCraftingStation(null);
        Assert.False(Kitchen.Allowed(player, recipe));
        player.SetCraftingStation(Place("piece_bench01", at + new Vector3(0, 0, 30)).GetComponent<CraftingStation>());
        Assert.False(Kitchen.Allowed(player, recipe));
        player.SetCraftingStation(station);
        // Each accessory stands 1.5 m from the cauldron, inside even the Strainer's 2 m reach.
        foreach (string accessory in dish.accessories) Place("HT_A_" + accessory, at + new Vector3(0, 0, -1.5f));
        // Every material is made known; the unknown recipe below lacks this condition.
        foreach (Piece.Requirement r in recipe.m_resources) player.AddKnownItem(r.m_resItem.m_itemData);
        // Still refused, because no extension stands yet and the cauldron is below the dish's
        // level.
        Assert.False(Kitchen.Allowed(player, recipe));
        // Adds level - 1 butcher tables, 1 m apart in z; a level 3 dish gets two, at z offsets 1
        // and 2.
        for (int level = 1; level < dish.level; level++) Place("cauldron_ext3_butchertable", at + new Vector3(2, 0, level));
        Assert.True(Kitchen.Allowed(player, recipe));
        // A recipe at or below this level with some material the player has not learned must be
        // refused even with the kitchen complete; First throws if no such recipe exists.
        Recipe unknown = Plugin.Data.foods.Where(d => d.level <= dish.level).Select(RecipeOf).First(r => r.m_resources.Any(x => !player.IsKnownMaterial(x.m_resItem.m_itemData.m_shared.m_name)));
        Assert.False(Kitchen.Allowed(player, unknown));
        // A dish needing an accessory not placed here. Its materials are made known, so the
        // missing accessory alone refuses it.
        Dish other = Plugin.Data.foods.First(d => d.level <= dish.level && d.accessories.Any(a => !dish.accessories.Contains(a)));
        foreach (Piece.Requirement r in RecipeOf(other).m_resources) player.AddKnownItem(r.m_resItem.m_itemData);
        Assert.False(Kitchen.Allowed(player, RecipeOf(other)));
        // The Strainer reaches 2 m, the others 4 m.
        CraftingStation far = Cauldron(at + new Vector3(0, 0, 60));
        Place("HT_A_Strainer", far.transform.position + new Vector3(-2.5f, 0, 0));
        Place("HT_A_Cool", far.transform.position + new Vector3(0, 0, 2.5f));
        // Both sit 2.5 m away, beyond the Strainer's 2 m but within the Cool's 4 m, so only Cool
        // is named.
        Assert.Equal(new[] { "Cool" }, Kitchen.Near(far));
        // One scan per station per batch, however many recipes ask.
        int scans = Kitchen.ScanCount;
        Kitchen.BeginBatch();
        // Three queries on the same station inside one batch, two Allowed and one Near, must add
        // exactly one to ScanCount.
        Kitchen.Allowed(player, recipe); Kitchen.Allowed(player, recipe); Kitchen.Near(station);
        Kitchen.EndBatch();
        Assert.Equal(scans + 1, Kitchen.ScanCount);
        player.SetCraftingStation(null);
    }

    [Fact]
    public void VisibilityDiagnosticLogsOncePerChange()
    {
        Vector3 at = new Vector3(300, 0, 0);
        CraftingStation station = Cauldron(at);
        // Away from a cauldron the diagnostic forgets its last line.
        player.SetCraftingStation(null);
        Host.Run(2.1f); Available(); Host.Run(2.1f);
        player.SetCraftingStation(station);
        // Console output is swapped for a StringWriter to capture the diagnostic, then restored in
        // finally along with the station.
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            // Two listings with nothing changed between them must log only one line.
            Available(); Host.Run(2.1f); Available(); Host.Run(2.1f);
            // A Cool 3 m off, within its 4 m reach, changes coolingInRange, so the next listing
            // logs again.
            Place("HT_A_Cool", at + new Vector3(0, 0, 3));
            Available(); Host.Run(2.1f); Available();
        }
        finally { Console.SetOut(console); player.SetCraftingStation(null); }
        // Only lines for recipe HT_F_58 are counted: one with coolingInRange=False from before the
        // Cool, and one with True after it.
        string[] lines = log.ToString().Split('\n').Where(l => l.Contains("Recipe visibility HT_F_58")).ToArray();
        Assert.Equal(2, lines.Length);
        Assert.Contains("coolingInRange=False", lines[0]);
        Assert.Contains("coolingInRange=True", lines[1]);
    }

    [Fact]
    public void J07_OneGourmetEffectAtATime()
    {
        ClearEffectsAndFoods();
        // Takes the first two dishes with an effect and a balanced dish. A gourmet effect's hash
        // is the stable hash of HT_Gourmet_ plus the dish id.
        Dish[] effects = Plugin.Data.foods.Where(d => !string.IsNullOrEmpty(d.effect)).Take(2).ToArray();
        Dish white = Plugin.Data.foods.First(d => d.role == "balanced");
        int[] Gourmet() => player.GetSEMan().GetStatusEffects().Where(s => s.m_category == "HT_Gourmet").Select(s => s.NameHash()).ToArray();
        // Eating the second effect dish replaces the first's effect rather than adding to it, and
        // the balanced dish leaves the second in place, so the category holds one effect at each
        // check.
        Assert.True(player.EatFood(Item(effects[0].id)));
        Assert.Equal(new[] { ("HT_Gourmet_" + effects[0].id).GetStableHashCode() }, Gourmet());
        Assert.True(player.EatFood(Item(effects[1].id)));
        Assert.Equal(new[] { ("HT_Gourmet_" + effects[1].id).GetStableHashCode() }, Gourmet());
        Assert.True(player.EatFood(Item(white.id)));
        Assert.Equal(new[] { ("HT_Gourmet_" + effects[1].id).GetStableHashCode() }, Gourmet());
        ClearEffectsAndFoods();
    }

    [Fact]
    public void J08_HeartyStrengthensRestedWhileBrothAndRestedLast()
    {
        SEMan seman = StartRested();
        // Regen starts from 1 and lets the status effect manager apply its modifiers: kind 0 for
        // health, 1 for stamina, anything else for eitr.
        float Regen(int kind) { float x = 1; if (kind == 0) seman.ModifyHealthRegen(ref x); else if (kind == 1) seman.ModifyStaminaRegen(ref x); else seman.ModifyEitrRegen(ref x); return x; }
        // These are the values with Rested alone, before any broth.
        float[] plain = { Regen(0), Regen(1), Regen(2) };
        Assert.True(player.EatFood(PlainBroth()));
        Host.Run(.1f);
        Assert.NotNull(seman.GetStatusEffect(Hearty.Hash));
        // Hearty adds a quarter of Rested's bonus over 1. If Rested gives 1.5, the expected value
        // is 1.5 + 0.5 × 0.25 = 1.625, compared to four decimal places.
        for (int kind = 0; kind < 3; kind++) Assert.Equal(plain[kind] + (plain[kind] - 1) * .25f, Regen(kind), 4);
        // The HUD must show an active status slot whose Icon image carries Hearty's icon and whose
        // text is the localised $HT_Hearty.
        RectTransform slot = Hud.instance.m_statusEffects.First(s => s.gameObject.activeSelf && s.Find("Icon").GetComponent<Image>().sprite == Hearty.Template.m_icon);
        Assert.Equal(Localization.instance.Localize("$HT_Hearty"), slot.GetComponentInChildren<TMP_Text>().text);
        // The broth food runs out: the marker goes and Rested is its own again.
        player.GetFoods()[0].m_time = .01f;
        Host.Run(.1f);
        Assert.Null(seman.GetStatusEffect(Hearty.Hash));
        Assert.Equal(plain[0], Regen(0), 4);
        // Rested ends while the broth lasts.
        Assert.True(player.EatFood(PlainBroth()));
        Host.Run(.1f);
        Assert.NotNull(seman.GetStatusEffect(Hearty.Hash));
        seman.RemoveStatusEffect(seman.GetStatusEffect(Hearty.RestedHash), false);
        Host.Run(.1f);
        Assert.Null(seman.GetStatusEffect(Hearty.Hash));
        ClearEffectsAndFoods();
    }

    [Fact]
    public void HeartyNeedsALivingOwnerWithBrothTimeAndRested()
    {
        SEMan seman = StartRested();
        // Active holds only with the owner alive, broth time left and Rested on; each condition is
        // broken in turn and then restored.
        player.EatFood(PlainBroth());
        Assert.True(Hearty.Active(player));
        player.m_health = 0;
        Assert.False(Hearty.Active(player));
        player.m_health = 100;
        player.GetFoods()[0].m_time = 0;
        Assert.False(Hearty.Active(player));
        player.GetFoods()[0].m_time = 100;
        // A view that is not valid, as on a remote copy, never adds the marker.
        Hearty.Sync(seman, player, PrefabManager.Instance.GetPrefab("piece_cauldron").GetComponent<ZNetView>());
        Assert.Null(seman.GetStatusEffect(Hearty.Hash));
        // Rested's time to live is cut to 0.01 so it ends in the next run. With health and broth
        // time restored, Rested ending is alone what turns Active false.
        var active = (SE_Rested)seman.GetStatusEffect(Hearty.RestedHash);
        active.m_ttl = .01f;
        Host.Run(.1f);
        Assert.False(Hearty.Active(player));
        ClearEffectsAndFoods();
    }

    [Fact]
    public void J09_TheOvenBakesARawPreparation()
    {
        CookingStation oven = Place("piece_oven", new Vector3(400, 0, 0)).GetComponent<CookingStation>();
        // Each oven id must appear exactly once, converting its raw id into the baked item of that
        // id.
        foreach (string id in OvenCooking.Ids) Assert.Single(oven.m_conversion, c => c.m_from.name == OvenCooking.RawId(id) && c.m_to.name == id);
        ItemDrop raw = PrefabManager.Instance.GetPrefab(OvenCooking.RawId(OvenCooking.Ids[0])).GetComponent<ItemDrop>();
        int slot = oven.AddItem(raw);
        // The item is still raw after 49 s but baked by 50.2 s, so the bake takes between those
        // two times.
        Host.Run(49);
        Assert.Equal(raw, oven.GetSlotItem(slot));
        Host.Run(1.2f);
        Assert.Equal(OvenCooking.Ids[0], oven.GetSlotItem(slot).name);
    }

    [Fact]
    public void OvenInstallIsDuplicateSafeAndOnlyForOvens()
    {
        CookingStation prefab = PrefabManager.Instance.GetPrefab("piece_oven").GetComponent<CookingStation>();
        int count = prefab.m_conversion.Count;
        // Installing twice more must not add conversions already present.
        OvenCooking.Install(prefab); OvenCooking.Install(prefab);
        Assert.Equal(count, prefab.m_conversion.Count);
        // The copy differs from the oven only by its name and its emptied conversion list, so
        // Install must refuse it by name.
        GameObject other = UnityEngine.Object.Instantiate(prefab.gameObject);
        other.name = "piece_cookingstation";
        other.GetComponent<CookingStation>().m_conversion = new List<CookingStation.ItemConversion>();
        OvenCooking.Install(other.GetComponent<CookingStation>());
        Assert.Empty(other.GetComponent<CookingStation>().m_conversion);
        UnityEngine.Object.Destroy(other);
    }

    [Fact]
    public void J10_AccessoriesMountByTheirRulesAndFollowTheCauldronInTheMenus()
    {
        Vector3 at = new Vector3(500, 0, 0);
        Piece wall = Place("wood_beam", at + new Vector3(0, 0, 5)).GetComponent<Piece>();
        // Selects a piece, aims at a point with a surface normal and an optional hit piece,
        // updates the ghost and places it; a refused placement reads as false.
        GameObject Try(string id, Vector3 normal, Piece hit)
        {
            player.SetSelectedPiece(PrefabManager.Instance.GetPrefab(id));
            player.SetAim(at, normal, hit);
            player.UpdatePlacementGhost(false);
            GameObject placed = player.PlacePiece();
            player.SetSelectedPiece(null);
            return placed;
        }
        // Ferment needs a wall piece with a sideways normal, so an upward normal or no hit piece
        // is refused. Once placed, it faces along the normal, its forward within 1e-4 squared of
        // Vector3.right.
        Assert.False(Try("HT_A_Ferment", Vector3.up, wall));
        Assert.False(Try("HT_A_Ferment", Vector3.right, null));
        GameObject ferment = Try("HT_A_Ferment", Vector3.right, wall);
        Assert.True(ferment);
        Assert.True((ferment.transform.rotation * Vector3.forward - Vector3.right).sqrMagnitude < 1e-4f);
        // Cool is refused on the wall's side, while the Strainer stands on an upward normal with
        // no hit piece.
        Assert.False(Try("HT_A_Cool", Vector3.right, wall));
        Assert.True(Try("HT_A_Strainer", Vector3.up, null));
        PieceTable hammer = ObjectDB.instance.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces;
        // The accessories must follow the cauldron as Strainer, Ferment, Cool, both in the
        // hammer's available list and in the by-usage list.
        hammer.UpdateAvailable(player);
        var names = hammer.m_availablePieces.Select(p => p.name).ToList();
        Assert.Equal(new[] { "piece_cauldron", "HT_A_Strainer", "HT_A_Ferment", "HT_A_Cool" }, names.Skip(names.IndexOf("piece_cauldron")).Take(4));
        var usage = new List<Piece>();
        ByUsagePieceList.GetAvailablePiecesWithTag(hammer, null, usage);
        names = usage.Select(p => p.name).ToList();
        Assert.Equal(new[] { "piece_cauldron", "HT_A_Strainer", "HT_A_Ferment", "HT_A_Cool" }, names.Skip(names.IndexOf("piece_cauldron")).Take(4));
    }

    [Fact]
    public void PlacementRefusesRayDataFromAnotherFrameOrPlayer()
    {
        player.SetSelectedPiece(PrefabManager.Instance.GetPrefab("HT_A_Strainer"));
        player.SetAim(new Vector3(550, 0, 0), Vector3.up);
        player.UpdatePlacementGhost(false);
        // The placement status is private, so it is read and written through reflection, and the
        // patch's Postfix is invoked directly with the player and its ghost.
        var status = AccessTools.Field(typeof(Player), "m_placementStatus");
        object valid = status.GetValue(player);
        var postfix = AccessTools.Method(typeof(PlacementPatch), "Postfix");
        // Dating the ray data one frame back must mark the placement Invalid.
        SurfacePatch.Frame--;
        postfix.Invoke(null, new object[] { player, AccessTools.Field(typeof(Player), "m_placementGhost").GetValue(player) });
        Assert.Equal("Invalid", status.GetValue(player).ToString());
        // After the status is restored, the frame is current but no player owns the ray data,
        // which again must give Invalid.
        status.SetValue(player, valid);
        SurfacePatch.Frame = Time.frameCount;
        SurfacePatch.Owner = null;
        postfix.Invoke(null, new object[] { player, AccessTools.Field(typeof(Player), "m_placementGhost").GetValue(player) });
        Assert.Equal("Invalid", status.GetValue(player).ToString());
        player.SetSelectedPiece(null);
    }

    [Fact]
    public void MenuOrderKeepsItsSequenceWithPiecesMissing()
    {
        GameObject Named(string name) => new GameObject(name);
        GameObject cauldron = PrefabManager.Instance.GetPrefab("piece_cauldron"), cool = PrefabManager.Instance.GetPrefab("HT_A_Cool"), strainer = PrefabManager.Instance.GetPrefab("HT_A_Strainer"), wood = Named("wood_wall");
        // Cool, wood, cauldron, Strainer becomes wood, cauldron, Strainer, Cool: the wood wall
        // keeps its place and the Cool moves to follow the Strainer.
        var pieces = new List<GameObject> { cool, wood, cauldron, strainer };
        BuildMenuOrder.Arrange(pieces);
        Assert.Equal(new[] { wood, cauldron, strainer, cool }, pieces);
        // The by-usage list drops the repeated Cool and skips the absent Strainer, leaving
        // cauldron then Cool.
        var byUsage = new List<Piece> { cool.GetComponent<Piece>(), cauldron.GetComponent<Piece>(), cool.GetComponent<Piece>() };
        UsageMenuOrder.Arrange(byUsage);
        Assert.Equal(new[] { "piece_cauldron", "HT_A_Cool" }, byUsage.Select(p => p.name));
        // With no cauldron present, the list is left as it was.
        var without = new List<GameObject> { cool, wood };
        BuildMenuOrder.Arrange(without);
        Assert.Equal(new[] { cool, wood }, without);
        UnityEngine.Object.Destroy(wood);
    }

    [Fact]
    public void AccessoryLevelExclusionNeverGoesBelowZero()
    {
        var postfix = AccessTools.Method(typeof(AccessoryLevelExclusion), "Postfix");
        var extensions = new List<StationExtension> { PrefabManager.Instance.GetPrefab("HT_A_Cool").GetComponent<StationExtension>() };
        // MethodBase.Invoke writes a by-ref argument back into the array, so arguments[1] shows
        // the level after the Postfix. A level of 0 stays 0 with an accessory present, and 3 stays
        // 3 when the list is null.
        object[] arguments = { extensions, 0 };
        postfix.Invoke(null, arguments);
        Assert.Equal(0, arguments[1]);
        arguments = new object[] { null, 3 };
        postfix.Invoke(null, arguments);
        Assert.Equal(3, arguments[1]);
    }

    [Fact]
    public void J11_MessagesShowTheModItemsName()
    {
        Dish dish = Plugin.Data.intermediates[0];
        // The $ token of a mod intermediate, given as a message argument, must come out as its
        // Korean name without the id. Afterwards, the caller's array must still hold the raw
        // token.
        string[] words = { "$" + dish.id };
        string message = InKorean(() => Localization.instance.Localize("$msg_nomore", words));
        Assert.Contains(dish.name, message);
        Assert.DoesNotContain(dish.id, message);
        Assert.Equal("$" + dish.id, words[0]);
    }

    [Fact]
    public void MessageArgumentsLeaveOtherWordsAlone()
    {
        var prefix = AccessTools.Method(typeof(LocalizedMessageArguments), "Prefix");
        // The words are an empty string, a vanilla token, plain text and null. With no mod token
        // among them, the Prefix must leave the very same array in place.
        string[] words = { "", "$item_wood", "plain", null };
        object[] arguments = { Localization.instance, words };
        prefix.Invoke(null, arguments);
        Assert.Same(words, arguments[1]);
    }

    [Fact]
    public void J12_RequirementLabelsShrinkForModMaterialsAndRestore()
    {
        // The row holds a child label named res_name, set to a fixed size of 18 with normal
        // wrapping and overflow.
        var row = new GameObject("row");
        var label = new GameObject("res_name").AddComponent<TextMeshProUGUI>();
        label.transform.SetParent(row.transform, false);
        label.fontSize = 18; label.fontSizeMin = 18; label.fontSizeMax = 18; label.textWrappingMode = TextWrappingModes.Normal; label.overflowMode = TextOverflowModes.Overflow;
        var material = new Piece.Requirement { m_resItem = PrefabManager.Instance.GetPrefab(Plugin.Data.intermediates[0].id).GetComponent<ItemDrop>(), m_amount = 1 };
        // A mod material switches the label to auto-sizing between 8 and 18 on one line, cut with
        // an ellipsis.
        InventoryGui.SetupRequirement(row.transform, material, player, true, 1);
        Assert.True(label.enableAutoSizing);
        Assert.Equal((8f, 18f, TextWrappingModes.NoWrap, TextOverflowModes.Ellipsis), (label.fontSizeMin, label.fontSizeMax, label.textWrappingMode, label.overflowMode));
        // A second setup keeps the layout first captured, not the shrunk one.
        label.fontSize = 9;
        InventoryGui.SetupRequirement(row.transform, material, player, true, 1);
        // A vanilla Wood requirement restores every captured value, setting fontSize back to 18
        // from 9 and turning auto-sizing off.
        InventoryGui.SetupRequirement(row.transform, new Piece.Requirement { m_resItem = PrefabManager.Instance.GetPrefab("Wood").GetComponent<ItemDrop>() }, player, true, 1);
        Assert.Equal((false, 18f, 18f, 18f, TextWrappingModes.Normal, TextOverflowModes.Overflow), (label.enableAutoSizing, label.fontSize, label.fontSizeMin, label.fontSizeMax, label.textWrappingMode, label.overflowMode));
        UnityEngine.Object.Destroy(row);
    }

    [Fact]
    public void CatalogAuditSkipsAnEmptyIngredientSlot()
    {
        Recipe stock = ObjectDB.instance.m_recipes.First(r => r.m_item && !r.m_item.name.StartsWith("HT_"));
        Piece.Requirement[] resources = stock.m_resources;
        // A requirement with no item is appended to a vanilla recipe, and the original array is
        // put back in finally. The written audit must list exactly the original ingredients'
        // prefabs.
        stock.m_resources = [.. resources, new Piece.Requirement { m_amount = 1 }];
        string folder = Directory.CreateTempSubdirectory("hearth-table-").FullName;
        try { CatalogAudit.Capture(folder); }
        finally { stock.m_resources = resources; }
        JToken listed = JObject.Parse(File.ReadAllText(Path.Combine(folder, "current-objectdb.json")))["Recipes"].First(r => (string)r["Name"] == stock.name);
        Assert.Equal(resources.Select(r => r.m_resItem.name), listed["Ingredients"].Select(i => (string)i["Prefab"]));
    }

    [Fact]
    public void J99_DestroyingThePluginUnpatchesIt()
    {
        // Patched is true while any patched method lists Plugin.Guid among its owners.
        bool Patched() => Harmony.GetAllPatchedMethods().Any(m => Harmony.GetPatchInfo(m)?.Owners.Contains(Plugin.Guid) == true);
        Assert.True(Patched());
        // No Host.Run follows the Destroy, so unpatching must happen during destruction; since
        // this leaves the mod unpatched, DeclarationOrder keeps this test last.
        UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectsByType<Plugin>(FindObjectsSortMode.None).Single());
        Assert.False(Patched());
    }
}
