/*
 * Covers two plug-ins driven through ModAPI's client and player events. The minimap counts markers
 * near the owning player and removes its display when the client stops. The pioneer-size plug-in
 * halves the owning player's walk speed, dash speed and eye height, and puts them back on stop or
 * unload.
 */
using Midenor.Minimap;
using Midenor.Modding;
using PioneerSize;
using UnityEngine;
using Xunit;

namespace Midenor.Tests
{
	public class MinimapTests : HostTest
	{
		[Fact]
		public void MinimapShowsNearMarkersAndGoesOnStop()
		{
			Host.Load(typeof(MinimapPlugin));
			ModAPI.OnClientStarted?.Invoke();
			var player = new GameObject("P").AddComponent<MidenorPlayer>();
			player.IsOwner = true;
			ModAPI.OnPlayerStartedClient?.Invoke(player);
			new GameObject("Near").AddComponent<MapIndicator>().transform.position = new Vector3(10f, 0f, 10f);
			new GameObject("Far").AddComponent<MapIndicator>().transform.position = new Vector3(9000f, 0f, 0f);
			Host.Frames(2);
			// The marker at 9000 on x is out of range. Only the one at (10, 0, 10) counts.
			Assert.Equal(1, MinimapDisplay.Instance.VisibleMarkers);
			ModAPI.OnClientStopped?.Invoke();
			// The == comparison is used so that a destroyed Unity object compares equal to null.
			Assert.True(MinimapDisplay.Instance == null);
		}

		[Fact]
		public void PioneerIsScaledAndRestored()
		{
			Host.Load(typeof(PioneerSizePlugin));
			var player = new GameObject("P").AddComponent<MidenorPlayer>();
			player.IsOwner = true;
			var ctl = player.gameObject.AddComponent<MidenorCharacterController>();
			player.firstPersonCamera = new GameObject("Eyes").transform;
			player.firstPersonCamera.localPosition = new Vector3(0f, 1.6f, 0f);
			var remote = new GameObject("R").AddComponent<MidenorPlayer>().gameObject.AddComponent<MidenorCharacterController>();
			float walk = ctl.walkSpeed, dash = ctl.dashSpeed;
			// The remote player has no IsOwner set and must keep its speeds.
			ModAPI.OnPlayerStartedClient?.Invoke(remote.GetComponent<MidenorPlayer>());
			ModAPI.OnPlayerStartedClient?.Invoke(player);
			Host.Frames(1);
			Assert.Equal(walk * 0.5f, ctl.walkSpeed, 3);
			Assert.Equal(dash * 0.5f, ctl.dashSpeed, 3);
			// The eye height of 1.6 halves to 0.8.
			Assert.Equal(0.8f, player.firstPersonCamera.localPosition.y, 3);
			Assert.Equal(walk, remote.walkSpeed, 3);
			ModAPI.OnPlayerStoppedClient?.Invoke(player);
			Assert.Equal(walk, ctl.walkSpeed, 3);
			ModAPI.OnPlayerStartedClient?.Invoke(player);
			Host.Unload();
			Assert.Equal(1.6f, player.firstPersonCamera.localPosition.y, 3);
		}
	}
}
