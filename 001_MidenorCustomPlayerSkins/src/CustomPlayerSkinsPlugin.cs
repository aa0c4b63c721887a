/*
 * Registers the add-on with BepInEx under the constant identifier, name and version. It logs once
 * on load, and on unload calls SkinReplacer.Restore before returning the base result.
 */
using BepInEx;
using BepInEx.Unity.IL2CPP;

namespace Midenor.CustomPlayerSkins;

[BepInPlugin(PluginGuid, PluginName, PluginVersion)]
public class CustomPlayerSkinsPlugin : BasePlugin
{
    public const string PluginGuid = "com.midenor.customplayerskins";
    public const string PluginName = "Midenor Custom Player Skins";
    public const string PluginVersion = "1.3.0";

    public override void Load()
    {
        Log.LogInfo($"{PluginName} loaded.");
    }

    public override bool Unload()
    {
        // Restore runs first, so the base unload happens only after it returns.
        SkinReplacer.Restore();
        return base.Unload();
    }
}
