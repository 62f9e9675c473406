using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using Jotunn.Extensions;

namespace AdrenalBoost
{
    [BepInPlugin(ModGuid, ModName, ModVersion)]
    [BepInDependency(Jotunn.Main.ModGuid)]
    public sealed class AdrenalBoost : BaseUnityPlugin
    {
        public const string ModGuid = "adrenalboost.valheim.mod";
        public const string ModName = "adrenalBoost";
        public const string ModVersion = "0.1.0";

        internal static ConfigEntry<float> GainMultiplier = null!;
        internal static ConfigEntry<float> DrainDelayMultiplier = null!;
        internal static ConfigEntry<float> FullRequirementMultiplier = null!;

        private Harmony? _harmony;

        private void Awake()
        {
            GainMultiplier = Config.BindConfig(
                "Adrenaline",
                "GainMultiplier",
                1.5f,
                "Multiplier for positive adrenaline gains (1 = vanilla).",
                synced: true,
                acceptableValues: new AcceptableValueRange<float>(0.1f, 20f));

            DrainDelayMultiplier = Config.BindConfig(
                "Adrenaline",
                "DrainDelayMultiplier",
                1.5f,
                "Multiplier for the time before adrenaline starts draining (1 = vanilla).",
                synced: true,
                acceptableValues: new AcceptableValueRange<float>(0.1f, 20f));

            FullRequirementMultiplier = Config.BindConfig(
                "Adrenaline",
                "FullRequirementMultiplier",
                0.75f,
                "Multiplier for the adrenaline needed to activate a trinket (1 = vanilla).",
                synced: true,
                acceptableValues: new AcceptableValueRange<float>(0.1f, 10f));

            // The GUID doubles as the Harmony id, so UnpatchSelf removes only these patches.
            _harmony = new Harmony(ModGuid);
            _harmony.PatchAll(typeof(AdrenalBoost).Assembly);
            Logger.LogInfo("adrenalBoost patches installed.");
        }

        private void OnDestroy()
        {
            _harmony?.UnpatchSelf();
        }
    }

    [HarmonyPatch(typeof(Player), nameof(Player.AddAdrenaline))]
    internal static class AdrenalineGainPatch
    {
        private static void Prefix(ref float v)
        {
            // Zero and negative changes pass through unscaled. The multiplier is at least 0.1, so
            // a gain stays positive.
            if (v > 0f)
            {
                v *= AdrenalBoost.GainMultiplier.Value;
            }
        }

        /// <summary>
        /// Harmony passes the argument as the prefix left it, so v here is already scaled. Only
        /// positive gains stretch the timer AddAdrenaline leaves, so draining never lengthens it.
        /// </summary>
        private static void Postfix(float v, ref float ___m_adrenalineDegenTimer)
        {
            if (v > 0f)
            {
                ___m_adrenalineDegenTimer *= AdrenalBoost.DrainDelayMultiplier.Value;
            }
        }
    }

    [HarmonyPatch(typeof(Player), nameof(Player.GetMaxAdrenaline))]
    internal static class AdrenalineThresholdPatch
    {
        private static void Postfix(ref float __result)
        {
            // A zero maximum is left alone. For example, a maximum of 100 with the default 0.75
            // needs 75 to activate.
            if (__result > 0f)
            {
                __result *= AdrenalBoost.FullRequirementMultiplier.Value;
            }
        }
    }
}
