// Stand-in for the game (global namespace): a plain replacement written from the mod's calls, not the game's code.
// Characters and the player.
// Caller-driven behaviour (Player):
//   Spawning: a GameObject with a ZNetView and a Player; Awake makes the SEMan (m_character = the player,
//     m_nview = its ZNetView, also picked up in Start if the view was added after the Player).
//     Player.m_localPlayer is set by whoever spawns the local player; OnDestroy clears it.
//   Update() (each engine frame): food timers tick down (removed at 0), the placement ghost is updated
//     (UpdatePlacementGhost(false)) while a piece is selected, then GetSEMan().Update(Time.deltaTime).
//   Eating: bool EatFood(ItemDrop.ItemData item): Consumable items only, not a food already eaten, at most
//     m_maxFoods (3); adds a Food (m_time = m_foodBurnTime) and applies m_consumeStatusEffect (resetTime true).
//     It does not take the item from the inventory. List<Player.Food> GetFoods().
//   Knowledge: bool IsKnownMaterial(string sharedName); bool IsRecipeKnown(string itemSharedName);
//     void AddKnownItem(ItemDrop.ItemData item) (inventory additions call it; a new material runs
//     UpdateKnownRecipesList()); void AddKnownRecipe(Recipe recipe).
//     UpdateKnownRecipesList(): learns the inventory's materials, then marks as known every enabled recipe
//     whose HaveRequirements(r, true, 0, 1) passes (never calls GetAvailableRecipes).
//   Stations: SetCraftingStation(CraftingStation or null) (CraftingStation.Interact calls it; remembers the
//     station's m_name as known and runs UpdateKnownRecipesList); GetCurrentCraftingStation().
//   Inventory: Inventory GetInventory() (see Items.cs).
//   HaveRequirements(recipe, discover, quality, amount):
//     discover true:  every resource is a known material and the recipe's station (by m_name) is known;
//     discover false: the current station has the recipe station's m_name and GetLevel(true) >= m_minStationLevel,
//                     and the inventory holds m_amount * amount of each resource.
//   GetAvailableRecipes(ref List<Recipe> list): clears and fills the caller's list with enabled, known recipes
//     from ObjectDB.m_recipes whose station (by m_name) is the current one (or none needed), filtered by
//     s_FilterCraft (when not empty: localized item name contains one of the words, case-insensitive).
//   Placing pieces (there is no physics: the aim is set by the caller):
//     SetSelectedPiece(GameObject piecePrefab): makes the ghost m_placementGhost, a copy kept under an inactive
//       holder so it never wakes; null clears the selection.
//     SetAim(Vector3 point, Vector3 normal, Piece hitPiece = null): what the placement ray hits
//       (fields m_aimHit, m_aimPoint, m_aimNormal, m_aimPiece); PieceRayTest answers from them.
//     UpdatePlacementGhost(bool flashGuardStone): calls PieceRayTest; on a hit moves the ghost to the point
//       (rotation identity) and sets m_placementStatus Valid, otherwise Invalid.
//     GameObject PlacePiece(): when m_placementStatus is Valid, instantiates the selected prefab at the ghost's
//       position and rotation (a new root, "<name>(Clone)", woken) and returns it; otherwise null. Costs nothing.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Character : MonoBehaviour
{
    public float m_health = 100f;
    protected ZNetView m_nview;
    protected SEMan m_seman;

    protected virtual void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        m_seman = new SEMan(this, m_nview);
    }

    protected virtual void Start()
    {
        if (!m_nview) m_nview = GetComponent<ZNetView>();
        GetSEMan().m_nview = m_nview;
    }

    protected virtual void Update() => GetSEMan().Update(Time.deltaTime);

    public SEMan GetSEMan() => m_seman ??= new SEMan(this, m_nview ? m_nview : GetComponent<ZNetView>());
    public bool IsDead() => m_health <= 0f;
}

public class Player : Character
{
    public enum PlacementStatus { Valid, Invalid }

    public class Food
    {
        public string m_name;
        public ItemDrop.ItemData m_item;
        public float m_time;
        public float m_health, m_stamina, m_eitr;
    }

    public static Player m_localPlayer;
    public static List<string> s_FilterCraft = new List<string>();
    private static GameObject s_ghostHolder;

    public int m_maxFoods = 3;
    private List<Food> m_foods = new List<Food>();
    private HashSet<string> m_knownMaterial = new HashSet<string>();
    private HashSet<string> m_knownRecipes = new HashSet<string>();
    private HashSet<string> m_knownStations = new HashSet<string>();
    private Inventory m_inventory;
    private CraftingStation m_currentStation;

    public GameObject m_buildPiece;
    public GameObject m_placementGhost;
    public PlacementStatus m_placementStatus = PlacementStatus.Invalid;
    public bool m_aimHit;
    public Vector3 m_aimPoint;
    public Vector3 m_aimNormal = Vector3.up;
    public Piece m_aimPiece;

    protected override void Update()
    {
        foreach (Food food in m_foods) food.m_time -= Time.deltaTime;
        m_foods.RemoveAll(f => f.m_time <= 0f);
        if (m_placementGhost) UpdatePlacementGhost(false);
        base.Update();
    }

    private void OnDestroy()
    {
        if (ReferenceEquals(m_localPlayer, this)) m_localPlayer = null;
        if (m_placementGhost) Destroy(m_placementGhost);
    }

    // ---- food ----
    public List<Food> GetFoods() => m_foods;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool EatFood(ItemDrop.ItemData item)
    {
        if (item == null || item.m_shared.m_itemType != ItemDrop.ItemData.ItemType.Consumable) return false;
        if (m_foods.Count >= m_maxFoods || m_foods.Exists(f => f.m_name == item.m_shared.m_name)) return false;
        m_foods.Add(new Food
        {
            m_name = item.m_shared.m_name, m_item = item, m_time = item.m_shared.m_foodBurnTime,
            m_health = item.m_shared.m_food, m_stamina = item.m_shared.m_foodStamina, m_eitr = item.m_shared.m_foodEitr
        });
        if (item.m_shared.m_consumeStatusEffect) GetSEMan().AddStatusEffect(item.m_shared.m_consumeStatusEffect, true);
        return true;
    }

    // ---- knowledge, inventory, stations ----
    public Inventory GetInventory() => m_inventory ??= new Inventory(this);
    public bool IsKnownMaterial(string sharedName) => m_knownMaterial.Contains(sharedName);
    public bool IsRecipeKnown(string itemSharedName) => m_knownRecipes.Contains(itemSharedName);

    public void AddKnownItem(ItemDrop.ItemData item)
    {
        if (item != null && m_knownMaterial.Add(item.m_shared.m_name)) UpdateKnownRecipesList();
    }

    public void AddKnownRecipe(Recipe recipe)
    {
        if (recipe && recipe.m_item) m_knownRecipes.Add(recipe.m_item.m_itemData.m_shared.m_name);
    }

    public void UpdateKnownRecipesList()
    {
        foreach (ItemDrop.ItemData item in GetInventory().GetAllItems()) m_knownMaterial.Add(item.m_shared.m_name);
        if (!ObjectDB.instance) return;
        foreach (Recipe recipe in ObjectDB.instance.m_recipes.ToArray())
            if (recipe && recipe.m_enabled && recipe.m_item && !IsRecipeKnown(recipe.m_item.m_itemData.m_shared.m_name) && HaveRequirements(recipe, true, 0, 1))
                AddKnownRecipe(recipe);
    }

    public void SetCraftingStation(CraftingStation station)
    {
        m_currentStation = station;
        if (!station) return;
        m_knownStations.Add(station.m_name);
        UpdateKnownRecipesList();
    }

    public CraftingStation GetCurrentCraftingStation() => m_currentStation ? m_currentStation : null;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool HaveRequirements(Recipe recipe, bool discover, int qualityLevel, int amount = 1)
    {
        if (!recipe) return false;
        if (discover)
        {
            if (recipe.m_craftingStation && !m_knownStations.Contains(recipe.m_craftingStation.m_name)) return false;
            foreach (Piece.Requirement r in recipe.m_resources)
                if (r != null && r.m_resItem && !IsKnownMaterial(r.m_resItem.m_itemData.m_shared.m_name)) return false;
            return true;
        }
        if (recipe.m_craftingStation)
        {
            CraftingStation station = GetCurrentCraftingStation();
            if (!station || station.m_name != recipe.m_craftingStation.m_name || station.GetLevel(true) < recipe.m_minStationLevel) return false;
        }
        foreach (Piece.Requirement r in recipe.m_resources)
            if (r != null && r.m_resItem && GetInventory().CountItems(r.m_resItem.m_itemData.m_shared.m_name) < r.m_amount * amount) return false;
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void GetAvailableRecipes(ref List<Recipe> available)
    {
        available ??= new List<Recipe>();
        available.Clear();
        if (!ObjectDB.instance) return;
        CraftingStation station = GetCurrentCraftingStation();
        foreach (Recipe recipe in ObjectDB.instance.m_recipes)
        {
            if (!recipe || !recipe.m_enabled || !recipe.m_item || !IsRecipeKnown(recipe.m_item.m_itemData.m_shared.m_name)) continue;
            if (recipe.m_craftingStation && (!station || station.m_name != recipe.m_craftingStation.m_name)) continue;
            if (s_FilterCraft.Count > 0)
            {
                string itemName = recipe.m_item.m_itemData.m_shared.m_name;
                if (Localization.instance != null) itemName = Localization.instance.Localize(itemName);
                if (!s_FilterCraft.Exists(f => itemName.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0)) continue;
            }
            available.Add(recipe);
        }
    }

    // ---- placement ----
    public void SetSelectedPiece(GameObject piecePrefab)
    {
        if (m_placementGhost) Destroy(m_placementGhost);
        m_placementGhost = null;
        m_buildPiece = piecePrefab;
        m_placementStatus = PlacementStatus.Invalid;
        if (!piecePrefab) return;
        if (!s_ghostHolder)
        {
            s_ghostHolder = new GameObject("PlacementGhosts");
            s_ghostHolder.SetActive(false);
        }
        m_placementGhost = Instantiate(piecePrefab, s_ghostHolder.transform);
    }

    public void SetAim(Vector3 point, Vector3 normal, Piece hitPiece = null)
    {
        m_aimHit = true; m_aimPoint = point; m_aimNormal = normal; m_aimPiece = hitPiece;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool PieceRayTest(out Vector3 point, out Vector3 normal, out Piece piece, bool water)
    {
        point = m_aimPoint;
        normal = m_aimNormal;
        piece = m_aimHit && m_aimPiece ? m_aimPiece : null;
        return m_aimHit;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdatePlacementGhost(bool flashGuardStone)
    {
        if (!m_placementGhost) { m_placementStatus = PlacementStatus.Invalid; return; }
        bool hit = PieceRayTest(out Vector3 point, out Vector3 normal, out Piece piece, false);
        if (hit)
        {
            m_placementGhost.transform.position = point;
            m_placementGhost.transform.rotation = Quaternion.identity;
        }
        m_placementStatus = hit ? PlacementStatus.Valid : PlacementStatus.Invalid;
        Piece ghostPiece = m_placementGhost.GetComponent<Piece>();
        if (ghostPiece) ghostPiece.SetInvalidPlacementHeightlight(!hit);
    }

    public GameObject PlacePiece()
    {
        if (!m_buildPiece || !m_placementGhost || m_placementStatus != PlacementStatus.Valid) return null;
        GameObject placed = Instantiate(m_buildPiece, m_placementGhost.transform.position, m_placementGhost.transform.rotation);
        if (!placed.activeSelf) placed.SetActive(true);
        return placed;
    }
}
