using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using BepInEx.Unity.IL2CPP;
using UnityEngine;

namespace Midenor.Host
{
	/// <summary>Does the loader's part (paths, finding and loading each [BepInPlugin] class) and the
	/// game's frame loop. Scenarios in Scenarios/ do the game's part for each mod.</summary>
	public sealed class GameHost
	{
		public readonly List<BasePlugin> Plugins = new List<BasePlugin>();
		public string Root { get; }

		public GameHost(string root)
		{
			Root = Path.GetFullPath(root);
			Paths.PluginPath = Path.Combine(Root, "BepInEx", "plugins");
			Paths.ConfigPath = Path.Combine(Root, "BepInEx", "config");
			Directory.CreateDirectory(Paths.PluginPath);
			Directory.CreateDirectory(Paths.ConfigPath);
			EngineLoop.Reset();
		}

		/// <summary>Creates and loads every plug-in class of the mods assembly, or only those named.</summary>
		public GameHost Load(params Type[] only)
		{
			var types = typeof(BasePlugin).Assembly.GetTypes()
				.Where(t => !t.IsAbstract && typeof(BasePlugin).IsAssignableFrom(t) && t.GetCustomAttribute<BepInPlugin>() != null)
				.Where(t => only.Length == 0 || only.Contains(t))
				.OrderBy(t => t.FullName);
			foreach (var type in types)
			{
				var plugin = (BasePlugin)Activator.CreateInstance(type);
				plugin.Load();
				Plugins.Add(plugin);
				Console.WriteLine($"[host] loaded {type.GetCustomAttribute<BepInPlugin>().Name}");
			}
			return this;
		}

		public T Plugin<T>() where T : BasePlugin => Plugins.OfType<T>().FirstOrDefault();

		public void Frames(int count, float deltaTime = 1f / 60f)
		{
			for (int i = 0; i < count; i++) EngineLoop.Step(deltaTime);
		}

		public void Unload()
		{
			foreach (var plugin in Plugins) plugin.Unload();
			Plugins.Clear();
		}
	}
}
