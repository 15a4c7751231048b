/*
 * Adds a hidden "Hearty" status effect that is present while a player both has a broth food still
 * running and is Rested, and while it is present it strengthens Rested's regeneration. Register
 * builds the food set and the effect template, and must run before anything else here, since Sync
 * and the HUD patch do nothing while the template is unset. The SEMan.Update postfix calls Sync to
 * add or remove the effect on the owning client. The regen postfix adds a quarter of Rested's
 * bonus, and the HUD postfix reskins the Rested entry. HeartyAudit dumps icon images and Rested
 * data to a folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using Jotunn.Entities;
using Jotunn.Managers;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace HearthTable;

internal static class Hearty
{
    internal const string Id = "HT_Hearty";
    internal const string Tooltip = "든든한 육수 요리가 휴식함의 체력, 스태미나 및 에이트르 회복 효과를 25% 강화합니다.";
    internal static readonly int Hash = Id.GetStableHashCode();
    internal static readonly int RestedHash = "Rested".GetStableHashCode();
    /// <summary>
    /// Holds the "$"-prefixed item name tokens of broth foods, the same form HasBroth reads from
    /// m_shared.m_name, and compares them by exact ordinal match.
    /// </summary>
    internal static readonly HashSet<string> Foods = new HashSet<string>(StringComparer.Ordinal);
    internal static SE_Hearty Template;
    internal static void Register()
    {
        // Clearing first keeps a repeated Register from keeping foods that are no longer marked as
        // broth.
        Foods.Clear();
        foreach (var item in Plugin.Data.foods) if (item.broth) Foods.Add("$" + item.id);
        Plugin.Token(Id, "든든함");
        Plugin.Token("HT_Hearty_tooltip", Tooltip);
        Template = ScriptableObject.CreateInstance<SE_Hearty>();
        Template.name = Id; Template.m_name = "$" + Id; Template.m_tooltip = "$HT_Hearty_tooltip";
        // A zero TTL leaves the lifetime to the IsDone override. Hidden keeps it out of the HUD
        // list, and HeartyRestedHud shows it by relabelling the Rested entry instead.
        Template.m_category = Id; Template.m_ttl = 0f; Template.m_hidden = true;
        Template.m_icon = CuisineArt.Icon(Id);
        // Registration stops with an exception rather than adding an effect that has no icon.
        if (!Template.m_icon) throw new InvalidOperationException("Missing Hearty status icon");
        if (!ItemManager.Instance.AddStatusEffect(new CustomStatusEffect(Template, false))) throw new InvalidOperationException("Hearty registration failed");
    }
    internal static bool HasBroth(Player player)
    {
        if (!player || player.IsDead()) return false;
        var foods = player.GetFoods();
        for (var i = 0; i < foods.Count; i++)
        {
            var food = foods[i];
            // Only food with time left counts. An eaten broth stops counting once its timer runs
            // out.
            if (food.m_time > 0 && food.m_item != null && Foods.Contains(food.m_item.m_shared.m_name)) return true;
        }
        return false;
    }
    internal static bool Active(Player player)
    {
        if (!HasBroth(player)) return false;
        // The pattern match rejects a missing or foreign effect. The Unity truth test and IsDone
        // together exclude a destroyed or expired Rested.
        return player.GetSEMan().GetStatusEffect(RestedHash) is SE_Rested rested && rested && !rested.IsDone();
    }
    internal static void Sync(SEMan manager, Character character, ZNetView view)
    {
        // Only the owner of a valid net view changes the status effects. Every other client
        // returns here, as does any call made before Register has set the template.
        if (!Template || character is not Player player || !player || !view || !view.IsValid() || !view.IsOwner()) return;
        var current = manager.GetStatusEffect(Hash);
        // The effect is added only when it is missing, so repeated per-frame calls never stack
        // copies, and the removal below runs only when it is inactive.
        if (Active(player)) { if (!current) manager.AddStatusEffect(Template, false); return; }
        if (current) manager.RemoveStatusEffect(current, false);
    }
}

public sealed class SE_Hearty : StatusEffect
{
    /// <summary>
    /// Expiry and admission both defer to Active, so the effect ends on the first check after the
    /// broth or Rested runs out, and it can't be added without both.
    /// </summary>
    public override bool IsDone() => !Hearty.Active(m_character as Player);
    public override bool CanAdd(Character character) => Hearty.Active(character as Player);
    public override string GetTooltipString() => Localization.instance.Localize(m_tooltip);
}

[HarmonyPatch(typeof(SEMan), nameof(SEMan.Update))]
internal static class HeartyRefresh { private static void Postfix(SEMan __instance, Character ___m_character, ZNetView ___m_nview) => Hearty.Sync(__instance, ___m_character, ___m_nview); }

[HarmonyPatch]
internal static class HeartyRestedRecovery
{
    private static IEnumerable<MethodBase> TargetMethods()
    {
        yield return AccessTools.Method(typeof(SE_Stats), "ModifyHealthRegen");
        yield return AccessTools.Method(typeof(SE_Stats), "ModifyStaminaRegen");
        yield return AccessTools.Method(typeof(SE_Stats), "ModifyEitrRegen");
    }
    private static void Postfix(SE_Stats __instance, Character ___m_character, MethodBase __originalMethod, ref float __0)
    {
        // Both the type test and the name hash must match, so other SE_Rested-derived effects are
        // skipped. The player must still have broth active.
        if (__instance is not SE_Rested || __instance.NameHash() != Hearty.RestedHash || __instance.IsDone() || !Hearty.HasBroth(___m_character as Player)) return;
        var value = __originalMethod.Name == "ModifyHealthRegen" ? __instance.m_healthRegenMultiplier : __originalMethod.Name == "ModifyStaminaRegen" ? __instance.m_staminaRegenMultiplier : __instance.m_eitrRegenMultiplier;
        // Only the part of the multiplier above 1 is boosted. For example, a multiplier of 1.5
        // adds (1.5 − 1) × 0.25 = 0.125 to the ref value, while a multiplier of 1 or less adds
        // nothing.
        if (value > 1f) __0 += (value - 1f) * 0.25f;
    }
}

[HarmonyPatch(typeof(Hud), "UpdateStatusEffects")]
internal static class HeartyRestedHud
{
    /// <summary>
    /// Running last lets this relabelling override changes made by other postfixes to the same
    /// entries.
    /// </summary>
    [HarmonyPriority(Priority.Last)]
    private static void Postfix(List<StatusEffect> __0, List<RectTransform> ___m_statusEffects)
    {
        if (!Hearty.Template || !Hearty.Active(Player.m_localPlayer)) return;
        // Taking the smaller count keeps the index within both lists if they differ in length.
        var count = Math.Min(__0.Count, ___m_statusEffects.Count);
        for (var i = 0; i < count; i++)
        {
            if (__0[i].NameHash() != Hearty.RestedHash) continue;
            var item = ___m_statusEffects[i];
            item.Find("Icon").GetComponent<Image>().sprite = Hearty.Template.m_icon;
            item.GetComponentInChildren<TMP_Text>().text = Localization.instance.Localize(Hearty.Template.m_name);
            break;
        }
    }
}

internal static class HeartyAudit
{
    internal static SE_Rested Rested()
    {
        // Single throws unless ObjectDB holds exactly one SE_Rested.
        return ObjectDB.instance.m_StatusEffects.OfType<SE_Rested>().Single();
    }
    internal static void Capture(string folder)
    {
        var temporary = RenderTexture.GetTemporary(48, 48);
        var oldTarget = RenderTexture.active;
        try
        {
            // The whole texture behind the Hearty sprite is scaled into the 48×48 target, and the
            // previous active render target is restored in the finally block.
            Graphics.Blit(Hearty.Template.m_icon.texture, temporary);
            RenderTexture.active = temporary;
            var capture = new Texture2D(48, 48, TextureFormat.RGBA32, false);
            capture.ReadPixels(new Rect(0, 0, 48, 48), 0, 0); capture.Apply();
            File.WriteAllBytes(Path.Combine(folder, "hearty-hud-48px.png"), capture.EncodeToPNG());
            UnityEngine.Object.DestroyImmediate(capture);
        }
        finally { RenderTexture.active = oldTarget; RenderTexture.ReleaseTemporary(temporary); }
        var rested = Rested(); var localization = Localization.instance; var oldLanguage = localization.GetSelectedLanguage();
        try
        {
            // Korean is selected so the names and tooltip are localized in that language, and the
            // finally block switches back to the language the player had.
            localization.SetupLanguage("Korean");
            // The fields entry uses reflection to add every public float field of SE_Stats, read
            // from the Rested instance, beside the named values.
            File.WriteAllText(Path.Combine(folder, "rested-native.json"), JsonConvert.SerializeObject(new
            {
                name = rested.name, displayName = localization.Localize(rested.m_name), tooltip = localization.Localize(rested.GetTooltipString()),
                healthRegenBonus = rested.m_healthRegenMultiplier, staminaRegenBonus = rested.m_staminaRegenMultiplier, eitrRegenBonus = rested.m_eitrRegenMultiplier,
                ttl = rested.m_ttl, baseDurationSeconds = rested.m_baseTTL, comfortDurationSecondsPerLevel = rested.m_TTLPerComfortLevel,
                fields = typeof(SE_Stats).GetFields().Where(f => f.FieldType == typeof(float)).ToDictionary(f => f.Name, f => f.GetValue(rested))
            }, Formatting.Indented));
        }
        finally { localization.SetupLanguage(oldLanguage); }
        var icon = rested.m_icon; var texture = icon.texture; var iconOldTarget = RenderTexture.active;
        var iconTemporary = RenderTexture.GetTemporary(texture.width, texture.height);
        try
        {
            Graphics.Blit(texture, iconTemporary); RenderTexture.active = iconTemporary;
            // Unlike the first capture, this one copies only the sprite's own rectangle at native
            // size. That works because the temporary target matches the full texture size, so
            // textureRect coordinates line up.
            var rect = icon.textureRect;
            var capture = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGBA32, false);
            capture.ReadPixels(rect, 0, 0); capture.Apply();
            File.WriteAllBytes(Path.Combine(folder, "rested-native.png"), capture.EncodeToPNG());
            UnityEngine.Object.DestroyImmediate(capture);
        }
        finally { RenderTexture.active = iconOldTarget; RenderTexture.ReleaseTemporary(iconTemporary); }
    }
}
