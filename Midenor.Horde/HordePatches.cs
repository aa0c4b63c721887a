/*
 * Harmony hooks that keep enemy counts and damage in line with the scaled spawn settings. Per-zone
 * state lives in dictionaries keyed by the zone's native pointer. Enemy start and stop hooks
 * register zones with HordeRebalance. The save, load and enemies-left hooks convert between the
 * applied cap in _applied and the fixed value 40. Save and load write 40 to each zone before the
 * game's method runs and restore the applied value afterward, so each before hook must run ahead
 * of its after hook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using Il2CppInterop.Runtime;
using Il2CppInterop.Runtime.Runtime;
using UnityEngine;

namespace Midenor.Horde;

internal static partial class HordePatches
{
    public static void Clear()
    {
        _zoneCap.Clear();
        _applied.Clear();
        _zones.Clear();
    }

    public static void AfterSpawnSystemAwake(SpawnSystem __instance)
    {
        HordeRebalance.ApplyAll();
    }

    public static void AfterSpawnSystemReady(SpawnSystem __instance)
    {
        HordeRebalance.ApplyAll();
    }

    public static void BeforeZoneServerStart(SpawnZone __instance)
    {
        // Marks the zone for the duration of the game's ServerStart; the postfix removes the mark.
        _suppressedZones[__instance.Pointer.ToInt64()] = true;
    }

    public static void AfterZoneServerStart(SpawnZone __instance)
    {
        _suppressedZones.Remove(__instance.Pointer.ToInt64());
    }

    private sealed class CapState
    {
        public float Vanilla;
        public float Applied;
        public bool Captured;
    }

    public static void BeforeSaveZones()
    {
        // The flag turns nested or repeated calls into no-ops until AfterSaveZones clears it.
        if (_saveInProgress) return;
        _saveInProgress = true;
        _saveSnapshot.Clear();
        var zones = RegisteredZones();
        foreach (var z in zones)
        {
            CapState st;
            float applied;
            // Only zones with both a captured cap state and an applied value are restored after
            // the save; the others keep 40.
            if (_zoneCap.TryGetValue(z.Pointer.ToInt64(), out st) &&
                _applied.TryGetValue(z.Pointer.ToInt64(), out applied))
            { st.Applied = applied; _saveSnapshot.Add(z); }
        }
        foreach (var z in zones) ClientZoneBase.WriteZoneCap(z, 40);
    }

    public static void AfterSaveZones()
    {
        if (!_saveInProgress) return;
        _saveInProgress = false;
        // The cast truncates, so an applied value of 55.7 is written back as 55.
        foreach (var z in _saveSnapshot) ClientZoneBase.WriteZoneCap(z, (int)_applied[z.Pointer.ToInt64()]);
        _saveSnapshot.Clear();
    }

    public static void BeforeLoadZones()
    {
        if (_loadInProgress) return;
        _loadInProgress = true;
        var zones = RegisteredZones();
        foreach (var z in zones)
            ClientZoneBase.WriteZoneCap(z, 40);
    }

    public static void AfterLoadZones()
    {
        if (!_loadInProgress) return;
        _loadInProgress = false;
        var zones = RegisteredZones();
        foreach (var z in zones)
        {
            CapState st;
            float applied;
            if (!_zoneCap.TryGetValue(z.Pointer.ToInt64(), out st)) continue;
            if (!_applied.TryGetValue(z.Pointer.ToInt64(), out applied)) continue;
            st.Applied = applied;
            ClientZoneBase.WriteZoneCap(z, (int)applied);
        }
    }

    public static void AfterReadEnemiesLeft(SpawnZone __instance, ref int __result)
    {
        // Zero or negative counts pass through untouched. Otherwise the stored count is scaled by
        // applied/40, so a stored 20 with applied 80 reports 40.
        if (__result <= 0) return;
        var key = __instance.Pointer.ToInt64();
        CapState st;
        float applied;
        if (!_zoneCap.TryGetValue(key, out st)) return;
        if (!_applied.TryGetValue(key, out applied)) return;
        st.Applied = applied;
        float reported = __result * (applied / 40f);
        __result = Mathf.RoundToInt(reported);
    }

    public static void BeforeWriteEnemiesLeft(SpawnZone __instance, [HarmonyLib.HarmonyArgument(0)] ref int value)
    {
        var key = __instance.Pointer.ToInt64();
        CapState st;
        float applied;
        if (!_zoneCap.TryGetValue(key, out st)) return;
        if (!_applied.TryGetValue(key, out applied)) return;
        st.Applied = applied;
        // Inverse of the read scaling: a written 40 with applied 80 is stored as 20 and reads back
        // as 40.
        value = Mathf.RoundToInt(value * (40f / applied));
    }

    public static void AfterEnemyServerStart(EnemyControlAStar __instance)
    {
        HordeRebalance.RegisterZone(__instance.m_ParentSpawnZone);
    }

    public static void AfterEnemyClientStart(EnemyControlAStar __instance)
    {
        HordeRebalance.RegisterZone(__instance.m_ParentSpawnZone);
    }

    public static void AfterEnemyServerStop(EnemyControlAStar __instance)
    {
        HordeRebalance.UnregisterZone(__instance.m_ParentSpawnZone);
    }

    public static void AfterReadDamage(PawnStatus __instance, ref float __result)
    {
        if (!MidenorNet.IsServerNetwork()) return;
        try
        {
            var rb = __instance.TryCast<EnemyAStarRB>();
            if (rb == null) return;
            SpawnZone zone = null;
            // Scans every SpawnZone for one whose current or original enemy list holds this enemy.
            // With no match, zone stays null and Stat falls back to the global multiplier.
            foreach (var z in UnityEngine.Object.FindObjectsByType<SpawnZone>(FindObjectsSortMode.None))
                if (z != null && (z.CurrentEnemyControls.Contains(rb.Pointer) ||
                                  z.OriginalEnemyControls.Contains(rb.Pointer)))
                { zone = z; break; }
            float stat = HordeConfig.Stat(zone);
            // A multiplier of exactly 1 leaves damage unchanged. Any exception inside leaves
            // __result as the game computed it.
            if (stat == 1f) return;
            __result *= stat;
        }
        catch (Exception) { }
    }
}
