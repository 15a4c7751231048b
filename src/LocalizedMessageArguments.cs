/*
 * Before Localize formats a string with arguments, each argument that is a "$" token naming a
 * recipe with a rule ("Recipe_" plus the token) is localized on its own, so the formatted message
 * shows its text rather than the raw token.
 */
using HarmonyLib;
using Jotunn.Entities;
using Jotunn.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace HearthTable;

[HarmonyPatch(typeof(Localization), nameof(Localization.Localize), typeof(string), typeof(string[]))]
internal static class LocalizedMessageArguments
{
    private static void Prefix(Localization __instance, ref string[] __1)
    {
        if (__1 == null) return;
        string[] localized = null;
        for (var i = 0; i < __1.Length; i++)
        {
            var value = __1[i];
            if (string.IsNullOrEmpty(value) || value[0] != '$' || !Plugin.Rules.ContainsKey("Recipe_" + value.Substring(1))) continue;
            // The array is copied only on the first match, so the caller's array is never changed
            // and no copy is made when nothing matches.
            localized ??= (string[])__1.Clone();
            localized[i] = __instance.Localize(value);
        }
        if (localized != null) __1 = localized;
    }
}
