/*
 * Registers the mod with BepInEx under a fixed id, name and version. On load it creates a named
 * GameObject that is kept across scene loads, and on unload it calls WeaponSkinReplacer.Restore
 * and reports success.
 */
using BepInEx;
using BepInEx.Unity.IL2CPP;

namespace Midenor.CustomWeaponSkins;

[BepInPlugin(PluginGuid, PluginName, PluginVersion)]
public class CustomWeaponSkinsPlugin : BasePlugin
{
    public const string PluginGuid = "com.midenor.customweaponskins";
    public const string PluginName = "Midenor Custom Weapon Skins";
    public const string PluginVersion = "1.1.0";

    public override void Load()
    {
        var go = new UnityEngine.GameObject("[Midenor] Custom Weapon Skins");
        UnityEngine.Object.DontDestroyOnLoad(go);
    }

    public override bool Unload()
    {
        WeaponSkinReplacer.Restore();
        return true;
    }
}
