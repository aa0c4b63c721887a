// Stand-in for the game's enemy spawning (spawn system, spawn zones with their cap, settings, enemies-left count
// and server save/load, A* enemies and their damage intake) and the network connect/disconnect and role the horde mod uses.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public partial class SpawnSystem : MonoBehaviour
{
	[MethodImpl(MethodImplOptions.NoInlining)] private void Awake() { }
	/// <summary>The game calls this once its zones have started.</summary>
	[MethodImpl(MethodImplOptions.NoInlining)] public void Ready() { }
}

public partial class ClientZoneBase : MonoBehaviour
{
	public int m_SpawnCap = 40;
	public int m_NbEnemiesLeft;
	public static void WriteZoneCap(ClientZoneBase zone, int cap) => zone.m_SpawnCap = cap;
	[MethodImpl(MethodImplOptions.NoInlining)] public int GetNbEnemiesLeftForZone() => m_NbEnemiesLeft;
	[MethodImpl(MethodImplOptions.NoInlining)] public void SetNbEnemiesLeftForZone(int value) => m_NbEnemiesLeft = value;
}

public partial class SpawnZone : ClientZoneBase
{
	public string Name { get; set; }
	public int m_MinGroup, m_MaxGroup, m_EliteChance;
	public float m_MinDelay, m_MaxDelay, m_DifficultyScale, m_SpeedBonus, m_Distance, m_PlayerBudget, m_TriggerRange;
	public readonly List<IntPtr> CurrentEnemyControls = new(), OriginalEnemyControls = new();
	/// <summary>The server's save of every zone: cap and enemies left, by zone name.</summary>
	public static readonly Dictionary<string, (int cap, int left)> Saved = new();

	[MethodImpl(MethodImplOptions.NoInlining)] public void ServerStart() { }
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void SaveZonesOnServer() { foreach (var z in FindObjectsByType<SpawnZone>(FindObjectsSortMode.None)) Saved[z.Name] = (z.m_SpawnCap, z.m_NbEnemiesLeft); }
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void LoadZonesFromServer()
	{
		foreach (var z in FindObjectsByType<SpawnZone>(FindObjectsSortMode.None))
			if (Saved.TryGetValue(z.Name, out var s)) { z.m_SpawnCap = s.cap; z.m_NbEnemiesLeft = s.left; }
	}
}

public partial class PawnStatus : MonoBehaviour
{
	/// <summary>The damage this pawn takes from a hit of <paramref name="damage"/>.</summary>
	[MethodImpl(MethodImplOptions.NoInlining)] public float IsReceivingDamage(float damage) => damage;
}

public partial class EnemyControlAStar : PawnStatus
{
	public SpawnZone m_ParentSpawnZone;
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void NetworkedStart() { m_ParentSpawnZone.CurrentEnemyControls.Add(Pointer); m_ParentSpawnZone.OriginalEnemyControls.Add(Pointer); }
	[MethodImpl(MethodImplOptions.NoInlining)] public void ClientWithoutServerStart() { m_ParentSpawnZone.CurrentEnemyControls.Add(Pointer); }
	[MethodImpl(MethodImplOptions.NoInlining)] public void ServerStop() { m_ParentSpawnZone.CurrentEnemyControls.Remove(Pointer); }
}

public partial class EnemyAStarRB : EnemyControlAStar { }

public static partial class MidenorNet
{
	public static bool IsServer;
	public static bool IsServerNetwork() => IsServer;
}

public static partial class MidenorNetwork
{
	public static Il2CppSystem.Action OnClientConnect;
	public static Il2CppSystem.Action OnClientDisconnect;
}
