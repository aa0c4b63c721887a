/*
 * Registers the mod with BepInEx, applying the Harmony patches in SkinPatches on load and putting
 * back the player's original materials on unload.
 */
using BepInEx;
using BepInEx.Unity.IL2CPP;
using HarmonyX = HarmonyLib.Harmony;
using UnityEngine;

namespace Midenor.CustomPlayerSkins;

[BepInPlugin(PluginGuid, PluginName, PluginVersion)]
public class CustomPlayerSkinsPlugin : BasePlugin
{
    public const string PluginGuid = "com.midenor.customplayerskins";
    public const string PluginName = "Midenor Custom Player Skins";
    public const string PluginVersion = "1.3.0";

    public override void Load()
    {
        HarmonyX.CreateAndPatchAll(typeof(SkinPatches));
        SkinReplacer.LogInfo($"{PluginName} {PluginVersion} loaded");
    }

    public override bool Unload()
    {
        // Skins are reverted first, and then the base unload result is returned.
        SkinReplacer.Restore();
        return base.Unload();
    }
}
