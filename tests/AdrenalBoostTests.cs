/*
 * Checks the AdrenalBoost plugin end to end. Each test goes through WithPlugin, which writes or
 * removes the .cfg file, calls the private Awake, runs the test body and then always calls
 * OnDestroy. The tests then check Player fields, the owners of the Harmony patches and the config
 * file written to disk. Harmony patches are global to the process, so parallel runs are switched
 * off and every load is paired with an unload.
 */
using System.Reflection;
using HarmonyLib;
using Xunit;

// Harmony patches are process-wide, so no two tests may run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class AdrenalBoostTests
{
    /// <summary>
    /// This must match the path that the BaseUnityPlugin stub builds from the plugin GUID, or the
    /// config tests would read a different file.
    /// </summary>
    private static readonly string ConfigPath = Path.Combine("BepInEx", "config", "adrenalboost.valheim.mod.cfg");

    // Loads the plugin as the host does, from the given .cfg text (none: a fresh file), runs the
    // body, and unloads it so no patch leaks into the next test.
    private static void WithPlugin(string? config, Action body)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath)!);
        // Deleting the file first makes a null config mean defaults, rather than whatever an
        // earlier test left behind.
        File.Delete(ConfigPath);
        if (config != null)
        {
            File.WriteAllText(ConfigPath, config);
        }
        var plugin = new AdrenalBoost.AdrenalBoost();
        Send(plugin, "Awake");
        try
        {
            body();
        }
        finally
        {
            Send(plugin, "OnDestroy");
        }
    }

    private static void Send(object plugin, string message)
    {
        // Awake and OnDestroy are non-public instance methods, so they are reached through
        // reflection; if either is missing, this throws NullReferenceException.
        plugin.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(plugin, null);
    }

    [Fact]
    public void LoadWritesDefaultsAndPatchesUnderTheModGuid()
    {
        var log = new StringWriter();
        var console = Console.Out;
        // The stub logger writes to Console.Out, so redirecting it here captures the install
        // message; the original writer is put back before the asserts run.
        Console.SetOut(log);
        try
        {
            WithPlugin(null, () =>
            {
                var owners = Harmony.GetPatchInfo(typeof(Player).GetMethod(nameof(Player.AddAdrenaline)))!.Owners;
                Assert.Equal(new[] { AdrenalBoost.AdrenalBoost.ModGuid }, owners);
            });
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("adrenalBoost patches installed.", log.ToString());
        // The file is read after unload, but its contents were saved during Awake, when each key
        // was bound with its default.
        var lines = File.ReadAllLines(ConfigPath);
        Assert.Equal("[Adrenaline]", lines[0]);
        Assert.Contains("GainMultiplier = 1.5", lines);
        Assert.Contains("DrainDelayMultiplier = 1.5", lines);
        Assert.Contains("FullRequirementMultiplier = 0.75", lines);
    }

    [Fact]
    public void GainIsScaledAndDrainPassesUnscaled()
    {
        WithPlugin(null, () =>
        {
            var player = new Player();
            player.AddAdrenaline(10f);
            // 10 times the default GainMultiplier of 1.5 gives 15, and the drain of 4 then leaves
            // 11, which shows that negative amounts pass through unscaled.
            Assert.Equal(15f, player.m_adrenaline);
            player.AddAdrenaline(-4f);
            Assert.Equal(11f, player.m_adrenaline);
        });
    }

    [Fact]
    public void GainStretchesDrainTimerAndDrainDoesNot()
    {
        WithPlugin(null, () =>
        {
            var player = new Player();
            player.AddAdrenaline(10f);
            Assert.Equal(Player.AdrenalineDrainDelay * 1.5f, player.m_adrenalineDegenTimer);
            player.AddAdrenaline(-4f);
            Assert.Equal(Player.AdrenalineDrainDelay * 1.5f, player.m_adrenalineDegenTimer);
        });
    }

    [Fact]
    public void FullRequirementIsScaledAndZeroStaysZero()
    {
        WithPlugin(null, () =>
        {
            var player = new Player();
            // 75 is the unpatched requirement times the default 0.75, so the unpatched value is
            // 100; a stored zero must still give zero.
            Assert.Equal(75f, player.GetMaxAdrenaline());
            player.m_maxAdrenaline = 0f;
            Assert.Equal(0f, player.GetMaxAdrenaline());
        });
    }

    [Fact]
    public void ConfigFileValuesAreUsedAndHeldInRange()
    {
        WithPlugin("[Adrenaline]\nGainMultiplier = 2\nFullRequirementMultiplier = 50\n", () =>
        {
            var player = new Player();
            player.AddAdrenaline(10f);
            Assert.Equal(20f, player.m_adrenaline);
            // GainMultiplier 2 turns 10 into 20, and FullRequirementMultiplier 50 is held at the
            // top of its range, since 1000 over the unpatched 100 means that bound is 10;
            // DrainDelayMultiplier falls back to its default.
            Assert.Equal(1000f, player.GetMaxAdrenaline());
        });
    }

    [Fact]
    public void UnloadRestoresTheGameAndKeepsOtherPatches()
    {
        var other = new Harmony("other.mod");
        other.Patch(typeof(Player).GetMethod(nameof(Player.GetMaxAdrenaline)),
            postfix: new HarmonyMethod(typeof(AdrenalBoostTests), nameof(OtherModPostfix)));
        try
        {
            // The plugin is loaded and unloaded straight away, so the checks below see only the
            // other mod's patch: 100 plus its 1 gives 101.
            WithPlugin(null, () => { });
            var player = new Player();
            player.AddAdrenaline(10f);
            Assert.Equal(10f, player.m_adrenaline);
            Assert.Equal(Player.AdrenalineDrainDelay, player.m_adrenalineDegenTimer);
            Assert.Equal(101f, player.GetMaxAdrenaline());
        }
        finally
        {
            // Harmony patches outlive the test, so the other owner is removed even when an assert
            // fails.
            other.UnpatchAll(other.Id);
        }
    }

    private static void OtherModPostfix(ref float __result)
    {
        __result += 1f;
    }
}
