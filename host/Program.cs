using System;
using System.IO;
using Midenor.Host;

// Runs every plug-in in a small world: the loader's part, then each mod's scenario, then unload.
var root = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "midenor-host");
var host = new GameHost(root).Load();
foreach (var scenario in Scenarios.All)
{
	Console.WriteLine($"== {scenario.Method.Name}");
	scenario(host);
}
host.Unload();
Console.WriteLine("[host] done");
