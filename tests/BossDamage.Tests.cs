/*
 * Drives the boss-health and damage-number plug-ins through the host and checks what they draw
 * with GUI. Each test clears GUI.Drawn just before one last frame, so only that frame's drawing is
 * asserted.
 */
using System.Linq;
using Midenor.BossHealth;
using Midenor.DamageNumbers;
using Midenor.Modding;
using UnityEngine;
using Xunit;

namespace Midenor.Tests
{
	public class BossDamageTests : HostTest
	{
		[Fact]
		public void BossBarShowsHealthRatio()
		{
			Host.Load(typeof(BossHealthPlugin));
			ModAPI.OnClientStarted?.Invoke();
			ModAPI.OnGameStatusChanged?.Invoke(MidenorGameStatus.LOBBY_OPENED);
			var boss = new GameObject("Vesna").AddComponent<VesnaBoss>();
			boss.Health = 250f;
			Host.Frames(2);
			GUI.Drawn.Clear();
			Host.Frames(1);
			Assert.Contains(GUI.Drawn, d => d.Text == "Vesna");
			// The bar is the drawn entry with no text. For Health 250 its width must be a quarter
			// of BarSize.x.
			Assert.Contains(GUI.Drawn, d => d.Text == null && System.Math.Abs(d.Rect.width - BossBarStyle.BarSize.x * 0.25f) < 0.01f);
			ModAPI.OnClientStopped?.Invoke();
		}

		[Fact]
		public void HitShowsDamageNumber()
		{
			Host.Load(typeof(DamageNumbersPlugin));
			new GameObject("Camera").AddComponent<Camera>().tag = "MainCamera";
			var actor = new GameObject("Target").AddComponent<MidenorPlayer>();
			actor.ClientOnDamaged(41.5f, new Vector3(0f, 0f, 5f), false, 0f);
			GUI.Drawn.Clear();
			Host.Frames(1);
			// A hit of 41.5 shows as 42, rounded to a whole number.
			Assert.Contains(GUI.Drawn, d => d.Text == "42");
		}
	}
}
