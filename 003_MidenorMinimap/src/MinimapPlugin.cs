/*
 * Registers a BepInEx IL2CPP plugin that logs its name and version once on load and does no
 * cleanup on unload.
 */
using BepInEx;
using BepInEx.Unity.IL2CPP;
using UnityEngine;

namespace Midenor.Minimap
{
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    public class MinimapPlugin : BasePlugin
    {
        /// <summary>
        /// BepInEx identifies the plugin by this string through the attribute above.
        /// </summary>
        public const string PluginGuid = "com.midenor.minimap";
        public const string PluginName = "Midenor Minimap";
        public const string PluginVersion = "1.0.0";

        public override void Load()
        {
            Log.LogInfo($"{PluginName} v{PluginVersion} is loaded!");
        }

        public override bool Unload()
        {
            return true;
        }
    }
}
