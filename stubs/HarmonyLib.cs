// Lib.Harmony, the Harmony served here, has no UnpatchSelf (the mod calls it as HarmonyX, which is
// not served, offers it); this adds it on top of Lib.Harmony's own unpatching.
namespace HarmonyLib
{
    public static class HarmonyExtensions
    {
        // Removes only the patches made under this instance's id; other mods' patches stay.
        public static void UnpatchSelf(this Harmony harmony)
        {
            harmony.UnpatchAll(harmony.Id);
        }
    }
}
