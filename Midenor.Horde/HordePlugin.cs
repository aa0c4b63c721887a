/*
 * Entry point that binds the config and creates a persistent hidden runner object. It also resets
 * rebalance state on client connect and disconnect, and attaches the HordePatches hooks to game
 * methods. Each hook target is looked up by name through reflection and patched only when found,
 * so a missing method is skipped without error.
 */
using System;
using BepInEx;
using BepInEx.Unity.IL2CPP;
using BepInEx.Unity.IL2CPP.Utils;
using HarmonyLib;
using Il2CppInterop.Runtime;
using Il2CppInterop.Runtime.Injection;
using Il2CppInterop.Runtime.Runtime;
using UnityEngine;

namespace Midenor.Horde;

[BepInPlugin(PluginGuid, PluginName, PluginVersion)]
public class HordePlugin : BasePlugin
{
    public const string PluginGuid = "com.midenor.horde";
    public const string PluginName = "Midenor Horde";
    public const string PluginVersion = "1.0.0";

    public override void Load()
    {
        // The runner type must be registered with IL2CPP before AddComponent can create it below.
        ClassInjector.RegisterTypeInIl2Cpp<HordeRunner>();
        HordeConfig.Bind(Config);

        var go = new GameObject("MidenorHordeRunner");
        // DontDestroyOnLoad keeps the runner across scene loads, and the hide flags keep it out of
        // the hierarchy and unsaved.
        UnityEngine.Object.DontDestroyOnLoad(go);
        go.hideFlags = HideFlags.HideAndDontSave;
        go.AddComponent<HordeRunner>();

        // A disconnect drops all pointer-keyed zone state and resets adaptive state; a connect
        // only resets adaptive state.
        MidenorNetwork.OnClientDisconnect += () =>
        {
            HordePatches.Clear();
            HordeRebalance.ResetAdaptive();
        };
        MidenorNetwork.OnClientConnect += () => HordeRebalance.ResetAdaptive();

        var harmony = new Harmony(PluginGuid);
        Type t;

        t = typeof(SpawnSystem); Type p = typeof(HordePatches);
        var awake = t.GetMethod("Awake", HookLookup.AnyMember); if (awake != null) harmony.Patch(awake, null, new HarmonyMethod(p.GetMethod("AfterSpawnSystemAwake")));
        var ready = t.GetMethod("Ready", HookLookup.AnyMember); if (ready != null) harmony.Patch(ready, null, new HarmonyMethod(p.GetMethod("AfterSpawnSystemReady")));

        t = typeof(SpawnZone);
        var sstart = t.GetMethod("ServerStart", HookLookup.AnyMember); if (sstart != null) harmony.Patch(sstart,
            new HarmonyMethod(p.GetMethod("BeforeZoneServerStart")), new HarmonyMethod(p.GetMethod("AfterZoneServerStart")));
        // Save and load each get a prefix and a postfix, which together wrap the game's method
        // with the 40 write and the restore.
        var saveZones = t.GetMethod("SaveZonesOnServer", HookLookup.AnyMember); if (saveZones != null) harmony.Patch(saveZones,
            new HarmonyMethod(p.GetMethod("BeforeSaveZones")), new HarmonyMethod(p.GetMethod("AfterSaveZones")));
        var loadZones = t.GetMethod("LoadZonesFromServer", HookLookup.AnyMember); if (loadZones != null) harmony.Patch(loadZones,
            new HarmonyMethod(p.GetMethod("BeforeLoadZones")), new HarmonyMethod(p.GetMethod("AfterLoadZones")));

        var readLeft = typeof(ClientZoneBase).GetMethod("GetNbEnemiesLeftForZone", HookLookup.AnyMember);
        if (readLeft != null) harmony.Patch(readLeft, null, new HarmonyMethod(p.GetMethod("AfterReadEnemiesLeft")));
        var writeLeft = typeof(ClientZoneBase).GetMethod("SetNbEnemiesLeftForZone", HookLookup.AnyMember);
        // There is only a prefix here, so the count is rescaled before the game stores it.
        if (writeLeft != null) harmony.Patch(writeLeft,
            new HarmonyMethod(p.GetMethod("BeforeWriteEnemiesLeft")), null);

        t = typeof(EnemyControlAStar);
        // NetworkedStart is preferred; ServerStart is used only when no NetworkedStart is found.
        var eStart = t.GetMethod("NetworkedStart", HookLookup.AnyMember) ?? t.GetMethod("ServerStart", HookLookup.AnyMember);
        if (eStart != null) harmony.Patch(eStart, null, new HarmonyMethod(p.GetMethod("AfterEnemyServerStart")));
        var eClStart = t.GetMethod("ClientWithoutServerStart", HookLookup.AnyMember);
        if (eClStart != null) harmony.Patch(eClStart, null, new HarmonyMethod(p.GetMethod("AfterEnemyClientStart")));
        var eStop = t.GetMethod("ServerStop", HookLookup.AnyMember);
        if (eStop != null) harmony.Patch(eStop, null, new HarmonyMethod(p.GetMethod("AfterEnemyServerStop")));

        var rd = typeof(PawnStatus).GetMethod("IsReceivingDamage", HookLookup.AnyMember);
        if (rd != null) harmony.Patch(rd, null, new HarmonyMethod(p.GetMethod("AfterReadDamage")));

        Log.LogInfo("Midenor Horde loaded (EnemyAStarRB hooks).");
    }

    /// <summary>
    /// Returns true without unpatching or destroying the runner.
    /// </summary>
    public override bool Unload() { return true; }
}
