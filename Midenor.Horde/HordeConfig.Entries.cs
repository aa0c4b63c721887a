/*
 * The config tables and entries. FieldDefs says, for each per-zone key, whether it is a float and
 * its default and range; Districts lists the zones of each district. BindEntries binds the Global
 * section under the same keys (plus budgetPopulation) and, for each zone, an Override flag with one
 * entry per field in a "District.Zone" section. The file is kept for HordeRunner's reload.
 */
using System.Collections.Generic;
using System.Linq;
using BepInEx.Configuration;

namespace Midenor.Horde;

internal static partial class HordeConfig
{
    /// <summary>
    /// Typed handles on the Global section. All collects the 14 keys bound there: the 13 FieldDefs
    /// keys plus budgetPopulation.
    /// </summary>
    private sealed class GlobalEntries
    {
        public ConfigEntry<float> PopulationMultiplier, StatMultiplier, BudgetPopulation;
        public ConfigEntry<int> MinGroup, MaxGroup, EliteChance, SpawnCap;
        public ConfigEntry<float> MinDelay, MaxDelay, DifficultyScale, SpeedBonus, Distance, PlayerBudget, TriggerRange;
        /// <summary>The keys of the global entries.</summary>
        public readonly HashSet<string> All = new HashSet<string>();
    }

    /// <summary>
    /// Each helper fills only its own half of FieldDef, and IsFloat tells the binders which half to
    /// read.
    /// </summary>
    private static FieldDef Int(string key, int def, int min, int max) => new FieldDef { Key = key, IntDefault = def, IntMin = min, IntMax = max };
    private static FieldDef Float(string key, float def, float min, float max) => new FieldDef { Key = key, IsFloat = true, FloatDefault = def, FloatMin = min, FloatMax = max };

    /// <summary>
    /// Keys must be unique because _floats builds its dictionary with ToDictionary, which throws on
    /// a duplicate key. The array order is also the order in which entries are bound in each zone
    /// section.
    /// </summary>
    private static readonly FieldDef[] FieldDefs =
    {
        Float("population", 1f, 0f, 10f), Float("stat", 1f, 0f, 10f),
        Int("minGroup", 2, 1, 50), Int("maxGroup", 5, 1, 50), Int("elite", 5, 0, 100), Int("spawnCap", 200, 1, 1000),
        Float("minDelay", 5f, 0f, 600f), Float("maxDelay", 15f, 0f, 600f), Float("difficultyScale", 1f, 0f, 10f),
        Float("speedBonus", 0f, 0f, 5f), Float("distance", 60f, 0f, 500f), Float("playerBudget", 10f, 0f, 100f),
        Float("triggerRange", 40f, 0f, 500f),
    };
    /// <summary>
    /// Kept out of FieldDefs, so it is bound in Global only. It never gets a per-zone entry and
    /// never appears in _floats.
    /// </summary>
    private static readonly FieldDef BudgetDef = Float("budgetPopulation", 1f, 0f, 10f);

    /// <summary>
    /// Each zone becomes its own section named District.Zone, for example "Harbor.Docks".
    /// </summary>
    private static readonly District[] Districts =
    {
        new District { Name = "Harbor", Zones = new[] { "Docks", "Warehouses" } },
        new District { Name = "OldTown", Zones = new[] { "Market", "Chapel" } },
    };

    /// <summary>
    /// This works because FieldDefs is declared above it in the same file, and static initializers
    /// run in textual order.
    /// </summary>
    private static readonly Dictionary<string, bool> _floats = FieldDefs.ToDictionary(f => f.Key, f => f.IsFloat);
    /// <summary>
    /// Maps a district name to its zones' settings, in the order they appear in Districts.
    /// </summary>
    private static readonly Dictionary<string, List<ZoneSettings>> _map = new Dictionary<string, List<ZoneSettings>>();
    private static GlobalEntries _global;
    internal static ConfigFile Config;

    private static ConfigEntry<int> IntEntry(ConfigFile config, string section, FieldDef f)
        => config.Bind(section, f.Key, f.IntDefault, new ConfigDescription(f.Key, new AcceptableValueRange<int>(f.IntMin, f.IntMax)));
    private static ConfigEntry<float> FloatEntry(ConfigFile config, string section, FieldDef f)
        => config.Bind(section, f.Key, f.FloatDefault, new ConfigDescription(f.Key, new AcceptableValueRange<float>(f.FloatMin, f.FloatMax)));

    /// <summary>
    /// Replaces _global and clears _map first, so a second call rebinds everything from scratch.
    /// </summary>
    private static void BindEntries(ConfigFile config)
    {
        Config = config;
        _global = new GlobalEntries();
        // Each local helper records the key in All before binding the entry.
        ConfigEntry<float> GlobalFloat(FieldDef f) { _global.All.Add(f.Key); return FloatEntry(config, "Global", f); }
        // First throws if the key is not in FieldDefs.
        ConfigEntry<int> GlobalInt(string key) { _global.All.Add(key); return IntEntry(config, "Global", FieldDefs.First(f => f.Key == key)); }
        ConfigEntry<float> GlobalFloatOf(string key) => GlobalFloat(FieldDefs.First(f => f.Key == key));
        // budgetPopulation goes straight to GlobalFloat with BudgetDef, because the FieldDefs
        // lookup would not find it.
        _global.PopulationMultiplier = GlobalFloatOf("population"); _global.StatMultiplier = GlobalFloatOf("stat"); _global.BudgetPopulation = GlobalFloat(BudgetDef);
        _global.MinGroup = GlobalInt("minGroup"); _global.MaxGroup = GlobalInt("maxGroup"); _global.EliteChance = GlobalInt("elite"); _global.SpawnCap = GlobalInt("spawnCap");
        _global.MinDelay = GlobalFloatOf("minDelay"); _global.MaxDelay = GlobalFloatOf("maxDelay"); _global.DifficultyScale = GlobalFloatOf("difficultyScale");
        _global.SpeedBonus = GlobalFloatOf("speedBonus"); _global.Distance = GlobalFloatOf("distance"); _global.PlayerBudget = GlobalFloatOf("playerBudget"); _global.TriggerRange = GlobalFloatOf("triggerRange");

        _map.Clear();
        foreach (var d in Districts)
        {
            // The chained assignment stores the new list in _map and also keeps it in a local for
            // the zone loop.
            var list = _map[d.Name] = new List<ZoneSettings>();
            foreach (var zone in d.Zones)
            {
                var section = d.Name + "." + zone;
                // Override is bound with a default of false.
                var s = new ZoneSettings
                {
                    District = d.Name, Name = zone,
                    Override = config.Bind(section, "Override", false, "Use this zone's entries below instead of the Global ones."),
                    Ints = new Dictionary<string, ConfigEntry<int>>(), Floats = new Dictionary<string, ConfigEntry<float>>(),
                };
                // Each zone gets all 13 fields, 9 in Floats and 4 in Ints, so with Override every
                // zone section holds 14 entries.
                foreach (var f in FieldDefs)
                    if (f.IsFloat) s.Floats[f.Key] = FloatEntry(config, section, f); else s.Ints[f.Key] = IntEntry(config, section, f);
                list.Add(s);
            }
        }
    }
}
