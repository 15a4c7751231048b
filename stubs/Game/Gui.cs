// Stand-in for the game (global namespace): a plain replacement written from the mod's calls, not the game's code.
// The status-effect HUD and the crafting window.
// Caller-driven behaviour:
//   Hud (AddComponent<Hud>() on an active object sets Hud.instance):
//     m_statusEffects: one RectTransform slot per shown effect; each slot has a child "Icon" (Image) and a
//       TMP_Text among its children. Missing slots are copied from m_statusEffectTemplate (under
//       m_statusEffectListRoot, else the template's parent) when a template is set.
//     UpdateStatusEffects(List<StatusEffect> statusEffects): slot i shows statusEffects[i] (icon sprite, localized
//       m_name) and is activated; the remaining slots are deactivated.
//     Update() (each engine frame): UpdateStatusEffects(the local player's effects with m_hidden false, in order).
//   InventoryGui (AddComponent<InventoryGui>() sets InventoryGui.instance):
//     m_craftRecipe: the recipe to craft. DoCrafting(Player player): when player.HaveRequirements(recipe,
//       false, 0, 1) passes, removes each resource's m_amount from the inventory and adds m_amount of
//       recipe.m_item to it.
//     SetupRequirement(Transform elementRoot, Piece.Requirement req, Player player, bool craft, int quality):
//       shows the row and sets its child "res_name" TMP_Text to the localized item name; a null requirement
//       (or item) hides the row and returns false.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Hud : MonoBehaviour
{
    public static Hud instance;
    public List<RectTransform> m_statusEffects = new List<RectTransform>();
    public RectTransform m_statusEffectTemplate;
    public RectTransform m_statusEffectListRoot;

    private void Awake() => instance = this;

    private void Update()
    {
        Player player = Player.m_localPlayer;
        if (!player) return;
        List<StatusEffect> visible = new List<StatusEffect>();
        foreach (StatusEffect se in player.GetSEMan().GetStatusEffects()) if (se && !se.m_hidden) visible.Add(se);
        UpdateStatusEffects(visible);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateStatusEffects(List<StatusEffect> statusEffects)
    {
        while (m_statusEffects.Count < statusEffects.Count && m_statusEffectTemplate)
            m_statusEffects.Add(Instantiate(m_statusEffectTemplate, m_statusEffectListRoot ? m_statusEffectListRoot : m_statusEffectTemplate.parent));
        for (int i = 0; i < m_statusEffects.Count; i++)
        {
            RectTransform slot = m_statusEffects[i];
            if (!slot) continue;
            bool shown = i < statusEffects.Count;
            slot.gameObject.SetActive(shown);
            if (!shown) continue;
            StatusEffect se = statusEffects[i];
            Transform icon = slot.Find("Icon");
            Image image = icon ? icon.GetComponent<Image>() : null;
            if (image) image.sprite = se.m_icon;
            TMP_Text label = slot.GetComponentInChildren<TMP_Text>();
            if (label) label.text = Localization.instance != null ? Localization.instance.Localize(se.m_name) : se.m_name;
        }
    }
}

public class InventoryGui : MonoBehaviour
{
    public static InventoryGui instance;
    public Recipe m_craftRecipe;
    public Transform[] m_recipeRequirementList = new Transform[0];

    private void Awake() => instance = this;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DoCrafting(Player player)
    {
        Recipe recipe = m_craftRecipe;
        if (!recipe || !player || !recipe.m_item || !player.HaveRequirements(recipe, false, 0, 1)) return;
        Inventory inventory = player.GetInventory();
        foreach (Piece.Requirement r in recipe.m_resources)
            if (r != null && r.m_resItem) inventory.RemoveItem(r.m_resItem.m_itemData.m_shared.m_name, r.m_amount);
        inventory.AddItem(recipe.m_item.gameObject, recipe.m_amount);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool SetupRequirement(Transform elementRoot, Piece.Requirement req, Player player, bool craft, int quality)
    {
        bool shown = req != null && req.m_resItem;
        elementRoot.gameObject.SetActive(shown);
        if (!shown) return false;
        Transform name = elementRoot.Find("res_name");
        TMP_Text label = name ? name.GetComponent<TMP_Text>() : null;
        if (label) label.text = Localization.instance != null ? Localization.instance.Localize(req.m_resItem.m_itemData.m_shared.m_name) : req.m_resItem.m_itemData.m_shared.m_name;
        return true;
    }
}
