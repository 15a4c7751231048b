/*
 * Applies the custom food and placement rules. Eating a gourmet food replaces any active
 * HT_Gourmet effect with that food's effect. The PieceRayTest postfix records the latest hit, and
 * the placement-ghost postfix uses that hit only when it came from the same player in the same
 * frame. A Ferment accessory must sit on a near-vertical face of a piece that is not itself an
 * accessory. Other accessories need a surface facing mostly upward.
 */
using System;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using Jotunn.Entities;
using Jotunn.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace HearthTable;

[HarmonyPatch(typeof(Player), nameof(Player.EatFood))]
internal static class EatPatch
{
    private static void Postfix(Player __instance, ItemDrop.ItemData __0, bool __result)
    {
        if (!__result || !Plugin.Gourmet.TryGetValue(__0.m_shared.m_name, out var effect)) return;
        var manager = __instance.GetSEMan();
        // The matches are copied to an array before removal, so the effect list is not changed
        // while it is being enumerated.
        foreach (var removed in manager.GetStatusEffects().Where(s => s.m_category == "HT_Gourmet").ToArray()) manager.RemoveStatusEffect(removed, false);
        manager.AddStatusEffect(effect, true);
    }
}

[HarmonyPatch(typeof(Player), "PieceRayTest")]
internal static class SurfacePatch
{
    internal static Vector3 Point, Normal;
    internal static Piece Support;
    internal static Player Owner;
    /// <summary>
    /// The frame stamp lets PlacementPatch reject a ray result left over from an earlier frame.
    /// </summary>
    internal static int Frame;
    internal static bool Hit;
    private static void Postfix(Player __instance, Vector3 __0, Vector3 __1, Piece __2, bool __result)
    {
        (Owner, Point, Normal, Support, Hit, Frame) = (__instance, __0, __1, __2, __result, Time.frameCount);
    }
}

[HarmonyPatch(typeof(Player), "UpdatePlacementGhost")]
internal static class PlacementPatch
{
    private static readonly FieldInfo State = AccessTools.Field(typeof(Player), "m_placementStatus");
    private static void Postfix(Player __instance, GameObject ___m_placementGhost)
    {
        if (!___m_placementGhost) return;
        var accessory = ___m_placementGhost.GetComponent<Accessory>();
        if (!accessory) return;
        var valid = SurfacePatch.Owner == __instance && SurfacePatch.Frame == Time.frameCount && SurfacePatch.Hit;
        if (valid && accessory.Id == "Ferment")
        {
            // If the absolute y of the normal is below 0.1, the face is within about 6° of
            // vertical. The ghost is then turned to face along the normal and moved 0.02 out from
            // the surface.
            valid = SurfacePatch.Support && !SurfacePatch.Support.GetComponent<Accessory>() && Mathf.Abs(SurfacePatch.Normal.y) < .1f;
            if (valid)
            {
                ___m_placementGhost.transform.rotation = Quaternion.LookRotation(SurfacePatch.Normal, Vector3.up);
                ___m_placementGhost.transform.position = SurfacePatch.Point + SurfacePatch.Normal * .02f;
            }
        }
        else if (valid) valid = SurfacePatch.Normal.y >= .8f;
        // The status field is set by enum name through reflection, and the ghost is highlighted as
        // invalid.
        if (!valid) { State.SetValue(__instance, Enum.Parse(State.FieldType, "Invalid")); ___m_placementGhost.GetComponent<Piece>().SetInvalidPlacementHeightlight(true); }
    }
}
