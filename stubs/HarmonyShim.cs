// Shim for HarmonyX's Harmony.UnpatchSelf(), which Lib.Harmony lacks: it hands on to Lib.Harmony's
// UnpatchAll(Id), so only this Harmony instance's patches are removed. Not HarmonyX's code.
namespace HarmonyLib
{
    public static class UnpatchSelfShim
    {
        public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
    }
}
