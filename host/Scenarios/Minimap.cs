/*
 * Starts a client with an owned player and a remote one, places map icons 36 and 5000 units away,
 * and prints the minimap and the owned player's size after three frames. It then stops the player
 * and the client and prints them again.
 */
using System;
using Midenor.Minimap;
using Midenor.Modding;
using UnityEngine;

namespace Midenor.Host
{
	public static partial class Scenarios
	{
		public static void Minimap(GameHost host)
		{
			ModAPI.OnClientStarted?.Invoke();
			var player = new GameObject("Pioneer").AddComponent<MidenorPlayer>();
			player.IsOwner = true;
			player.gameObject.AddComponent<MidenorCharacterController>();
			player.model = new GameObject("Model").transform;
			player.model.SetParent(player.transform);
			player.firstPersonCamera = new GameObject("Eyes").transform;
			player.firstPersonCamera.SetParent(player.transform);
			// Eye height starts at 1.6 so the printout shows whether it changed.
			player.firstPersonCamera.localPosition = new Vector3(0f, 1.6f, 0f);
			// The remote player never sets IsOwner, and its walk speed is printed beside the owned
			// player's.
			var remote = new GameObject("Remote").AddComponent<MidenorPlayer>().gameObject.AddComponent<MidenorCharacterController>();
			ModAPI.OnPlayerStartedClient?.Invoke(remote.GetComponent<MidenorPlayer>());
			ModAPI.OnPlayerStartedClient?.Invoke(player);
			var near = new GameObject("NearIcon").AddComponent<MapIndicator>();
			// This icon sits √(20²+30²) ≈ 36 units from the origin, while the other is 5000 units
			// away, so the count of visible markers shows how distance is treated.
			near.transform.position = new Vector3(20f, 0f, 30f);
			var far = new GameObject("FarIcon").AddComponent<MapIndicator>();
			far.transform.position = new Vector3(5000f, 0f, 0f);
			host.Frames(3);
			Console.WriteLine($"Minimap: display={(MinimapDisplay.Instance != null)} markers shown={MinimapDisplay.Instance?.VisibleMarkers}");
			var ctl = player.GetComponent<MidenorCharacterController>();
			Console.WriteLine($"PioneerSize: scale={player.model.localScale.x} walk={ctl.walkSpeed} height={ctl.capsuleHeight} eyes={player.firstPersonCamera.localPosition.y}; remote walk={remote.walkSpeed}");
			// The player is stopped before the client, and one more frame runs before the values
			// are printed again.
			ModAPI.OnPlayerStoppedClient?.Invoke(player);
			ModAPI.OnClientStopped?.Invoke();
			host.Frames(1);
			Console.WriteLine($"After stop: display={(MinimapDisplay.Instance != null)} walk={ctl.walkSpeed} scale={player.model.localScale.x} eyes={player.firstPersonCamera.localPosition.y}");
		}
	}
}
