using System;
using System.IO;
using System.Linq;
using BepInEx;
using Midenor.Horde;
using UnityEngine;

namespace Midenor.Host
{
	public static partial class Scenarios
	{
		/// <summary>On the server, the .cfg overrides the Docks zone; Docks and Market start with an enemy each and
		/// the spawn system gets ready; the .cfg changes again; the server saves and loads its zones; the game
		/// writes and reads enemies left; both enemies take a hit; the client disconnects.</summary>
		public static void Horde(GameHost host)
		{
			MidenorNet.IsServer = true;
			MidenorNetwork.OnClientConnect?.Invoke();
			EditHordeCfg(("Global", "population", "2"), ("Harbor.Docks", "Override", "true"), ("Harbor.Docks", "population", "1.5"), ("Harbor.Docks", "stat", "3"));
			host.Frames(1);
			var system = new GameObject("SpawnSystem").AddComponent<SpawnSystem>();
			var (docks, docksEnemy) = HordeZone("Docks");
			var (market, marketEnemy) = HordeZone("Market");
			system.Ready();
			Console.WriteLine($"[Horde] ready: Docks cap {docks.m_SpawnCap} (override x1.5), Market cap {market.m_SpawnCap} (global x2)");

			EditHordeCfg(("Harbor.Docks", "population", "0.5"));
			host.Frames(1);
			Console.WriteLine($"[Horde] .cfg Docks population 0.5: Docks cap {docks.m_SpawnCap}, Market cap {market.m_SpawnCap}");

			SpawnZone.SaveZonesOnServer();
			Console.WriteLine($"[Horde] saved caps Docks {SpawnZone.Saved["Docks"].cap}, Market {SpawnZone.Saved["Market"].cap}; live after save {docks.m_SpawnCap}/{market.m_SpawnCap}");
			SpawnZone.LoadZonesFromServer();
			Console.WriteLine($"[Horde] live after load {docks.m_SpawnCap}/{market.m_SpawnCap}");

			market.SetNbEnemiesLeftForZone(80);
			Console.WriteLine($"[Horde] Market enemies left written 80: stored {market.m_NbEnemiesLeft}, read {market.GetNbEnemiesLeftForZone()}");
			Console.WriteLine($"[Horde] a hit of 10 deals {docksEnemy.IsReceivingDamage(10f)} in Docks, {marketEnemy.IsReceivingDamage(10f)} in Market");

			MidenorNetwork.OnClientDisconnect?.Invoke();
			Console.WriteLine($"[Horde] after disconnect Market enemies left read {market.GetNbEnemiesLeftForZone()}");
		}

		/// <summary>A zone of 40 starts on the server, then one enemy of it.</summary>
		public static (SpawnZone, EnemyAStarRB) HordeZone(string name)
		{
			var zone = new GameObject(name + "Zone").AddComponent<SpawnZone>();
			zone.Name = name;
			zone.ServerStart();
			var enemy = new GameObject(name + "Enemy").AddComponent<EnemyAStarRB>();
			enemy.m_ParentSpawnZone = zone;
			enemy.NetworkedStart();
			return (zone, enemy);
		}

		/// <summary>Edits the horde .cfg as a player would: (section, key, value) lines are rewritten.</summary>
		public static void EditHordeCfg(params (string section, string key, string value)[] edits)
		{
			var path = Path.Combine(Paths.ConfigPath, HordePlugin.PluginGuid + ".cfg");
			string section = "";
			var lines = File.ReadAllLines(path).Select(line =>
			{
				if (line.StartsWith("[")) section = line.Trim('[', ']');
				var e = edits.FirstOrDefault(x => x.section == section && line.StartsWith(x.key + " ="));
				return e.key == null ? line : e.key + " = " + e.value;
			}).ToArray();
			File.WriteAllLines(path, lines);
		}
	}
}
