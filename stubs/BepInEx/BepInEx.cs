// Stand-in for BepInEx 6 (IL2CPP): plug-in attribute, paths, BasePlugin, logging and the .cfg config file.
// Not the real loader: the example host (host/) creates the plug-ins and calls Load/Unload.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
	[AttributeUsage(AttributeTargets.Class)]
	public class BepInPlugin : Attribute
	{
		public BepInPlugin(string GUID, string Name, string Version) { this.GUID = GUID; this.Name = Name; this.Version = Version; }
		public string GUID { get; }
		public string Name { get; }
		public string Version { get; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class BepInDependency : Attribute
	{
		public BepInDependency(string guid) { DependencyGUID = guid; }
		public string DependencyGUID { get; }
	}

	/// <summary>Folders the loader hands to plug-ins; the host sets them to a folder on this machine.</summary>
	public static class Paths
	{
		public static string PluginPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "BepInEx", "plugins");
		public static string ConfigPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "BepInEx", "config");
	}
}

namespace BepInEx.Unity.IL2CPP
{
	public abstract class BasePlugin
	{
		protected BasePlugin()
		{
			var info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
			string guid = info?.GUID ?? GetType().FullName;
			Log = Logger.CreateLogSource(info?.Name ?? GetType().Name);
			Config = new ConfigFile(Path.Combine(Paths.ConfigPath, guid + ".cfg"), true);
		}

		public ManualLogSource Log { get; }
		public ConfigFile Config { get; }

		public abstract void Load();
		public virtual bool Unload() => false;

		/// <summary>Adds a component of type T to the loader's own persistent GameObject.</summary>
		public T AddComponent<T>() where T : UnityEngine.Component, new()
		{
			if (loaderObject == null)
			{
				loaderObject = new UnityEngine.GameObject("BepInEx_Manager");
				UnityEngine.Object.DontDestroyOnLoad(loaderObject);
			}
			return loaderObject.AddComponent<T>();
		}

		static UnityEngine.GameObject loaderObject;
	}
}

namespace BepInEx.Unity.IL2CPP.Utils
{
	public static class MonoBehaviourExtensions
	{
		public static UnityEngine.Coroutine StartCoroutine(this UnityEngine.MonoBehaviour self, System.Collections.IEnumerator routine)
			=> self.StartCoroutine(routine);
	}
}

namespace BepInEx.Unity.IL2CPP.Utils.Collections
{
	public static class CollectionExtensions
	{
		/// <summary>On IL2CPP this wraps a managed enumerator for the game's coroutine runner; here the runner takes it as is.</summary>
		public static System.Collections.IEnumerator WrapToIl2Cpp(this System.Collections.IEnumerator self) => self;
	}
}

namespace BepInEx.Logging
{
	public enum LogLevel { None = 0, Fatal = 1, Error = 2, Warning = 4, Message = 8, Info = 16, Debug = 32, All = 63 }

	public class ManualLogSource
	{
		public ManualLogSource(string sourceName) { SourceName = sourceName; }
		public string SourceName { get; }
		public void Log(LogLevel level, object data) => Logger.Write(level, SourceName, data);
		public void LogInfo(object data) => Log(LogLevel.Info, data);
		public void LogWarning(object data) => Log(LogLevel.Warning, data);
		public void LogError(object data) => Log(LogLevel.Error, data);
		public void LogDebug(object data) => Log(LogLevel.Debug, data);
	}

	/// <summary>Every log line goes to <see cref="Lines"/> and to <see cref="Listener"/> (the host prints them).</summary>
	public static class Logger
	{
		public static readonly List<string> Lines = new List<string>();
		public static Action<string> Listener;

		public static ManualLogSource CreateLogSource(string sourceName) => new ManualLogSource(sourceName);

		internal static void Write(LogLevel level, string source, object data)
		{
			string line = $"[{level,-7}:{source,10}] {data}";
			lock (Lines) Lines.Add(line);
			Listener?.Invoke(line);
		}
	}
}

namespace BepInEx.Configuration
{
	public sealed class ConfigDefinition
	{
		public ConfigDefinition(string section, string key) { Section = section; Key = key; }
		public string Section { get; }
		public string Key { get; }
		public override string ToString() => Section + "." + Key;
	}

	public abstract class AcceptableValueBase
	{
		public abstract object Clamp(object value);
		public abstract string ToDescriptionString();
	}

	public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
	{
		public AcceptableValueRange(T minValue, T maxValue) { MinValue = minValue; MaxValue = maxValue; }
		public T MinValue { get; }
		public T MaxValue { get; }
		public override object Clamp(object value)
		{
			if (MinValue.CompareTo(value) > 0) return MinValue;
			if (MaxValue.CompareTo(value) < 0) return MaxValue;
			return value;
		}
		public override string ToDescriptionString() => $"# Acceptable value range: From {MinValue} to {MaxValue}";
	}

	public class AcceptableValueList<T> : AcceptableValueBase where T : IEquatable<T>
	{
		/// <summary>
		/// An empty list is taken without complaint, so Clamp would throw on the missing first
		/// element for an unlisted value; BepInEx throws in this constructor when the list is null
		/// or empty.
		/// </summary>
		public AcceptableValueList(params T[] acceptableValues) { AcceptableValues = acceptableValues; }
		public T[] AcceptableValues { get; }
		public override object Clamp(object value) => AcceptableValues.Contains((T)value) ? value : AcceptableValues[0];
		public override string ToDescriptionString() => "# Acceptable values: " + string.Join(", ", AcceptableValues);
	}

	public class ConfigDescription
	{
		/// <summary>
		/// A null description becomes an empty string here, where BepInEx throws
		/// ArgumentNullException.
		/// </summary>
		public ConfigDescription(string description, AcceptableValueBase acceptableValues = null, params object[] tags)
		{ Description = description ?? ""; AcceptableValues = acceptableValues; Tags = tags; }
		public string Description { get; }
		public AcceptableValueBase AcceptableValues { get; }
		public object[] Tags { get; }
	}

	public abstract class ConfigEntryBase
	{
		protected ConfigEntryBase(ConfigFile file, ConfigDefinition definition, Type settingType, object defaultValue, ConfigDescription description)
		{ ConfigFile = file; Definition = definition; SettingType = settingType; DefaultValue = defaultValue; Description = description; }
		public ConfigFile ConfigFile { get; }
		public ConfigDefinition Definition { get; }
		public ConfigDescription Description { get; }
		public Type SettingType { get; }
		public object DefaultValue { get; }
		public abstract object BoxedValue { get; set; }

		/// <summary>
		/// Goes through Convert.ToString, so booleans come out as True and False and strings are
		/// not escaped, unlike BepInEx's TOML converter, which writes true and false and escapes
		/// strings.
		/// </summary>
		public string GetSerializedValue() => Convert.ToString(BoxedValue, CultureInfo.InvariantCulture);
		public void SetSerializedValue(string text)
		{
			// Text that does not parse leaves the value as it was with no message, where BepInEx
			// logs a warning that the setting is ignored.
			try
			{
				object value = SettingType.IsEnum ? Enum.Parse(SettingType, text.Trim(), true)
					: Convert.ChangeType(text.Trim(), SettingType, CultureInfo.InvariantCulture);
				BoxedValue = value;
			}
			catch (Exception) { }
		}
		protected object ClampValue(object value) => Description?.AcceptableValues != null ? Description.AcceptableValues.Clamp(value) : value;
	}

	public sealed class ConfigEntry<T> : ConfigEntryBase
	{
		internal ConfigEntry(ConfigFile file, ConfigDefinition definition, T defaultValue, ConfigDescription description)
			: base(file, definition, typeof(T), defaultValue, description) { value = defaultValue; }

		T value;
		public event EventHandler SettingChanged;

		public T Value
		{
			get => value;
			set
			{
				value = (T)ClampValue(value);
				if (Equals(this.value, value)) return;
				this.value = value;
				SettingChanged?.Invoke(this, EventArgs.Empty);
				ConfigFile.OnSettingChanged(this);
			}
		}

		public override object BoxedValue { get => Value; set => Value = (T)value; }
	}

	public sealed class SettingChangedEventArgs : EventArgs
	{
		public SettingChangedEventArgs(ConfigEntryBase changedSetting) { ChangedSetting = changedSetting; }
		public ConfigEntryBase ChangedSetting { get; }
	}

	/// <summary>A real .cfg file: Bind reads a saved value, Save writes every entry, Reload re-reads the file and fires SettingChanged.</summary>
	public class ConfigFile
	{
		public ConfigFile(string configPath, bool saveOnInit)
		{
			ConfigFilePath = configPath;
			ReadFile();
			if (saveOnInit && !File.Exists(configPath)) Save();
		}

		readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();
		readonly Dictionary<string, string> saved = new Dictionary<string, string>();

		public string ConfigFilePath { get; }
		public bool SaveOnConfigSet { get; set; } = true;
		public event EventHandler<SettingChangedEventArgs> SettingChanged;
		public IEnumerable<ConfigDefinition> Keys => entries.Select(e => e.Definition);

		public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
			=> Bind(new ConfigDefinition(section, key), defaultValue, new ConfigDescription(description));
		public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription = null)
			=> Bind(new ConfigDefinition(section, key), defaultValue, configDescription);

		public ConfigEntry<T> Bind<T>(ConfigDefinition definition, T defaultValue, ConfigDescription configDescription = null)
		{
			var existing = entries.FirstOrDefault(e => e.Definition.Section == definition.Section && e.Definition.Key == definition.Key);
			if (existing != null) return (ConfigEntry<T>)existing;
			var entry = new ConfigEntry<T>(this, definition, defaultValue, configDescription);
			entries.Add(entry);
			if (saved.TryGetValue(definition.ToString(), out var text))
			{
				bool old = SaveOnConfigSet;
				SaveOnConfigSet = false;
				entry.SetSerializedValue(text);
				SaveOnConfigSet = old;
			}
			if (SaveOnConfigSet) Save();
			return entry;
		}

		internal void OnSettingChanged(ConfigEntryBase entry)
		{
			SettingChanged?.Invoke(this, new SettingChangedEventArgs(entry));
			if (SaveOnConfigSet) Save();
		}

		void ReadFile()
		{
			saved.Clear();
			if (!File.Exists(ConfigFilePath)) return;
			string section = "";
			foreach (var raw in File.ReadAllLines(ConfigFilePath))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				if (line.StartsWith("[") && line.EndsWith("]")) { section = line.Substring(1, line.Length - 2); continue; }
				int eq = line.IndexOf('=');
				if (eq > 0) saved[section + "." + line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
			}
		}

		public void Reload()
		{
			ReadFile();
			bool old = SaveOnConfigSet;
			SaveOnConfigSet = false;
			foreach (var entry in entries)
				if (saved.TryGetValue(entry.Definition.ToString(), out var text)) entry.SetSerializedValue(text);
			SaveOnConfigSet = old;
		}

		/// <summary>
		/// No header naming the plug-in is written, whereas BepInEx heads a plug-in's file with its
		/// name, version and GUID.
		/// </summary>
		public void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(ConfigFilePath)));
			using var writer = new StreamWriter(ConfigFilePath);
			foreach (var group in entries.GroupBy(e => e.Definition.Section))
			{
				writer.WriteLine("[" + group.Key + "]");
				writer.WriteLine();
				foreach (var entry in group)
				{
					if (!string.IsNullOrEmpty(entry.Description?.Description)) writer.WriteLine("## " + entry.Description.Description.Replace("\n", "\n## "));
					writer.WriteLine("# Setting type: " + entry.SettingType.Name);
					writer.WriteLine("# Default value: " + Convert.ToString(entry.DefaultValue, CultureInfo.InvariantCulture));
					if (entry.Description?.AcceptableValues != null) writer.WriteLine(entry.Description.AcceptableValues.ToDescriptionString());
					writer.WriteLine(entry.Definition.Key + " = " + entry.GetSerializedValue());
					writer.WriteLine();
				}
			}
			// Saved values that no entry is bound to are written only as # comments, so a later
			// Reload skips them and the Save after that drops them; BepInEx keeps such orphaned
			// entries as live key = value lines.
			foreach (var pair in saved.Where(p => !entries.Any(e => e.Definition.ToString() == p.Key)))
				writer.WriteLine("# orphaned " + pair.Key + " = " + pair.Value);
		}
	}
}
