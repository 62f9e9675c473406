using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using Jotunn.Extensions;
using UnityEngine;

namespace AdrenalBoost
{
    // ---------------------------------------------------------------------
    // adrenalBoost: makes the adrenaline meter easier to charge, easier to
    // hold, and easier to fill out.
    // ---------------------------------------------------------------------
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
            // All three ranges have a lower bound above zero, so no multiplier can zero out a
            // value or flip its sign.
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
            // This is null-conditional because _harmony is unset if Awake never reached its
            // creation.
            _harmony?.UnpatchSelf();
        }
    }

    // Only positive adrenaline gains are boosted; negative changes are left
    // untouched.
    [HarmonyPatch(typeof(Player), nameof(Player.AddAdrenaline))]
    internal static class AdrenalineGainPatch
    {
        private static void Prefix(ref float v)
        {
            // Zero and negative changes pass through unscaled. The multiplier is at least 0.1, so
            // a gain stays positive.
            // Zero and negative changes skip the multiplier so that drains are never amplified.
            if (v > 0f)
            {
                v *= AdrenalBoost.GainMultiplier.Value;
            }
        }

        /// <summary>
        /// Harmony passes the argument as the prefix left it, so v here is already scaled. Only
        /// positive gains stretch the timer AddAdrenaline leaves, so draining never lengthens it.
        /// The sign test here matches the one in Prefix, because every allowed gain multiplier is
        /// at least 0.1. A positive v therefore stays positive after scaling, and only boosted
        /// gains get the drain delay.
        /// </summary>
        private static void Postfix(float v,
            ref float ___m_adrenalineDegenTimer)
        {
            // Stretching the degen timer delays the point at which
            // adrenaline starts draining after a gain.
            if (v > 0f)
            {
                // This runs after the original method, so it scales whatever timer value that call
                // left. With 2.0, a value of 3 becomes 6.
                ___m_adrenalineDegenTimer *= AdrenalBoost.DrainDelayMultiplier.Value;
            }
        }
    }

    // GetMaxAdrenaline is the amount of adrenaline needed to fill the meter.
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
