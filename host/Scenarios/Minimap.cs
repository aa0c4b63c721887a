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
			ModAPI.OnPlayerStartedClient?.Invoke(player);
			var near = new GameObject("NearIcon").AddComponent<MapIndicator>();
			near.transform.position = new Vector3(20f, 0f, 30f);
			var far = new GameObject("FarIcon").AddComponent<MapIndicator>();
			far.transform.position = new Vector3(5000f, 0f, 0f);
			host.Frames(3);
			Console.WriteLine($"Minimap: display={(MinimapDisplay.Instance != null)} markers shown={MinimapDisplay.Instance?.VisibleMarkers}");
			var ctl = player.GetComponent<MidenorCharacterController>();
			Console.WriteLine($"PioneerSize: scale={player.transform.localScale.x} walk={ctl.walkSpeed} height={ctl.capsuleHeight}");
			ModAPI.OnPlayerStoppedClient?.Invoke(player);
			ModAPI.OnClientStopped?.Invoke();
			host.Frames(1);
			Console.WriteLine($"After stop: display={(MinimapDisplay.Instance != null)} walk={ctl.walkSpeed} scale={player.transform.localScale.x}");
		}
	}
}
