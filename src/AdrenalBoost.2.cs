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

        internal static ConfigEntry<float> GainMultiplier;          // positive adrenaline gains
        internal static ConfigEntry<float> DrainDelayMultiplier;     // how long before it drains
        internal static ConfigEntry<float> FullRequirementMultiplier; // adrenaline needed to fill out

        private Harmony _harmony;

        private void Awake()
        {
            // All three ranges have a lower bound above zero, so no multiplier can zero out a
            // value or flip its sign.
            GainMultiplier = Config.BindConfig("Adrenaline",
                "GainMultiplier", 2.0f,
                "Multiplier for positive adrenaline gains (1 = vanilla).",
                true,
                acceptableValues: new AcceptableValueRange<float>(0.1f, 20f));

            DrainDelayMultiplier = Config.BindConfig("Adrenaline",
                "DrainDelayMultiplier", 2.0f,
                "Multiplier for the time before adrenaline starts draining (1 = vanilla).",
                true,
                acceptableValues: new AcceptableValueRange<float>(0.1f, 20f));

            FullRequirementMultiplier = Config.BindConfig("Adrenaline",
                "FullRequirementMultiplier", 0.5f,
                "Multiplier for the adrenaline needed to activate a trinket (1 = vanilla).",
                true,
                acceptableValues: new AcceptableValueRange<float>(0.1f, 10f));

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
    [HarmonyPatch(typeof(Player), "AddAdrenaline")]
    internal static class AdrenalineGainPatch
    {
        private static void Prefix(ref float v)
        {
            // Zero and negative changes skip the multiplier so that drains are never amplified.
            if (v > 0f)
            {
                v *= AdrenalBoost.GainMultiplier.Value;
            }
        }

        /// <summary>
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
    [HarmonyPatch(typeof(Player), "GetMaxAdrenaline")]
    internal static class AdrenalineThresholdPatch
    {
        private static void Postfix(ref float __result)
        {
            if (__result > 0f)
            {
                // With the default 0.5, a requirement of 100 becomes 50.
                __result *= AdrenalBoost.FullRequirementMultiplier.Value;
            }
        }
    }
}
