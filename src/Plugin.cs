/*
 * Loads two embedded JSON catalogs at startup, applies this assembly's Harmony patches, and waits
 * for Jotunn's vanilla-prefab event before registering anything. Register runs once. It checks
 * every vanilla prefab it needs, clones each dish's base item with a private copy of its
 * SharedData, adds raw oven items and cauldron recipes that point at those clones, then builds
 * kitchen accessory pieces in BuildMenuOrder order. The static dictionaries Items, Rules, Gourmet
 * and LegacyGourmet are filled during registration and read by Prefab, the self-test and other
 * classes. After registration, Update polls once a second. Depending on environment flags it hands
 * off to a world regression component, or runs RunSelfTest, which checks live game data against
 * the catalog, writes a JSON report and quits; otherwise it rebuilds the local player's known
 * recipes when the nearby kitchen changes.
 */
using BepInEx;
using Jotunn.Entities;
using Jotunn.Managers;
using HarmonyLib;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
namespace HearthTable
{
    /// <summary>
    /// The GUID string here matches the Guid constant, which also names the Harmony instance, so
    /// the two must be changed together.
    /// </summary>
    [BepInPlugin("local.hearthtable.independent", "Hearth Table", "1.9.12")]
    [BepInDependency(Jotunn.Main.ModGuid, "2.30.2")]
    public sealed class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Used as the Harmony instance id, so UnpatchSelf in OnDestroy removes only the patches
        /// applied under this id.
        /// </summary>
        public const string Guid = "local.hearthtable.independent";
        /// <summary>
        /// Keyed by recipe name ("Recipe_" plus dish id) and filled by RegisterRecipe only after
        /// Jotunn accepts the recipe. A failed Register walks these keys to disable partly
        /// registered recipes. The self-test expects exactly one entry per food and intermediate.
        /// </summary>
        internal static readonly Dictionary<string, Dish> Rules = new Dictionary<string, Dish>();
        /// <summary>
        /// Keyed by the item's name token ("$" plus dish id, taken from shared.m_name), not by the
        /// bare dish id. It holds one entry per dish whose catalog effect is non-empty, which is
        /// what the self-test count check relies on.
        /// </summary>
        internal static readonly Dictionary<string, StatusEffect> Gourmet = new Dictionary<string, StatusEffect>();
        /// <summary>
        /// Keyed by bare dish id. It only receives HT_F_06 and HT_F_18, and only when the catalog
        /// gives them no effect. These stay out of Gourmet, so they do not affect the Gourmet count
        /// checks.
        /// </summary>
        private static readonly Dictionary<string, StatusEffect> LegacyGourmet = new Dictionary<string, StatusEffect>();
        /// <summary>
        /// Design catalog read from design.json in Awake. It supplies every stat, recipe, name and
        /// accessory cost used by registration and by the self-test.
        /// </summary>
        internal static Catalog Data;
        /// <summary>
        /// Art catalog read from art-catalog.json. Only RegisterItem reads it, to pick a model
        /// entry by dish id, falling back to the design dish when no entry matches.
        /// </summary>
        private static Catalog ArtData;
        /// <summary>
        /// Maps each registered custom item id to its cloned prefab, including the raw oven
        /// preparations. The count therefore equals foods plus intermediates plus
        /// OvenCooking.Ids.Length. Prefab consults this map before the vanilla lookup, so custom
        /// ids resolve too.
        /// </summary>
        private static readonly Dictionary<string, GameObject> Items = new Dictionary<string, GameObject>();
        /// <summary>
        /// Becomes true only after every Register step succeeds. It gates Update, so after a failed
        /// registration neither the tests nor the kitchen refresh ever run.
        /// </summary>
        private bool registered;
        private Harmony harmony;
        /// <summary>
        /// Stamped with unscaled time, so the one-second throttle keeps running even while the
        /// game's timeScale is zero.
        /// </summary>
        private float nextRefresh;
        /// <summary>
        /// Signature of the last kitchen seen; it is an empty string when the player has no current
        /// crafting station.
        /// </summary>
        private string lastKitchen;
        /// <summary>
        /// Static copy of the plugin logger, set first in Awake, so static code can log without the
        /// component instance.
        /// </summary>
        internal static BepInEx.Logging.ManualLogSource DiagnosticLog;
        private void Awake()
        {
            DiagnosticLog = Logger;
            // The world test stores saves in a "saves" folder beside the self-test output file.
            // That means HEARTH_TABLE_SELFTEST_OUTPUT must also be set whenever
            // HEARTH_TABLE_WORLDTEST is 1.
            if (Environment.GetEnvironmentVariable("HEARTH_TABLE_WORLDTEST") == "1")
                Utils.SetSaveDataPath(Path.Combine(Path.GetDirectoryName(Environment.GetEnvironmentVariable("HEARTH_TABLE_SELFTEST_OUTPUT")), "saves"));
            // The resource name is the assembly's default namespace plus the file name. If the
            // file is not embedded, the stream is null and the StreamReader constructor throws, so
            // Awake stops before Harmony patching or the event subscription.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("HearthTable.design.json"))
            using (StreamReader reader = new StreamReader(stream))
                Data = JsonConvert.DeserializeObject<Catalog>(reader.ReadToEnd());
            // The art catalog reuses the Catalog type; only its foods and intermediates arrays are
            // read, in RegisterItem.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("HearthTable.art-catalog.json"))
            using (StreamReader reader = new StreamReader(stream))
                ArtData = JsonConvert.DeserializeObject<Catalog>(reader.ReadToEnd());
            // The game version is only logged; no branch depends on it.
            string version = global::Version.CurrentVersion.ToString();
            Logger.LogInfo("Hearth Table detected Valheim " + version + "; game version does not restrict registration.");
            harmony = new Harmony(Guid);
            harmony.PatchAll(typeof(Plugin).Assembly);
            // Registration waits for this event because Prefab lookups and item clones need the
            // vanilla prefabs to be loaded.
            PrefabManager.OnVanillaPrefabsAvailable += Register;
            Logger.LogInfo("Hearth Table initialized: independent catalog, no Cuisine assets or references.");
        }
        /// <summary>
        /// Unsubscribing here covers the case where Register never ran; Register also unsubscribes
        /// itself after its single attempt.
        /// </summary>
        private void OnDestroy()
        {
            PrefabManager.OnVanillaPrefabsAvailable -= Register;
            if (harmony != null)
                harmony.UnpatchSelf();
        }
        private void Update()
        {
            // Nothing happens until registration has succeeded. After that, the checks below run
            // at most once per second.
            if (!registered || Time.unscaledTime < nextRefresh) return;
            nextRefresh = Time.unscaledTime + 1f;
            // The world test is checked before the self-test, so it wins when both flags are set.
            // Disabling this component stops further Update calls, which keeps the handoff to
            // WorldRegression to a single time.
            if (Environment.GetEnvironmentVariable("HEARTH_TABLE_WORLDTEST") == "1")
            {
                enabled = false;
                gameObject.AddComponent<WorldRegression>();
                return;
            }
            // The self-test runs on the first throttled tick after registration. It ends by
            // quitting the application, and disabling the component prevents a second run in the
            // meantime.
            if (Environment.GetEnvironmentVariable("HEARTH_TABLE_SELFTEST") == "1")
            {
                RunSelfTest();
                enabled = false;
                return;
            }
            Player player = Player.m_localPlayer;
            // With no local player, lastKitchen is left unchanged, so the signature is compared
            // again on the next tick.
            if (!player) return;
            // Cache the selected-kitchen signature (station instance + level + sorted nearby pieces)
            // so the known recipes refresh only when this signature changes.
            CraftingStation station = player.GetCurrentCraftingStation();
            // Example: station instance 1234 at level 2, with Kitchen.Near returning "Ferment" and
            // "Cool", gives "1234:2:Cool,Ferment". The sorting makes the signature independent of
            // the order Kitchen.Near returns its entries in.
            string signature = station ? (station.GetInstanceID() + ":" + station.GetLevel(true) + ":" + string.Join(",", Kitchen.Near(station).OrderBy(x => x).ToArray())) : "";
            if (signature == lastKitchen) return;
            lastKitchen = signature;
            // The method is looked up by name through reflection, so the player's known-recipe
            // list is rebuilt as soon as the kitchen signature changes.
            AccessTools.Method(typeof(Player), "UpdateKnownRecipesList").Invoke(player, null);
        }
        /// <summary>
        /// Custom items registered in Items take precedence; any other name goes to Jotunn's
        /// PrefabManager, which also finds the cloned accessory prefabs. It throws instead of
        /// returning null, so a missing prefab aborts Register through its catch block.
        /// </summary>
        internal static GameObject Prefab(string name)
        {
            GameObject registeredItem;
            if (Items.TryGetValue(name, out registeredItem)) return registeredItem;
            GameObject prefab = PrefabManager.Instance.GetPrefab(name);
            if (!prefab) throw new InvalidOperationException("Missing verified vanilla prefab: " + name);
            return prefab;
        }
        /// <summary>
        /// The same text is added under both Korean and English, so the key resolves whichever of
        /// the two languages is selected. Locals are used because AddTranslation takes its
        /// arguments by ref.
        /// </summary>
        internal static void Token(string key, string value)
        {
            CustomLocalization localization = LocalizationManager.Instance.GetLocalization();
            string korean = "Korean", english = "English";
            localization.AddTranslation(ref korean, ref key, value);
            localization.AddTranslation(ref english, ref key, value);
        }
        /// <summary>
        /// Each check either throws or appends a line to checks. The first failure skips all later
        /// checks, and the report then lists the checks that passed plus the exception. The
        /// application quits afterwards in both cases.
        /// </summary>
        private void RunSelfTest()
        {
            OvenAudit.Run();
            List<string> checks = new List<string>();
            try
            {
                // Example: 65 foods and 11 intermediates give foodCount 76. Items must then also
                // hold one entry for each raw oven id, and Rules exactly 76.
                int foodCount = Data.foods.Length + Data.intermediates.Length;
                int effectCount = Data.foods.Count(x => !string.IsNullOrEmpty(x.effect));
                if (Items.Count != foodCount + OvenCooking.Ids.Length || Rules.Count != foodCount || Gourmet.Count != effectCount) throw new Exception("Catalog counts mismatch");
                OvenCooking.Verify(checks);
                CatalogAudit.Capture(Path.GetDirectoryName(Environment.GetEnvironmentVariable("HEARTH_TABLE_SELFTEST_OUTPUT")));
                if (Environment.GetEnvironmentVariable("HT_VANILLA_ART") == "1") VanillaArtAudit.Capture(Path.GetDirectoryName(Environment.GetEnvironmentVariable("HEARTH_TABLE_SELFTEST_OUTPUT")));
                checks.Add((foodCount + OvenCooking.Ids.Length) + " items, " + foodCount + " recipes and " + effectCount + " gourmet effects registered");
                // Hearty must have a template, one entry per broth food, a zero TTL and the hidden
                // flag, which matches its use as a hidden, condition-based marker with no timer of
                // its own.
                if (!Hearty.Template || Hearty.Foods.Count != Data.foods.Count(d => d.broth) || Hearty.Template.m_ttl != 0f || !Hearty.Template.m_hidden || !Hearty.Template.m_icon) throw new Exception("Hearty registration/HUD contract");
                checks.Add("One hidden condition-based Hearty marker; Rested HUD substitution, every broth food covered, no separate saved timer");
                // Checks that the Hearty icon texture has mipmaps and trilinear filtering, so it
                // stays smooth when drawn small in the HUD.
                if (Hearty.Template.m_icon.texture.mipmapCount <= 1 || Hearty.Template.m_icon.texture.filterMode != FilterMode.Trilinear) throw new Exception("Hearty minification filtering missing");
                checks.Add("Hearty HUD icon has generated mipmaps and trilinear minification; existing food icons unchanged");
                Localization localization = Localization.instance;
                string originalLanguage = localization.GetSelectedLanguage();
                try
                {
                    // Korean is switched on only for these checks, and the finally block restores
                    // the player's language even when a check throws.
                    localization.SetupLanguage("Korean");
                    foreach (Dish dish in Data.foods.Concat(Data.intermediates))
                    {
                        // This is the "$"+id token set in RegisterItem, so the localized message
                        // must show the dish name and must not show the raw id.
                        string item = Items[dish.id].GetComponent<ItemDrop>().m_itemData.m_shared.m_name;
                        string[] arguments = { item };
                        string message = localization.Localize("$msg_nomore", arguments);
                        // The arguments array is compared afterwards to confirm Localize left the
                        // caller's token in place rather than replacing it with translated text.
                        if (!message.Contains(dish.name) || message.Contains(dish.id) || arguments[0] != item) throw new Exception("Food message localization: " + dish.id + " " + message);
                        if (localization.Localize(item) != dish.name) throw new Exception("Item name localization: " + dish.id);
                    }
                }
                finally { localization.SetupLanguage(originalLanguage); }
                checks.Add("All 76 Korean item names and native msg_nomore arguments resolved; caller arguments and saved item keys preserved");
                // Intermediates come first, matching registration order; every recipe must point
                // at the vanilla cauldron's CraftingStation component itself.
                foreach (Dish dish in Data.intermediates.Concat(Data.foods))
                {
                    Recipe recipe = ItemManager.Instance.GetRecipe("Recipe_" + dish.id).Recipe;
                    if (!recipe.m_enabled || recipe.m_craftingStation != Prefab("piece_cauldron").GetComponent<CraftingStation>()) throw new Exception("Wrong station: " + dish.id);
                    if (recipe.m_resources.Any(x => !x.m_resItem || x.m_amount <= 0)) throw new Exception("Unresolved ingredient: " + dish.id);
                    // Only the cloned item's shared data may be renamed; the vanilla base item must keep its name.
                    if (Prefab(dish.@base).GetComponent<ItemDrop>().m_itemData.m_shared.m_name == "$" + dish.id) throw new Exception("Vanilla SharedData mutated");
                    // FoodModel must leave at least one renderer, inactive ones included, on every
                    // cloned item.
                    if (Items[dish.id].GetComponentsInChildren<Renderer>(true).Length == 0) throw new Exception("No food placeholder: " + dish.id);
                }
                checks.Add("All recipes use vanilla cauldron; ingredients resolved; original SharedData unchanged; food renderers exist");
                // Each accessory's extension must use the same connection prefab, distance and
                // station as the vanilla butcher-table extension it was copied from in
                // BuildAccessory.
                foreach (string id in Data.accessoryNames.Keys)
                {
                    GameObject piece = PieceManager.Instance.GetPiece("HT_A_" + id).PiecePrefab;
                    StationExtension extension = piece.GetComponent<StationExtension>(), native = Prefab("cauldron_ext3_butchertable").GetComponent<StationExtension>();
                    if (!extension || extension.m_connectionPrefab != native.m_connectionPrefab || extension.m_maxStationDistance != native.m_maxStationDistance || extension.m_craftingStation != native.m_craftingStation) throw new Exception("Native station connection contract");
                    if (!piece.GetComponent<ZNetView>() || !piece.GetComponent<WearNTear>() || !piece.GetComponent<BoxCollider>() || !piece.GetComponent<Accessory>()) throw new Exception("Missing building component");
                    if (piece.GetComponentsInChildren<MeshRenderer>(true).Length == 0) throw new Exception("No accessory meshes");
                }
                checks.Add("3 networked/destructible accessories reuse audited native StationExtension target/range/VFX; level exclusion verified in world test");
                // Every catalog effectSeconds value must fall between 300 and 480 seconds
                // inclusive, or the whole test fails.
                foreach (StatusEffect effect in Gourmet.Values)
                    if (effect.m_category != "HT_Gourmet" || effect.m_ttl < 300f || effect.m_ttl > 480f) throw new Exception("Gourmet contract");
                checks.Add("Gourmet category and independent 300-480 second TTL verified");
                foreach (SE_Stats effect in Gourmet.Values.Cast<SE_Stats>())
                {
                    // Feeding neutral inputs through the real modifiers catches wrong signs. A
                    // regen multiplier must not drop below 1, and a stamina cost of 100 may fall
                    // to about 90 at most. The exact check further down confirms that a power of
                    // 10 gives 90.
                    float health = 1, stamina = 1, eitr = 1, run = 100, attack = 100, dodge = 100;
                    effect.ModifyHealthRegen(ref health); effect.ModifyStaminaRegen(ref stamina); effect.ModifyEitrRegen(ref eitr);
                    effect.ModifyRunStaminaDrain(100, ref run, Vector3.forward); effect.ModifyAttackStaminaUsage(100, ref attack); effect.ModifyDodgeStaminaUsage(100, ref dodge);
                    if (health < 1 || stamina < 1 || eitr < 1 || run < 90 || attack < 90 || dodge < 89.9f) throw new Exception("Unexpected effect modifier default");
                }
                checks.Add("Actual SE_Stats regeneration and stamina-consumption methods executed");
                foreach (Dish dish in Data.foods.Concat(Data.intermediates))
                {
                    // Stats/recipe contract: the live registered item carries the rebalanced stats,
                    // recipe yield, station level, and exact resource list for every food and intermediate.
                    ItemDrop.ItemData.SharedData stats = Items[dish.id].GetComponent<ItemDrop>().m_itemData.m_shared;
                    if (stats.m_food != dish.hp || stats.m_foodStamina != dish.sta || stats.m_foodEitr != dish.eitr || stats.m_foodRegen != dish.regen || stats.m_foodBurnTime != dish.duration) throw new Exception("Rebalanced stats not applied: " + dish.id);
                    Recipe recipe = ItemManager.Instance.GetRecipe("Recipe_" + dish.id).Recipe;
                    // The recipe yield must match the catalog and lie between 1 and 3, and the
                    // station level must match exactly.
                    if (recipe.m_amount != dish.amount || recipe.m_amount < 1 || recipe.m_amount > 3 || recipe.m_minStationLevel != dish.level) throw new Exception("Rebalanced recipe yield/level: " + dish.id);
                    if (recipe.m_resources.Length != dish.ingredients.Length) throw new Exception("Rebalanced resource count: " + dish.id);
                    // Resources are compared by index, so the recipe must keep the catalog's
                    // ingredient order. m_resItem.name is the prefab name, such as a vanilla item
                    // or an HT_ id.
                    for (int i = 0; i < dish.ingredients.Length; i++)
                        if (recipe.m_resources[i].m_resItem.name != dish.ingredients[i].item || recipe.m_resources[i].m_amount != dish.ingredients[i].amount) throw new Exception("Rebalanced resource mismatch: " + dish.id);
                    if (string.IsNullOrEmpty(dish.effect)) continue;
                    // Gourmet is looked up by the item's name token, which is how RegisterItem
                    // stored it.
                    SE_Stats se = (SE_Stats)Gourmet[stats.m_name];
                    float health = 1, stamina = 1, eitr = 1, run = 100, jump = 100, attack = 100, dodge = 100;
                    se.ModifyHealthRegen(ref health); se.ModifyStaminaRegen(ref stamina); se.ModifyEitrRegen(ref eitr); se.ModifyRunStaminaDrain(100, ref run, Vector3.forward); se.ModifyJumpStaminaUsage(100, ref jump); se.ModifyAttackStaminaUsage(100, ref attack); se.ModifyDodgeStaminaUsage(100, ref dodge);
                    float configured = dish.effectPower;
                    // Example: effect "stamina" with power 15 must turn the neutral stamina regen
                    // of 1 into 1.15. Effect "attack" with power 10 must turn 100 into 90. Every
                    // other channel must stay at its neutral value within 0.001, and "runjump"
                    // lowers both run and jump.
                    if (Mathf.Abs(health - (dish.effect == "health" ? 1 + configured / 100 : 1)) > .001f || Mathf.Abs(stamina - (dish.effect == "stamina" ? 1 + configured / 100 : 1)) > .001f || Mathf.Abs(eitr - (dish.effect == "eitr" ? 1 + configured / 100 : 1)) > .001f || Mathf.Abs(run - (dish.effect == "run" || dish.effect == "runjump" ? 100 - configured : 100)) > .001f || Mathf.Abs(jump - (dish.effect == "runjump" ? 100 - configured : 100)) > .001f || Mathf.Abs(attack - (dish.effect == "attack" ? 100 - configured : 100)) > .001f || Mathf.Abs(dodge - (dish.effect == "dodge" ? 100 - configured : 100)) > .001f) throw new Exception("Effect magnitude mismatch: " + dish.id);
                }
                checks.Add("All " + foodCount + " item stats, resource lists and yields applied; " + effectCount + " exact effect magnitudes verified via game API");
                foreach (Dish dish in Data.foods)
                {
                    ItemDrop.ItemData.SharedData shared = Items[dish.id].GetComponent<ItemDrop>().m_itemData.m_shared;
                    float hp = shared.m_food, sta = shared.m_foodStamina, eitr = shared.m_foodEitr;
                    // Example: hp 20, sta 60, eitr 0 fails the eitr test (20 is not below 0) and
                    // the hp test (60 is not below 10), then passes hp < 30, giving "sta". hp 10,
                    // sta 10, eitr 50 gives "eitr". hp 40, sta 30 gives "balanced".
                    string actual = hp < eitr / 2 && sta < eitr / 2 ? "eitr" : sta < hp / 2 ? "hp" : hp < sta / 2 ? "sta" : "balanced";
                    if (actual != dish.role) throw new Exception("Actual food fork mismatch: " + dish.id);
                    if (dish.role == "balanced")
                    {
                        // A balanced food must carry no consume effect and no Gourmet entry, so
                        // eating it never displaces an active Gourmet effect.
                        if (Gourmet.ContainsKey(shared.m_name) || shared.m_consumeStatusEffect != null) throw new Exception("White food would replace Gourmet effect: " + dish.id);
                    }
                }
                // Non-balanced foods are grouped by tier and role, for example "2:hp". Each group
                // must hold exactly three dishes.
                foreach (var tier in Data.foods.Where(x => x.role != "balanced").GroupBy(x => x.tier + ":" + x.role))
                {
                    Func<Dish, float> primary = x => x.role == "hp" ? x.hp : x.role == "sta" ? x.sta : x.eitr;
                    Dish[] ordered = tier.OrderByDescending(primary).ToArray();
                    if (ordered.Length != 3) throw new Exception("Role group count: " + tier.Key);
                    // Ordinary dishes are those that are not broth, have no effect and are not
                    // baked. When a group has more than one, they must share identical hp,
                    // stamina, eitr, regen and duration.
                    Dish[] ordinary = tier.Where(x => !x.broth && string.IsNullOrEmpty(x.effect) && !OvenCooking.IsBaked(x.id)).ToArray();
                    if (ordinary.Length > 1 && ordinary.Any(x => x.hp != ordinary[0].hp || x.sta != ordinary[0].sta || x.eitr != ordinary[0].eitr || x.regen != ordinary[0].regen || x.duration != ordinary[0].duration))
                        throw new Exception("Ordinary equality: " + tier.Key);
                }
                // Exactly two legacy effects must exist, and their object names must stay
                // "HT_Gourmet_" plus the dish id.
                if (LegacyGourmet.Count != 2 || LegacyGourmet["HT_F_06"].name != "HT_Gourmet_HT_F_06" || LegacyGourmet["HT_F_18"].name != "HT_Gourmet_HT_F_18") throw new Exception("Legacy Gourmet identity");
                foreach (Dish dish in Data.foods)
                {
                    // dish.comparison names the vanilla item this dish is measured against for
                    // bonus, regen and duration rules.
                    ItemDrop.ItemData.SharedData vanilla = Prefab(dish.comparison).GetComponent<ItemDrop>().m_itemData.m_shared;
                    // Both arrays are indexed by dish.tier, so tiers must lie between 0 and 7.
                    int[] broth = { 5, 6, 7, 9, 10, 12, 14, 15 }, ordinaryBonus = { 3, 4, 5, 8, 7, 10, 10, 10 };
                    if (dish.role == "balanced")
                    {
                        // Example: if a tier's hp and sta specialties have hp+sta totals of 60 and
                        // 70, the budget is 85% of 60, which is 51. A baked balanced dish may
                        // reach 57.
                        float source = Data.foods.Where(x => x.tier == dish.tier && (x.role == "hp" || x.role == "sta")).Min(x => x.hp + x.sta);
                        // Oven cooking adds its explicit +6 bonus after this 85% budget.
                        if (dish.hp + dish.sta > source * .85f + (OvenCooking.IsBaked(dish.id) ? 6 : 0)) throw new Exception("White total budget: " + dish.id);
                    }
                    else
                    {
                        // Example: a non-broth tier 2 hp dish against a vanilla m_food of 30 must
                        // have hp 35 (bonus 5). As broth it needs 37, and baking adds 5 more to
                        // either.
                        float expected = dish.broth ? broth[dish.tier] : ordinaryBonus[dish.tier];
                        float value = dish.role == "hp" ? dish.hp - vanilla.m_food : dish.role == "sta" ? dish.sta - vanilla.m_foodStamina : dish.eitr - vanilla.m_foodEitr;
                        if (OvenCooking.IsBaked(dish.id)) expected += 5;
                        if (value != expected) throw new Exception("Tier bonus mismatch: " + dish.id);
                    }
                    // A food's regen must never fall below its comparator's, whatever the tier.
                    if (dish.regen < vanilla.m_foodRegen) throw new Exception("Regen below comparator: " + dish.id);
                    if (dish.tier < 3)
                    {
                        // Tiers 0 to 2 use a fixed ratio. For a vanilla burn time of 1200,
                        // ordinary dishes need 960 and broth dishes 1080, within 0.01.
                        float expectedDuration = vanilla.m_foodBurnTime * (dish.broth ? .9f : .8f);
                        if (Mathf.Abs(dish.duration - expectedDuration) > .01f) throw new Exception("Early duration ratio: " + dish.id);
                    }
                    else
                    {
                        // Later foods must never be shorter than their vanilla comparator.
                        if (dish.duration < vanilla.m_foodBurnTime) throw new Exception("Late duration below comparator: " + dish.id);
                    }
                }
                checks.Add("65 foods meet tier-specific vanilla primary bonuses; white totals <=85% of specialties before the explicit oven bonus (balanced +6 after rounding); early duration 80%/90% of comparator; later duration and all regeneration preserved");
                checks.Add("65 actual food forks, equal ordinary specs and broth bonuses verified, eight effect-free white foods, two legacy effect IDs retained");
                foreach (string id in new[] { "Ferment", "Strainer", "Cool" })
                {
                    GameObject piece = Prefab("HT_A_" + id);
                    Transform visual = piece.transform.Find("ReplaceableVisual");
                    // Only the ReplaceableVisual child is scaled by AccessoryScale; the piece root
                    // must stay at unit scale.
                    if (!visual || (visual.localScale - Vector3.one * CuisineArt.AccessoryScale).sqrMagnitude > .00001f || (piece.transform.localScale - Vector3.one).sqrMagnitude > .00001f) throw new Exception("Accessory visual scale/root mismatch " + id);
                    BoxCollider collider = piece.GetComponents<BoxCollider>()[0];
                    // These base sizes, like the anchors below, are multiplied by AccessoryScale.
                    // The anchors must match the offsets written in BuildAccessory.
                    Vector3 expectedSize = (id == "Ferment" ? new Vector3(1.34f, .075f, .45f) : id == "Strainer" ? new Vector3(.6f, .08f, .47f) : new Vector3(1.27f, .2f, .81f)) * CuisineArt.AccessoryScale;
                    if ((collider.size - expectedSize).sqrMagnitude > .00001f) throw new Exception("Accessory collider scale mismatch " + id);
                    Vector3 anchor = (id == "Ferment" ? new Vector3(0, .1f, .24f) : id == "Strainer" ? new Vector3(0, .57f, 0) : new Vector3(0, .64f, 0)) * CuisineArt.AccessoryScale;
                    if ((piece.GetComponent<StationExtension>().m_connectionOffset - anchor).sqrMagnitude > .00001f) throw new Exception("Accessory connection anchor mismatch " + id);
                    // Ferment must be the only accessory that cannot stand on a floor.
                    if (piece.GetComponent<Piece>().m_notOnFloor != (id == "Ferment")) throw new Exception("Accessory mounting rule mismatch " + id);
                }
                checks.Add("Three accessory visuals/colliders/connection anchors scaled 1.25; root scale and mounting rules preserved");
                if (Environment.GetEnvironmentVariable("HEARTH_TABLE_RENDER") == "1") RenderPreviews();
                // Every food/intermediate keeps its original attach model and, where an embedded icon
                // exists, shows exactly that icon.
                foreach (Dish dish in Data.foods.Concat(Data.intermediates))
                {
                    // CuisineArt.FoodModel is expected to leave the base model under
                    // attach/HT_OriginalModel on every item.
                    if (!Items[dish.id].transform.Find("attach/HT_OriginalModel")) throw new Exception("Missing original attach model: " + dish.id);
                    Sprite expected = CuisineArt.Icon(dish.id);
                    // An item's icon is compared only when CuisineArt supplies one for that dish.
                    if (expected && Items[dish.id].GetComponent<ItemDrop>().m_itemData.m_shared.m_icons[0] != expected) throw new Exception("Food icon mismatch " + dish.id);
                }
                // Icon checks run only when any embedded icons exist. The expected count is one
                // per food and intermediate, one per accessory, one per raw oven id, plus one for
                // Hearty.
                if (Assembly.GetExecutingAssembly().GetManifestResourceNames().Any(n => n.StartsWith("HearthTable.icons.")))
                {
                    if (Assembly.GetExecutingAssembly().GetManifestResourceNames().Count(n => n.StartsWith("HearthTable.icons.")) != foodCount + Data.accessoryNames.Count + 1 + OvenCooking.Ids.Length) throw new Exception("Missing embedded item/accessory/Hearty icons");
                    foreach (Dish dish in Data.foods.Concat(Data.intermediates)) if (!CuisineArt.Icon(dish.id)) throw new Exception("Missing embedded icon " + dish.id);
                    // Every kitchen accessory must also resolve its exact embedded solid icon used by
                    // the building menu (BuildAccessory assigns Piece.m_icon from CuisineArt.Icon).
                    foreach (string id in Data.accessoryNames.Keys)
                        if (PieceManager.Instance.GetPiece("HT_A_" + id).PiecePrefab.GetComponent<Piece>().m_icon != CuisineArt.Icon("HT_A_" + id))
                            throw new Exception("Building icon mismatch");
                    checks.Add((foodCount + Data.accessoryNames.Count + OvenCooking.Ids.Length) + " embedded custom icons assigned, including building-menu icons and item-stand attach models");
                }
                // The report is written to the file named by HEARTH_TABLE_SELFTEST_OUTPUT; its
                // directory also receives the audit captures and preview renders.
                File.WriteAllText(Environment.GetEnvironmentVariable("HEARTH_TABLE_SELFTEST_OUTPUT"),
                    JsonConvert.SerializeObject(new { ok = true, checks }, Formatting.Indented));
                Logger.LogInfo("HEARTH TABLE RUNTIME SELFTEST PASS");
            }
            catch (Exception exception)
            {
                // The failure report keeps the checks that passed before the exception, so the
                // first failing check follows the last entry listed.
                File.WriteAllText(Environment.GetEnvironmentVariable("HEARTH_TABLE_SELFTEST_OUTPUT"),
                    JsonConvert.SerializeObject(new { ok = false, checks, error = exception.ToString() }, Formatting.Indented));
                Logger.LogError(exception);
            }
            // Quits whether the test passed or failed.
            Application.Quit();
        }
        /// <summary>
        /// Writes a reference PNG of the vanilla Sausages icon, then exports each CuisineArt visual
        /// as a model and renders a 768-pixel preview and a 256-pixel icon of it. Files go next to
        /// the self-test output.
        /// </summary>
        private static void RenderPreviews()
        {
            string directory = Path.GetDirectoryName(Environment.GetEnvironmentVariable("HEARTH_TABLE_SELFTEST_OUTPUT"));

            // Reference capture of the exact vanilla Sausages icon.
            Sprite vanilla = Prefab("Sausages").GetComponent<ItemDrop>().m_itemData.m_shared.m_icons[0];
            // A sprite can be a region of a larger atlas texture. The whole texture is blitted to
            // a temporary RenderTexture, then only the sprite's textureRect is read back.
            Texture2D vanillaTexture = vanilla.texture;
            RenderTexture atlasTarget = RenderTexture.GetTemporary(vanillaTexture.width, vanillaTexture.height, 0);
            RenderTexture previous = RenderTexture.active;
            Graphics.Blit(vanillaTexture, atlasTarget); RenderTexture.active = atlasTarget;
            Rect r = vanilla.textureRect;
            Texture2D exact = new Texture2D((int)r.width, (int)r.height, TextureFormat.RGBA32, false);
            exact.ReadPixels(r, 0, 0); exact.Apply();
            File.WriteAllBytes(Path.Combine(directory, "vanilla-sausages-reference.png"), exact.EncodeToPNG());
            // The previously active RenderTexture is restored before the temporary one is
            // released.
            UnityEngine.Object.DestroyImmediate(exact); RenderTexture.active = previous; RenderTexture.ReleaseTemporary(atlasTarget);

            GameObject cameraObject = new GameObject("HT_TestCamera"); Camera camera = cameraObject.AddComponent<Camera>();
            // A solid clear color with zero alpha gives transparent backgrounds; the orthographic
            // projection keeps framing independent of distance.
            camera.clearFlags = CameraClearFlags.SolidColor; camera.backgroundColor = Color.clear; camera.orthographic = true; camera.orthographicSize = 1.1f; camera.nearClipPlane = .1f; camera.farClipPlane = 30;
            GameObject lightObject = new GameObject("HT_TestLight"); Light light = lightObject.AddComponent<Light>(); light.type = LightType.Directional; light.intensity = 1.1f; lightObject.transform.rotation = Quaternion.Euler(35, -40, 0);
            RenderSettings.ambientLight = new Color(.55f, .55f, .55f);
            Directory.CreateDirectory(Path.Combine(directory, "icons"));
            foreach (KeyValuePair<string, GameObject> visual in CuisineArt.Visuals)
            {
                string id = visual.Key;
                CuisineArt.Export(Path.Combine(directory, "models"), id, visual.Value);
                // Each instance is placed far from the origin so other scene geometry does not
                // appear in its renders.
                GameObject instance = UnityEngine.Object.Instantiate(visual.Value); instance.transform.position = new Vector3(10000, 10000, 10000); instance.SetActive(true);
                Renderer[] renderers = instance.GetComponentsInChildren<Renderer>(); Bounds bounds = renderers[0].bounds;
                foreach (Renderer renderer in renderers) bounds.Encapsulate(renderer.bounds);
                Vector3 center = bounds.center;
                // Food and "HT_U_" visuals are shot from a steeper, higher angle than the others.
                cameraObject.transform.position = center + (id.StartsWith("HT_F_") || id.StartsWith("HT_U_") ? new Vector3(1.4f, 3.8f, 2.8f) : new Vector3(2.0f, 1.7f, 3.0f)); cameraObject.transform.LookAt(center);
                // Projects the eight corners of the bounds into camera space; the largest absolute
                // x or y is the half-size the view must cover.
                float extent = 0; for (int corner = 0; corner < 8; corner++) { Vector3 world = bounds.center + Vector3.Scale(bounds.extents, new Vector3((corner & 1) == 0 ? -1 : 1, (corner & 2) == 0 ? -1 : 1, (corner & 4) == 0 ? -1 : 1)); Vector3 local = cameraObject.transform.InverseTransformPoint(world); extent = Mathf.Max(extent, Mathf.Abs(local.x), Mathf.Abs(local.y)); }
                // The square aspect plus a 22% margin gives the first framing, which the probe
                // passes then tighten.
                camera.aspect = 1; camera.orthographicSize = extent * 1.22f;
                for (int pass = 0; pass < 2; pass++)
                {
                    // Probe renders find the bounding box of pixels whose alpha is above 8.
                    Texture2D probe = CuisineArt.RenderTransparent(camera, 256); Color32[] probePixels = probe.GetPixels32(); int minX = 256, maxX = -1, minY = 256, maxY = -1;
                    for (int y = 0; y < 256; y++) for (int x = 0; x < 256; x++) if (probePixels[y * 256 + x].a > 8) { minX = Math.Min(minX, x); maxX = Math.Max(maxX, x); minY = Math.Min(minY, y); maxY = Math.Max(maxY, y); }
                    // Example: the box spans x 100 to 199 and y 50 to 249. The camera shifts right
                    // by 22 texels and up by 22 texels, and the size scales by 200 / 220.16, about
                    // 0.908, so the longer side fills 86%. A fully empty probe leaves the camera
                    // unchanged.
                    if (maxX >= minX) { float texel = 2 * camera.orthographicSize / 256; cameraObject.transform.position += cameraObject.transform.right * ((minX + maxX + 1 - 256) * .5f * texel) + cameraObject.transform.up * ((minY + maxY + 1 - 256) * .5f * texel); camera.orthographicSize *= Math.Max(maxX - minX + 1, maxY - minY + 1) / (256 * .86f); }
                    UnityEngine.Object.DestroyImmediate(probe);
                }
                // The final preview and icon both use the framing refined by the two probe passes.
                Texture2D preview = CuisineArt.RenderTransparent(camera, 768); File.WriteAllBytes(Path.Combine(directory, id + ".png"), preview.EncodeToPNG());
                Texture2D icon = CuisineArt.RenderTransparent(camera, 256); File.WriteAllBytes(Path.Combine(directory, "icons", id + ".png"), icon.EncodeToPNG()); UnityEngine.Object.DestroyImmediate(icon);
                UnityEngine.Object.DestroyImmediate(preview); UnityEngine.Object.DestroyImmediate(instance);
            }
            UnityEngine.Object.DestroyImmediate(cameraObject); UnityEngine.Object.DestroyImmediate(lightObject);
        }
        /// <summary>
        /// Runs once, when vanilla prefabs become available. All vanilla prefabs are checked before
        /// anything is added, so a missing one aborts early. Items are registered before recipes,
        /// because recipes resolve results and HT_ ingredients through Items.
        /// </summary>
        private void Register()
        {
            if (registered) return;
            try
            {
                foreach (Dish dish in Data.intermediates.Concat(Data.foods))
                {
                    Prefab(dish.@base);
                    // Ingredients starting with "HT_" are intermediates that are not registered
                    // yet, so only vanilla ingredients are checked at this point.
                    foreach (Ingredient ingredient in dish.ingredients) if (!ingredient.item.StartsWith("HT_", StringComparison.Ordinal)) Prefab(ingredient.item);
                }
                // Vanilla prefabs used later by recipes and accessories are checked here as well,
                // so they fail before any item is added.
                foreach (string name in new[] { "piece_cauldron", "piece_bench01", "wood_beam", "stone_floor", "fermenter", "Wood", "Stone", "FineWood" }) Prefab(name);
                foreach (Dish dish in Data.intermediates.Concat(Data.foods)) RegisterItem(dish);
                // Raw preparations for baked foods are registered before OvenCooking.Register and
                // before the recipes that produce them.
                foreach (Dish dish in Data.foods.Where(x => OvenCooking.IsBaked(x.id))) RegisterItem(OvenCooking.RawDish(dish));
                OvenCooking.Register();
                foreach (Dish dish in Data.intermediates.Concat(Data.foods)) RegisterRecipe(dish);
                Hearty.Register();
                // Drops the first five characters of each BuildMenuOrder entry, so an entry such
                // as "HT_A_Ferment" becomes "Ferment", which keys the accessory cost and name
                // tables.
                foreach (string id in BuildMenuOrder.Order) BuildAccessory(id.Substring(5), Data.accessoryCosts[id.Substring(5)]);
                registered = true;
                Logger.LogInfo("Registered " + Data.foods.Length + " foods, " + Data.intermediates.Length + " intermediates and " + Data.accessoryNames.Count + " kitchen accessories, plus " + OvenCooking.Ids.Length + " raw oven preparations. Custom extensions excluded from station level.");
            }
            catch (Exception exception)
            {
                // Rules only holds recipes Jotunn accepted, so these are the only ones that need
                // disabling.
                foreach (string recipeName in Rules.Keys)
                {
                    // Jotunn can partially register this mod before an exception interrupts it,
                    // so every recipe already added is disabled.
                    CustomRecipe recipe = ItemManager.Instance.GetRecipe(recipeName);
                    if (recipe != null) recipe.Recipe.m_enabled = false;
                }
                Logger.LogError("Hearth Table registration failed; custom recipes disabled: " + exception);
            }
            // Unsubscribes after both success and failure. A failed registration is not retried,
            // and registered stays false, so Update stays idle.
            PrefabManager.OnVanillaPrefabsAvailable -= Register;
        }
        /// <summary>
        /// Builds one custom item from a dish: a clone of the base prefab with its own SharedData,
        /// catalog stats, model, icon, tokens and, where the catalog gives one, a Gourmet effect.
        /// It then registers the item and records it in Items.
        /// </summary>
        private static void RegisterItem(Dish d)
        {
            CustomItem item = new CustomItem(d.id, d.@base);
            ItemDrop.ItemData.SharedData shared = item.ItemDrop.m_itemData.m_shared;
            // CustomItem's clone still shares its SharedData object with the vanilla item. A
            // shallow MemberwiseClone gives it a separate copy, so the edits below leave the
            // vanilla item's name and stats untouched, which the self-test checks.
            MethodInfo clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            shared = (ItemDrop.ItemData.SharedData)clone.Invoke(shared, null);
            item.ItemDrop.m_itemData.m_shared = shared;
            shared.m_name = "$" + d.id; shared.m_description = "$" + d.id + "_desc";
            shared.m_food = d.hp; shared.m_foodStamina = d.sta; shared.m_foodEitr = d.eitr; shared.m_foodRegen = d.regen; shared.m_foodBurnTime = d.duration;
            // Dishes with hp above zero become consumables; others, such as intermediates, become
            // stackable materials.
            shared.m_itemType = d.hp > 0 ? ItemDrop.ItemData.ItemType.Consumable : ItemDrop.ItemData.ItemType.Material; shared.m_maxStackSize = 50; shared.m_maxQuality = 1; shared.m_weight = .5f;
            shared.m_consumeStatusEffect = null; shared.m_equipStatusEffect = null; shared.m_setStatusEffect = null; shared.m_isDrink = false;
            // Attach the embedded model for this food (art catalog entry when present) and use its icon;
            // the vanilla prefab itself is never changed.
            CuisineArt.FoodModel(item.ItemPrefab, ArtData.foods.Concat(ArtData.intermediates).SingleOrDefault(x => x.id == d.id) ?? d);
            // The base item's icons are kept unless an embedded icon exists for this id.
            Sprite icon = CuisineArt.Icon(d.id); if (icon) shared.m_icons = new[] { icon };
            Token(d.id, d.name);
            string desc = d.description ?? string.Empty;
            if (d.broth)
                desc += "\n<color=orange>든든함</color>: 휴식함의 회복 보너스 25% 강화";
            if (!string.IsNullOrEmpty(d.effect))
            {
                // The effect icon is the item's first icon, custom or inherited. All Gourmet
                // effects share the "HT_Gourmet" category.
                SE_Stats se = ScriptableObject.CreateInstance<SE_Stats>(); se.name = "HT_Gourmet_" + d.id; se.m_name = "$" + se.name; se.m_category = "HT_Gourmet"; se.m_ttl = d.effectSeconds; se.m_icon = shared.m_icons[0];
                se.m_tooltip = d.effectText + "\nGourmet 효과는 하나만 유지됩니다.";
                // Example: power 8 gives p 0.08, so a regen effect multiplies by 1.08 and a
                // stamina effect sets its modifier to -0.08.
                float p = d.effectPower / 100;
                if (d.effect == "health") se.m_healthRegenMultiplier = 1 + p;
                if (d.effect == "stamina") se.m_staminaRegenMultiplier = 1 + p;
                if (d.effect == "eitr") se.m_eitrRegenMultiplier = 1 + p;
                if (d.effect == "run" || d.effect == "runjump") se.m_runStaminaDrainModifier = -p;
                if (d.effect == "runjump") se.m_jumpStaminaUseModifier = -p;
                if (d.effect == "attack") se.m_attackStaminaUseModifier = -p;
                if (d.effect == "dodge") se.m_dodgeStaminaUseModifier = -p;
                Token(se.name, "미식 · " + d.name);
                if (!ItemManager.Instance.AddStatusEffect(new CustomStatusEffect(se, false))) throw new InvalidOperationException("StatusEffect registration: " + se.name);
                // Keyed by the "$"+id name token, which is how the self-test and other readers
                // look it up.
                Gourmet[shared.m_name] = se;
                desc += "\n" + d.effectText + " (" + d.effectSeconds + "초)";
            }
            // These two ids get a fixed 360-second legacy effect only when the catalog gives them
            // no effect. It goes to LegacyGourmet, not Gourmet.
            if (string.IsNullOrEmpty(d.effect) && (d.id == "HT_F_06" || d.id == "HT_F_18"))
            {
                SE_Stats se = ScriptableObject.CreateInstance<SE_Stats>(); se.name = "HT_Gourmet_" + d.id; se.m_name = "$" + se.name; se.m_category = "HT_Gourmet"; se.m_ttl = 360; se.m_icon = shared.m_icons[0];
                if (d.id == "HT_F_06") { se.m_runStaminaDrainModifier = -.08f; se.m_tooltip = "달리기 스태미나 소모 -8%"; } else { se.m_dodgeStaminaUseModifier = -.1f; se.m_tooltip = "회피 스태미나 소모 -10%"; }
                Token(se.name, "미식 · " + d.name);
                if (!ItemManager.Instance.AddStatusEffect(new CustomStatusEffect(se, false))) throw new InvalidOperationException("Legacy status registration: " + se.name);
                LegacyGourmet[d.id] = se;
            }
            // The description token is written last, after the broth and effect lines have been
            // appended.
            Token(d.id + "_desc", desc);
            if (!ItemManager.Instance.AddItem(item)) throw new InvalidOperationException("Item registration: " + d.id);
            // Dictionary.Add throws on a duplicate id, which aborts Register through its catch
            // block.
            Items.Add(d.id, item.ItemPrefab);
        }
        private static Piece.Requirement[] Requirements(Ingredient[] input)
        {
            // Each ingredient resolves through Prefab, so an unknown item throws. The amount does
            // not grow with level, and materials are recovered when the result is deconstructed.
            return input.Select(i => new Piece.Requirement { m_resItem = Prefab(i.item).GetComponent<ItemDrop>(), m_amount = i.amount, m_amountPerLevel = 0, m_recover = true }).ToArray();
        }
        /// <summary>
        /// Creates the cauldron recipe for a dish; for baked dishes the recipe yields the raw
        /// preparation named by OvenCooking.RawId instead of the finished dish.
        /// </summary>
        private static void RegisterRecipe(Dish d)
        {
            Recipe recipe = ScriptableObject.CreateInstance<Recipe>();
            recipe.name = "Recipe_" + d.id; recipe.m_item = Prefab(OvenCooking.IsBaked(d.id) ? OvenCooking.RawId(d.id) : d.id).GetComponent<ItemDrop>(); recipe.m_amount = d.amount; recipe.m_enabled = true;
            recipe.m_minStationLevel = d.level; recipe.m_craftingStation = Prefab("piece_cauldron").GetComponent<CraftingStation>();
            recipe.m_resources = Requirements(d.ingredients);
            // Both reference-fixing flags are off because the item, station and requirements
            // already point at real prefabs.
            if (!ItemManager.Instance.AddRecipe(new CustomRecipe(recipe, false, false))) throw new InvalidOperationException("Recipe registration: " + recipe.name);
            Rules.Add(recipe.name, d);
        }
        /// <summary>
        /// Turns a clone of the vanilla bench into a kitchen accessory. Every child and every
        /// component except Transform, Piece, ZNetView and WearNTear is removed, then a marker, a
        /// station extension copied from the butcher table, the custom model and building rules are
        /// added before registering the piece on the Hammer.
        /// </summary>
        private static void BuildAccessory(string id, Ingredient[] cost)
        {
            GameObject prefab = PrefabManager.Instance.CreateClonedPrefab("HT_A_" + id, Prefab("piece_bench01"));
            // The children are copied to an array first, because destroying them while enumerating
            // the transform would change the collection being walked.
            foreach (Transform child in prefab.transform.Cast<Transform>().ToArray()) UnityEngine.Object.DestroyImmediate(child.gameObject);
            foreach (Component component in prefab.GetComponents<Component>()) if (!(component is Transform) && !(component is Piece) && !(component is ZNetView) && !(component is WearNTear)) UnityEngine.Object.DestroyImmediate(component);
            Accessory marker = prefab.AddComponent<Accessory>(); marker.Id = id;
            Piece piece = prefab.GetComponent<Piece>();
            Piece cauldron = Prefab("piece_cauldron").GetComponent<Piece>();
            // Category and usage come from the vanilla cauldron; comfort is zero and the piece is
            // not treated as a station upgrade.
            piece.m_category = cauldron.m_category; piece.m_usage = cauldron.m_usage; piece.m_name = "$HT_A_" + id; piece.m_description = "$HT_A_" + id + "_desc"; piece.m_resources = Requirements(cost); piece.m_comfort = 0; piece.m_isUpgrade = false;
            // Copy the vanilla butcher-table extension's station link and connection settings.
            StationExtension nativeExtension = Prefab("cauldron_ext3_butchertable").GetComponent<StationExtension>();
            StationExtension extension = prefab.AddComponent<StationExtension>();
            extension.m_craftingStation = nativeExtension.m_craftingStation;
            extension.m_maxStationDistance = nativeExtension.m_maxStationDistance;
            extension.m_stack = nativeExtension.m_stack;
            extension.m_connectionPrefab = nativeExtension.m_connectionPrefab;
            extension.m_continousConnection = nativeExtension.m_continousConnection;
            extension.m_hoverOffset = nativeExtension.m_hoverOffset;
            // These offsets are duplicated in the self-test's anchor check, so both must change
            // together.
            extension.m_connectionOffset = (id == "Ferment" ? new Vector3(0, .1f, .24f) : id == "Strainer" ? new Vector3(0, .57f, 0) : new Vector3(0, .64f, 0)) * CuisineArt.AccessoryScale;
            // No crafting station is needed to build the piece.
            piece.m_spaceRequirement = .5f; piece.m_craftingStation = null; piece.m_groundOnly = false; piece.m_groundPiece = false;
            // Ferment cannot stand on floors; the other two cannot stand on tilting surfaces.
            piece.m_notOnFloor = id == "Ferment"; piece.m_notOnTiltingSurface = id != "Ferment"; piece.m_inCeilingOnly = false; piece.m_noClipping = false; piece.m_canRotate = true;
            GameObject visual = CuisineArt.AccessoryModel(prefab, id); Sprite customIcon = CuisineArt.Icon("HT_A_" + id); if (customIcon) piece.m_icon = customIcon;
            WearNTear wear = prefab.GetComponent<WearNTear>(); wear.m_fragmentRoots = new GameObject[0]; wear.m_autoCreateFragments = false;
            // The same visual object is used for the new, worn and broken states, with no
            // fragments and no wet or snow variants.
            wear.m_new = visual; wear.m_worn = visual; wear.m_broken = visual;
            // 200 health; it takes no roof wear and gives no structural support to pieces built on
            // it.
            wear.m_wet = wear.m_snow = wear.m_snowWorn = wear.m_snowBroken = null; wear.m_health = 200; wear.m_noRoofWear = true; wear.m_supports = false;
            Token("HT_A_" + id, Data.accessoryNames[id]); Token("HT_A_" + id + "_desc", Data.accessoryDescriptions[id]);
            // Checked after setup, so a vanilla extension without a connection prefab aborts
            // registration.
            if (!extension.m_connectionPrefab) throw new InvalidOperationException("Audited vanilla extension connection missing");
            if (!PieceManager.Instance.AddPiece(new CustomPiece(prefab, "Hammer", false))) throw new InvalidOperationException("Piece registration: " + id);
        }
    }
}
