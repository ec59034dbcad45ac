// Stand-in addition to Lib.Harmony 2.4.3, which has no UnpatchSelf(); SeekerPlugin.OnDestroy calls it.
namespace HarmonyLib
{
    public static class HarmonyExtensions
    {
        // Removes every patch that this Harmony instance (its id) applied, and no one else's.
        public static void UnpatchSelf(this Harmony harmony)
        {
            harmony.UnpatchAll(harmony.Id);
        }
    }
}
