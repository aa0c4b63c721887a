/*
 * Hooks Unity material texture assignment and player model refreshes so that SkinReplacer can swap
 * player outfit textures. Load binds the Enabled setting, patches both Material.SetTexture
 * overloads with prefixes that pass only main-texture assignments to SkinReplacer.Redirect, and
 * patches MidenorPlayer.RefreshActiveModels with a postfix. It also subscribes
 * SkinReplacer.ApplyPlayer to the client player-start event. Unload removes the patches and the
 * subscription, then calls SkinReplacer.Restore.
 */
using System.Collections.Concurrent;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using BepInEx.Unity.IL2CPP;
using BepInEx.Unity.IL2CPP.Utils;
using HarmonyLib;
using Il2CppInterop.Runtime;
using Midenor.Modding;
using UnityEngine;

namespace Midenor.CustomPlayerSkins
{
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    public class CustomPlayerSkinsPlugin : BasePlugin
    {
        public const string PluginGuid = "com.midenor.customplayerskins";
        public const string PluginName = "Midenor Custom Player Skins";
        public const string PluginVersion = "1.3.0";

        internal static ManualLogSource LogSource;
        internal static ConfigEntry<bool> Enabled;

        private static Harmony _harmony;
        /// <summary>
        /// The converted IL2CPP delegate is kept so Unload can remove this same instance from the
        /// event.
        /// </summary>
        private static Il2CppSystem.Action<MidenorPlayer> _onPlayerStarted;

        public override void Load()
        {
            LogSource = Log;
            Enabled = Config.Bind("Skin", "Enabled", true, "Replace each player outfit with its own PNG in the CustomSkins folder next to this plugin.");
            _harmony = new Harmony(PluginGuid);

            // Each SetTexture overload is patched only if reflection finds it; a missing one is
            // skipped without a log entry, unlike RefreshActiveModels below.
            var named = AccessTools.Method(typeof(Material), "SetTexture", new[] { typeof(string), typeof(Texture) });
            if (named != null)
                _harmony.Patch(named, prefix: new HarmonyMethod(typeof(SkinPatches), nameof(SkinPatches.BeforeSetTexture)));

            var ids = AccessTools.Method(typeof(Material), "SetTexture", new[] { typeof(int), typeof(Texture) });
            if (ids != null)
                _harmony.Patch(ids, prefix: new HarmonyMethod(typeof(SkinPatches), nameof(SkinPatches.BeforeSetTextureId)));

            var refreshModels = AccessTools.Method(typeof(MidenorPlayer), "RefreshActiveModels");
            if (refreshModels == null) LogSource.LogWarning("MidenorPlayer.RefreshActiveModels was not found. The skins are applied when a player spawns.");
            else _harmony.Patch(refreshModels, postfix: new HarmonyMethod(typeof(SkinPatches), nameof(SkinPatches.AfterRefreshModels)));

            // ApplyPlayer is cast to a managed Action, then converted to an IL2CPP Action so it
            // can be added to the IL2CPP event.
            _onPlayerStarted = DelegateSupport.ConvertDelegate<Il2CppSystem.Action<MidenorPlayer>>((System.Action<MidenorPlayer>)SkinReplacer.ApplyPlayer);
            ModAPI.OnPlayerStartedClient += _onPlayerStarted;
            LogSource.LogInfo($"{PluginName} {PluginVersion} loaded. Edit the PNGs in CustomSkins: singleplayer, ranger, medic, engineer, fighter (Warrior), prp, and hands.");
        }

        public override bool Unload()
        {
            if (_harmony != null) _harmony.UnpatchSelf();
            if (_onPlayerStarted != null) ModAPI.OnPlayerStartedClient -= _onPlayerStarted;
            // Restore is called only after the patches and the event handler have been removed.
            SkinReplacer.Restore();
            return true;
        }
    }

    internal static class SkinPatches
    {
        /// <summary>
        /// Postfix that reapplies skins after every RefreshActiveModels call, as well as on player
        /// start.
        /// </summary>
        public static void AfterRefreshModels(MidenorPlayer __instance)
        {
            SkinReplacer.ApplyPlayer(__instance);
        }

        /// <summary>
        /// Prefix: because value is passed by ref, Redirect can replace the texture before the
        /// original method assigns it; names other than "_MainTex" pass through unchanged.
        /// </summary>
        public static void BeforeSetTexture(string name, ref Texture value)
        {
            if (name == "_MainTex") SkinReplacer.Redirect(ref value);
        }

        public static void BeforeSetTextureId(int nameID, ref Texture value)
        {
            // PropertyToID is evaluated on each call, so this int overload matches the same
            // property as the string overload.
            if (nameID == Shader.PropertyToID("_MainTex")) SkinReplacer.Redirect(ref value);
        }
    }
}
