/*
 * Logging helpers the plugin calls: DebugLog writes a debug line to the BepInEx log, and LogLoaded
 * reports through the given output that a plugin has loaded.
 */
using System;
using BepInEx.Logging;

namespace Midenor.ThirdPerson;

internal static class MidenorPlugin {
	private static readonly ManualLogSource log=Logger.CreateLogSource("Midenor");

	public static void DebugLog(string message)=>log.LogDebug(message);
}

internal static class MidenorPluginLoadRecord {
	public static void LogLoaded(Action<string> output,string pluginName)=>output(pluginName+" loaded");
}
