using System;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using UnityEngine;

namespace HearthTable
{
    // Accessories attached to a station do not count toward its extension level.
    [HarmonyPatch(typeof(CraftingStation), "GetExtentionCount")]
    static class AccessoryLevelExclusion
    {
        static void Postfix(List<StationExtension> ___m_attachedExtensions, ref int __result)
        {
            int accessories = 0;
            // A null list leaves the original count as it is.
            if (___m_attachedExtensions == null) return;
            foreach (StationExtension ext in ___m_attachedExtensions)
                if (ext && ext.GetComponent<Accessory>()) accessories++;
            // Each accessory is subtracted once, and the result is clamped so the level never goes
            // below zero.
            if (accessories > 0) __result = Math.Max(0, __result - accessories);
        }
    }

    // Extension pieces destroy themselves rather than calling RemoveExtension on the
    // station. Remove accessory entries as they die instead of retaining stale
    // objects.
    [HarmonyPatch(typeof(StationExtension), "OnDestroy")]
    static class AccessoryConnectionCleanup
    {
        static readonly FieldInfo Attached = AccessTools.Field(typeof(CraftingStation), "m_attachedExtensions");

        static void Prefix(StationExtension __instance)
        {
            if (!__instance.GetComponent<Accessory>()) return;
            // This searches every station in the scene because the extension does not record which
            // station holds it.
            foreach (CraftingStation station in UnityEngine.Object.FindObjectsByType<CraftingStation>(FindObjectsSortMode.None))
            {
                var attached = (List<StationExtension>)Attached.GetValue(station);
                // Remove is a no-op when the extension was never attached to this station.
                attached?.Remove(__instance);
            }
        }
    }
}
