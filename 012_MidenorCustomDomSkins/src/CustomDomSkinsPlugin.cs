/*
 * Registers a BepInEx IL2CPP plugin whose load step runs no code and whose unload always reports
 * true.
 */
using BepInEx;
using BepInEx.Unity.IL2CPP;

namespace Midenor.CustomDomSkins;

[BepInPlugin(PluginGuid, PluginName, PluginVersion)]
public class CustomDomSkinsPlugin : BasePlugin
{
    /// <summary>
    /// The BepInPlugin attribute reads these constants, so they must stay compile-time values.
    /// </summary>
    public const string PluginGuid = "com.midenor.customdomskins";
    public const string PluginName = "Midenor Custom DOM Skins";
    public const string PluginVersion = "1.0.0";

    public override void Load()
    {
    }

    public override bool Unload()
    {
        return true;
    }
}
