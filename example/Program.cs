// Plays the host's part: BepInEx creates the plugin and Unity sends it Awake, the game hands a
// Player the adrenaline changes given on the command line, and quitting sends OnDestroy.
using System;
using System.Globalization;
using System.Reflection;

var plugin = new AdrenalBoost.AdrenalBoost();
Send(plugin, "Awake");
var player = new Player();
foreach (var arg in args)
{
    var v = float.Parse(arg, CultureInfo.InvariantCulture);
    player.AddAdrenaline(v);
    Console.WriteLine(string.Create(CultureInfo.InvariantCulture,
        $"add {v}: adrenaline {player.m_adrenaline} of {player.GetMaxAdrenaline()}, drain timer {player.m_adrenalineDegenTimer}"));
}
Send(plugin, "OnDestroy");

// Unity sends its messages to private methods, found by name.
static void Send(object plugin, string message)
{
    plugin.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(plugin, null);
}
