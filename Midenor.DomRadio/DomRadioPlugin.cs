/*
 * Registers the add-on with BepInEx, attaches the radio player component when it loads, and stops
 * playback without a notice when it unloads.
 */
using BepInEx;
using BepInEx.Logging;
using BepInEx.Unity.IL2CPP;

namespace Midenor.DomRadio;

[BepInPlugin(PluginGuid, PluginName, PluginVersion)]
public partial class DomRadioPlugin : BasePlugin
{
    public const string PluginGuid = "com.midenor.domradio";
    public const string PluginName = "Midenor Dom Radio";
    public const string PluginVersion = "1.0.0";

    /// <summary>
    /// Shared log set in Load, which the other classes use for errors and progress.
    /// </summary>
    internal static ManualLogSource Logger { get; private set; }

    public override void Load()
    {
        Logger = Log;
        DomRadioPlayer.EnsureController();
        Log.LogInfo($"{PluginName} {PluginVersion} loaded");
    }

    public override bool Unload()
    {
        DomRadioPlayer.TearDown();
        return true;
    }
}
