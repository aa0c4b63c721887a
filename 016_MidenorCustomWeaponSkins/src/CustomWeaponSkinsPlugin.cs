/*
 * Adds the bootstrap component, applies its patches, and wires the replacer and toast to the
 * bootstrap's apply and restore events. Unload unsubscribes the same three handlers and destroys
 * every MidenorPlayer and MidenorBootstrap component.
 */
using BepInEx;
using BepInEx.Unity.IL2CPP;
using UnityEngine;

namespace Midenor.CustomWeaponSkins;

[BepInPlugin(PluginGuid, PluginName, PluginVersion)]
public class CustomWeaponSkinsPlugin : BasePlugin
{
    public const string PluginGuid = "com.midenor.customweaponskins";
    public const string PluginName = "Midenor Custom Weapon Skins";
    public const string PluginVersion = "1.1.0";

    public override void Load()
    {
        var bootstrap = AddComponent<MidenorBootstrap>();
        bootstrap.ApplyPatches();

        // Multicast handlers run in subscription order, so the skins are applied before the toast
        // is shown.
        MidenorBootstrap.ApplyInWorld += WeaponSkinReplacer.ApplyPlayer;
        MidenorBootstrap.ApplyInWorld += MidenorBootstrap.ShowToast;
        MidenorBootstrap.RestoreInWorld += WeaponSkinReplacer.Restore;
    }

    public override bool Unload()
    {
        MidenorBootstrap.ApplyInWorld -= WeaponSkinReplacer.ApplyPlayer;
        MidenorBootstrap.ApplyInWorld -= MidenorBootstrap.ShowToast;
        MidenorBootstrap.RestoreInWorld -= WeaponSkinReplacer.Restore;

        foreach (var component in GameObject.FindObjectsOfType<MidenorPlayer>())
            GameObject.Destroy(component);

        foreach (var component in GameObject.FindObjectsOfType<MidenorBootstrap>())
            GameObject.Destroy(component);

        return true;
    }
}
