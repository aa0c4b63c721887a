/*
 * Registers the mod with BepInEx's IL2CPP loader, which reads its identifier, name and version
 * from the constants passed to the attribute.
 */
using BepInEx;
using BepInEx.Unity.IL2CPP;

namespace Midenor.Minimap
{
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    public class MinimapPlugin : BasePlugin
    {
        public const string PluginGuid = "com.midenor.minimap";
        public const string PluginName = "Midenor Minimap";
        public const string PluginVersion = "1.0.0";

        public override void Load()
        {
        }
    }
}
