/*
 * Registers the plugin with BepInEx. Load patches MidenorVehicle.Start so that each bus that starts
 * gets its skin; on unload, that patch is removed and every skin this mod swapped in is put back
 * before the base unload runs.
 */
using BepInEx;
using BepInEx.Unity.IL2CPP;
using HarmonyLib;

namespace Midenor.CustomDomSkins
{
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    public class CustomDomSkinsPlugin : BasePlugin
    {
        public const string PluginGuid = "com.midenor.customdomskins";
        public const string PluginName = "Midenor Custom DOM Skins";
        public const string PluginVersion = "1.0.0";

        public override void Load()
        {
            Plugin.Log = Log;
            new Harmony(PluginGuid).CreateClassProcessor(typeof(DomSkinPatches)).Patch();
        }

        public override bool Unload()
        {
            // Runs before base.Unload so the originals return while the plugin is still loaded.
            new Harmony(PluginGuid).UnpatchSelf();
            DomSkinReplacer.Restore();
            return base.Unload();
        }
    }
}
