/*
 * Tests the horde plug-in's per-zone spawn caps, enemy counts and damage scaling on a server with
 * two zones, Docks and Market. The cfg gives a global population of 2 and a Docks override of 1.5
 * with stat 3. With the saved cap of 40 this yields 40 × 1.5 = 60 for Docks and 40 × 2 = 80 for
 * Market.
 */
using System;
using HarmonyLib;
using Midenor.Horde;
using Midenor.Host;
using UnityEngine;
using Xunit;

namespace Midenor.Tests
{
	/// <summary>
	/// Naming IDisposable again on this class makes xUnit's interface call reach the Dispose below
	/// rather than the base one.
	/// </summary>
	public class HordeTests : HostTest, IDisposable
	{
		SpawnZone docks, market;
		EnemyAStarRB docksEnemy, marketEnemy;

		// Unload leaves the patches on, so each test takes them off before the next loads the plug-in again.
		public new void Dispose() { new Harmony(HordePlugin.PluginGuid).UnpatchSelf(); base.Dispose(); }

		void World()
		{
			Host.Load(typeof(HordePlugin));
			MidenorNet.IsServer = true;
			Scenarios.EditHordeCfg(("Global", "population", "2"), ("Harbor.Docks", "Override", "true"), ("Harbor.Docks", "population", "1.5"), ("Harbor.Docks", "stat", "3"));
			Host.Frames(1);
			var system = new GameObject("SpawnSystem").AddComponent<SpawnSystem>();
			(docks, docksEnemy) = Scenarios.HordeZone("Docks");
			(market, marketEnemy) = Scenarios.HordeZone("Market");
			system.Ready();
		}

		[Fact]
		public void Caps_come_from_the_zone_override_or_the_global_entries_and_a_zone_edit_in_the_cfg_reapplies()
		{
			World();
			Assert.Equal((60, 80), (docks.m_SpawnCap, market.m_SpawnCap));
			// spawnCap 100 wins over the new population of 3, which would have given 40 × 3 = 120.
			Scenarios.EditHordeCfg(("Harbor.Docks", "population", "3"), ("Harbor.Docks", "spawnCap", "100"));
			Host.Frames(1);
			Assert.Equal((100, 80), (docks.m_SpawnCap, market.m_SpawnCap));
		}

		[Fact]
		public void Save_and_load_hold_40_around_the_game_and_keep_the_applied_caps_enemies_left_and_server_damage_scale()
		{
			World();
			SpawnZone.SaveZonesOnServer();
			Assert.Equal((40, 40), (SpawnZone.Saved["Docks"].cap, SpawnZone.Saved["Market"].cap));
			Assert.Equal((60, 80), (docks.m_SpawnCap, market.m_SpawnCap));
			SpawnZone.LoadZonesFromServer();
			Assert.Equal((60, 80), (docks.m_SpawnCap, market.m_SpawnCap));

			docks.SetNbEnemiesLeftForZone(30);
			// 30 enemies left are stored as 20, scaled from the Docks cap of 60 down to 40 (30 ×
			// 40 / 60), and read back as 30.
			Assert.Equal((20, 30), (docks.m_NbEnemiesLeft, docks.GetNbEnemiesLeftForZone()));

			// Docks damage is multiplied by its stat 3 (10 → 30) only while this side is the
			// server. Market has no stat entry and stays at 10.
			Assert.Equal((30f, 10f), (docksEnemy.IsReceivingDamage(10f), marketEnemy.IsReceivingDamage(10f)));
			MidenorNet.IsServer = false;
			Assert.Equal(10f, docksEnemy.IsReceivingDamage(10f));
		}

		[Fact]
		public void A_zone_is_held_until_its_last_enemy_stops_and_a_disconnect_drops_every_zone()
		{
			World();
			var second = new GameObject("Second").AddComponent<EnemyAStarRB>();
			second.m_ParentSpawnZone = docks;
			second.NetworkedStart();
			docksEnemy.ServerStop();
			// Saved reads 40 while the second Docks enemy still runs, and it reads 60 once that
			// enemy has stopped too.
			SpawnZone.SaveZonesOnServer();
			Assert.Equal(40, SpawnZone.Saved["Docks"].cap);
			second.ServerStop();
			SpawnZone.SaveZonesOnServer();
			Assert.Equal(60, SpawnZone.Saved["Docks"].cap);

			market.SetNbEnemiesLeftForZone(80);
			MidenorNetwork.OnClientDisconnect?.Invoke();
			// After the disconnect, the 80 left reads back as 40 and is no longer scaled up for
			// Market's cap of 80.
			Assert.Equal(40, market.GetNbEnemiesLeftForZone());
		}
	}
}
