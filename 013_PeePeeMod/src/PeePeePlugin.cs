/*
 * Registers the mod as a BepInEx IL2CPP plugin; the BepInPlugin attribute takes its identity from
 * the three constants below.
 */
using BepInEx;
using BepInEx.Unity.IL2CPP;

namespace PeePeeMod;

[BepInPlugin(PluginGuid, PluginName, PluginVersion)]
public class PeePeePlugin : BasePlugin
{
    public const string PluginGuid = "com.midenor.peepeemod";
    public const string PluginName = "PeePeeMod";
    public const string PluginVersion = "1.0.0";

    public override void Load()
    {
    }
}
