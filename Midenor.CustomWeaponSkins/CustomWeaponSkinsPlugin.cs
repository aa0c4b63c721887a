/*
 * Hooks both Material.SetTexture overloads with Harmony prefixes so that any assignment to the
 * "_MainTex" property first passes through WeaponSkinReplacer.Redirect, which may swap the texture
 * through its ref parameter. It also subscribes WeaponSkinReplacer.ApplyPlayer to the mod API's
 * client player-start event. Unload undoes this by unpatching, unsubscribing and then calling
 * Restore.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using BepInEx.Unity.IL2CPP;
using HarmonyLib;
using Il2CppInterop.Runtime;
using Midenor.Modding;
using System.Reflection;
using UnityEngine;

namespace Midenor.CustomWeaponSkins;

[BepInPlugin(PluginGuid, PluginName, PluginVersion)]
public partial class CustomWeaponSkinsPlugin : BasePlugin
{
    public const string PluginGuid = "com.midenor.customweaponskins"; public const string PluginName = "Midenor Custom Weapon Skins"; public const string PluginVersion = "1.1.0"; internal static ManualLogSource LogSource; internal static ConfigEntry<bool> Enabled;
    private static Harmony _harmony; private static Il2CppSystem.Action<MidenorPlayer> _onPlayerStarted;
    public override void Load()
    {
        LogSource = Log; Enabled = Config.Bind("Skin", "Enabled", true, "Replace each player weapon with its own PNG in the WeaponSkins folder next to this plugin.");
        // MaterialTextureController is added with AddComponent when a player's skins are applied,
        // so IL2CPP must know the type first.
        Il2CppInterop.Runtime.Injection.ClassInjector.RegisterTypeInIl2Cpp<MaterialTextureController>();
        _harmony = new Harmony(PluginGuid);
        // The overload is looked up by its exact parameter types, and if that lookup returns null
        // the patch is skipped instead of failing.
        MethodInfo setTexture = AccessTools.Method(typeof(Material), "SetTexture", new[] { typeof(string), typeof(Texture) });
        if (setTexture != null) _harmony.Patch(setTexture, prefix: new HarmonyMethod(typeof(WeaponSkinPatches), nameof(WeaponSkinPatches.BeforeSetTexture)));
        MethodInfo setTextureId = AccessTools.Method(typeof(Material), "SetTexture", new[] { typeof(int), typeof(Texture) });
        if (setTextureId != null) _harmony.Patch(setTextureId, prefix: new HarmonyMethod(typeof(WeaponSkinPatches), nameof(WeaponSkinPatches.BeforeSetTextureId)));
        // The converted IL2CPP delegate is kept in a static field because removing it in Unload
        // needs this same delegate instance.
        _onPlayerStarted = DelegateSupport.ConvertDelegate<Il2CppSystem.Action<MidenorPlayer>>((System.Action<MidenorPlayer>)WeaponSkinReplacer.ApplyPlayer);
        ModAPI.OnPlayerStartedClient += _onPlayerStarted;
        LogSource.LogInfo($"{PluginName} {PluginVersion} loaded. Edit the PNGs in WeaponSkins. Each file is one weapon: kalash, m143, knife, lmg_heavy, lmg_medium, bozdogun, hammer, rusty_pipe, wrench, toxic_axe, electric_blade, udar, revolver, pupin, karab, osa, vector, gruev_shotgun, winko, skull, grom, snooper, spore_gun, tesla_gun, and frag_grenade.");
    }

    public override bool Unload()
    {
        _harmony?.UnpatchSelf();
        // The null check covers the case where Load never got as far as creating and subscribing
        // the delegate.
        if (_onPlayerStarted != null) ModAPI.OnPlayerStartedClient -= _onPlayerStarted;
        WeaponSkinReplacer.Restore();
        return true;
    }
}
internal static partial class WeaponSkinPatches
{
    public static void BeforeSetTexture(string name, ref Texture value) { if (name == "_MainTex") WeaponSkinReplacer.Redirect(ref value); }
    /// <summary>
    /// The integer overload compares against the ID of "_MainTex", so both overloads redirect the
    /// same property.
    /// </summary>
    public static void BeforeSetTextureId(int nameID, ref Texture value) { if (nameID == Shader.PropertyToID("_MainTex")) WeaponSkinReplacer.Redirect(ref value); }
}
