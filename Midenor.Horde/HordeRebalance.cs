/*
 * The rebalance and its state. HordePatches keeps, by zone pointer, the registered zones, each
 * zone's vanilla and applied cap, and the zones inside their own ServerStart (left alone until it
 * ends). Apply sets a zone's cap to its vanilla cap times the population multiplier, at most the
 * spawnCap entry, and its settings from HordeConfig. HordeRunner reloads the .cfg when the file
 * changes, which fires the config's SettingChanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Midenor.Horde;

internal static class HookLookup
{
    public const BindingFlags AnyMember = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
}

internal static class HordeRebalance
{
    /// <summary>Adaptive state: the stat multipliers in play at the last apply.</summary>
    private static readonly List<float> _stats = new List<float>();

    public static void ApplyAll()
    {
        _stats.Clear();
        HordeConfig.CollectStats(_stats);
        foreach (var z in HordePatches.RegisteredZones()) HordePatches.Apply(z);
    }

    public static void RegisterZone(SpawnZone zone) { if (zone != null) HordePatches.Register(zone); }
    public static void UnregisterZone(SpawnZone zone) { if (zone != null) HordePatches.Unregister(zone); }
    public static void ResetAdaptive() => _stats.Clear();
}

internal static partial class HordePatches
{
    private static readonly Dictionary<long, CapState> _zoneCap = new Dictionary<long, CapState>();
    private static readonly Dictionary<long, float> _applied = new Dictionary<long, float>();
    private static readonly Dictionary<long, SpawnZone> _zones = new Dictionary<long, SpawnZone>();
    private static readonly Dictionary<long, bool> _suppressedZones = new Dictionary<long, bool>();
    private static bool _saveInProgress, _loadInProgress;
    private static readonly List<SpawnZone> _saveSnapshot = new List<SpawnZone>();

    public static List<SpawnZone> RegisteredZones() => _zones.Values.Where(z => z != null).ToList();

    internal static void Register(SpawnZone zone)
    {
        if (_zones.ContainsKey(zone.Pointer.ToInt64())) return;
        _zones[zone.Pointer.ToInt64()] = zone;
        Apply(zone);
    }

    // A zone stays registered while any of its enemies is still running.
    internal static void Unregister(SpawnZone zone)
    {
        if (zone.CurrentEnemyControls.Count == 0) _zones.Remove(zone.Pointer.ToInt64());
    }

    internal static void Apply(SpawnZone z)
    {
        var key = z.Pointer.ToInt64();
        if (_suppressedZones.ContainsKey(key)) return;
        CapState st;
        if (!_zoneCap.TryGetValue(key, out st)) _zoneCap[key] = st = new CapState();
        if (!st.Captured) { st.Vanilla = z.m_SpawnCap; st.Captured = true; }
        st.Applied = _applied[key] = Mathf.Min(st.Vanilla * HordeConfig.Population(z), HordeConfig.IntSetting(z, "spawnCap"));
        ClientZoneBase.WriteZoneCap(z, (int)st.Applied);
        z.m_MinGroup = HordeConfig.IntSetting(z, "minGroup");
        z.m_MaxGroup = HordeConfig.IntSetting(z, "maxGroup");
        z.m_EliteChance = HordeConfig.IntSetting(z, "elite");
        z.m_MinDelay = HordeConfig.FloatSetting(z, "minDelay");
        z.m_MaxDelay = HordeConfig.FloatSetting(z, "maxDelay");
        z.m_DifficultyScale = HordeConfig.FloatSetting(z, "difficultyScale");
        z.m_SpeedBonus = HordeConfig.FloatSetting(z, "speedBonus");
        z.m_Distance = HordeConfig.FloatSetting(z, "distance");
        z.m_PlayerBudget = HordeConfig.FloatSetting(z, "playerBudget") * HordeConfig.BudgetPopulation();
        z.m_TriggerRange = HordeConfig.FloatSetting(z, "triggerRange");
    }
}

internal sealed class HordeRunner : MonoBehaviour
{
    private DateTime _seen;

    private void Awake() { _seen = File.GetLastWriteTimeUtc(HordeConfig.Config.ConfigFilePath); }

    private void Update()
    {
        var t = File.GetLastWriteTimeUtc(HordeConfig.Config.ConfigFilePath);
        if (t == _seen) return;
        _seen = t;
        HordeConfig.Config.Reload();
    }
}
