/*
 * Takes a boss through a client session. It raises client start and lobby events, spawns an
 * AnaBoss, lowers its health, raises game over, lands a crit, then stops the client. After most
 * steps it clears GUI.Drawn, steps one frame and prints what that frame drew.
 */
using System;
using System.Linq;
using Midenor.BossHealth;
using Midenor.Modding;
using UnityEngine;

namespace Midenor.Host
{
	public static partial class Scenarios
	{
		/// <summary>Boss health bar and damage numbers.</summary>
		public static void BossDamage(GameHost host)
		{
			ModAPI.OnClientStarted?.Invoke();
			ModAPI.OnGameStatusChanged?.Invoke(MidenorGameStatus.LOBBY_OPENED);
			var ana = new GameObject("Ana").AddComponent<AnaBoss>();
			host.Frames(2);
			// Clearing right before a single frame leaves only that frame's draws in the list.
			GUI.Drawn.Clear();
			host.Frames(1);
			Console.WriteLine($"[BossDamage] display={(BossHealthDisplay.Instance != null)} drawn={GUI.Drawn.Count} label={GUI.Drawn.FirstOrDefault(d => d.Text != null).Text}");
			ana.Health = 400f;
			host.Frames(60);
			GUI.Drawn.Clear();
			host.Frames(1);
			Console.WriteLine($"[BossDamage] Ana at 40%: bar widths {string.Join(", ", GUI.Drawn.Where(d => d.Text == null).Select(d => d.Rect.width.ToString("0.0")))}");
			ModAPI.OnGameOver?.Invoke();
			GUI.Drawn.Clear();
			host.Frames(1);
			Console.WriteLine($"[BossDamage] after game over drawn={GUI.Drawn.Count}");

			// Tagged MainCamera, the tag that Camera.main looks up.
			var cam = new GameObject("Camera").AddComponent<Camera>();
			cam.tag = "MainCamera";
			ana.transform.position = new Vector3(0f, 0f, 10f);
			// DamageNumbersPatches rounds 37.2 up with CeilToInt, so the number drawn is 38.
			ana.ClientOnDamaged(37.2f, ana.transform.position, true, 0f);
			GUI.Drawn.Clear();
			host.Frames(1);
			Console.WriteLine($"[BossDamage] damage numbers: {string.Join(", ", GUI.Drawn.Where(d => d.Text != null).Select(d => d.Text))}");
			ModAPI.OnClientStopped?.Invoke();
			host.Frames(1);
			Console.WriteLine($"[BossDamage] after client stop display={(BossHealthDisplay.Instance != null)}");
		}
	}
}
