/*
 * Resolves enemy scaling values for a spawn zone. A zone's own settings win when its override flag
 * is set; otherwise the global entries apply. TryZone finds the zone's settings by name, and
 * Population, Stat, IntSetting and FloatSetting all go through it before choosing a value. Bind
 * reapplies the balance through HordeRebalance.ApplyAll when certain non-global entries change.
 */
using System.Collections.Generic;
using BepInEx.Configuration;
using UnityEngine;

namespace Midenor.Horde;

internal static partial class HordeConfig
{
    /// <summary>
    /// These read the global entries raw, without the clamp at zero that Population and Stat apply.
    /// </summary>
    public static float GlobalPopulation => _global.PopulationMultiplier.Value;
    public static float GlobalStat => _global.StatMultiplier.Value;

    private sealed class FieldDef
    {
        public string Key;
        public bool IsFloat;
        public int IntDefault;
        public float FloatDefault;
        public int IntMin;
        public int IntMax;
        public float FloatMin;
        public float FloatMax;
    }

    private sealed class District
    {
        public string Name;
        public string[] Zones;
    }

    /// <summary>
    /// Per-zone entries. When Override is false, every lookup below ignores Ints and Floats and
    /// uses the global value.
    /// </summary>
    internal sealed class ZoneSettings
    {
        public string District;
        public string Name;
        public ConfigEntry<bool> Override;
        public Dictionary<string, ConfigEntry<int>> Ints;
        public Dictionary<string, ConfigEntry<float>> Floats;
    }

    public static void Bind(ConfigFile config)
    {
        BindEntries(config);
        config.SettingChanged += (s, e) =>
        {
            // Fires for each changed entry, but only an entry outside the Global section whose key
            // appears in _global.All triggers a full reapply.
            if (e.ChangedSetting.Definition.Section != "Global" &&
                _global.All.Contains(e.ChangedSetting.Definition.Key)) HordeRebalance.ApplyAll();
        };
    }

    public static float Population(SpawnZone zone)
    {
        ZoneSettings s;
        // _floats decides whether population is read from the float or the int entry. Either way
        // the result is clamped, so an override of -2 becomes 0.
        if (TryZone(zone, out s) && s.Override.Value)
            return Mathf.Max(0f, _floats["population"] ? s.Floats["population"].Value
                                                       : s.Ints["population"].Value);
        return Mathf.Max(0f, _global.PopulationMultiplier.Value);
    }
    public static float Stat(SpawnZone zone)
    {
        ZoneSettings s;
        if (TryZone(zone, out s) && s.Override.Value)
            return Mathf.Max(0f, _floats["stat"] ? s.Floats["stat"].Value
                                                 : s.Ints["stat"].Value);
        return Mathf.Max(0f, _global.StatMultiplier.Value);
    }
    public static float BudgetPopulation()
    {
        return Mathf.Max(0f, _global.BudgetPopulation.Value);
    }
    public static void CollectStats(List<float> into)
    {
        // Adds the global stat first, then the stat of each overridden zone in map order, all
        // unclamped. With two overridden zones the list gains three values.
        into.Add(_global.StatMultiplier.Value);
        foreach (var d in _map)
            foreach (var s in d.Value)
            {
                if (!s.Override.Value) continue;
                into.Add(_floats["stat"] ? s.Floats["stat"].Value
                                         : s.Ints["stat"].Value);
            }
    }
    public static int IntSetting(SpawnZone zone, string key)
    {
        ZoneSettings s;
        // For an overridden zone the key must exist in Ints, or the dictionary indexer throws.
        // Without an override, unknown keys fall to the default and return 0.
        if (TryZone(zone, out s) && s.Override.Value) return s.Ints[key].Value;
        switch (key)
        {
            case "minGroup":   return _global.MinGroup.Value;
            case "maxGroup":   return _global.MaxGroup.Value;
            case "elite":      return _global.EliteChance.Value;
            case "spawnCap":   return _global.SpawnCap.Value;
            default:           return 0;
        }
    }
    public static float FloatSetting(SpawnZone zone, string key)
    {
        ZoneSettings s;
        if (TryZone(zone, out s) && s.Override.Value) return s.Floats[key].Value;
        switch (key)
        {
            case "minDelay":        return _global.MinDelay.Value;
            case "maxDelay":        return _global.MaxDelay.Value;
            case "difficultyScale": return _global.DifficultyScale.Value;
            case "speedBonus":      return _global.SpeedBonus.Value;
            case "distance":        return _global.Distance.Value;
            case "playerBudget":    return _global.PlayerBudget.Value;
            case "triggerRange":    return _global.TriggerRange.Value;
        }
        return 0f;
    }

    public static bool TryZone(SpawnZone zone, out ZoneSettings settings)
    {
        settings = null;
        if (zone == null) return false;
        foreach (var d in _map)
            foreach (var s in d.Value)
                if (s.Name == zone.name || s.Name == zone.Name) { settings = s; return true; }
        return false;
    }
}
