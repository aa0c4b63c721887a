using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using FishNet;
using FishNet.Managing;
using FishNet.Serializing;
using FishNet.Transporting;
using Midenor.Modding;
using PeePeeMod;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Midenor.Host
{
	public static partial class Scenarios
	{
		/// <summary>Packets the server has sent to its clients, counted on the wires.</summary>
		public static int PeePeeRelayed;
		public static byte[] PeePeeLastRelayed;

		/// <summary>This game hosts (server and the owning client, id 0, of pioneer 1); a second client (id 1, pioneer 2)
		/// runs in a world of its own. The owner holds P, the second client forges a packet for pioneer 1, the owner
		/// releases; a game broadcast goes both ways; puddles age; the scene unloads.</summary>
		public static void PeePee(GameHost host)
		{
			var network = PeePeeServer();
			var second = PeePeeSecondClient(network);
			PeePeeFrames(host, second, 30, held: true);
			Console.WriteLine($"[PeePee] P held 30 frames: owner {PeePeeView("")}; second client {second("")}; packets relayed {PeePeeRelayed}");
			PeePeeFrames(host, second, 1, held: false);
			Console.WriteLine($"[PeePee] P released: owner {PeePeeView("")}; second client {second("")}");
			int relayed = PeePeeRelayed;
			Console.WriteLine($"[PeePee] second client forges pioneer 1's stream: it shows {second("forge")}; relayed {PeePeeRelayed - relayed}");

			string got = "";
			network.ServerManager.Handlers[7] = (reader, conn) => got += $"server {reader.ReadInt32()} from {conn.ClientId}; ";
			network.ClientManager.Handlers[7] = reader => got += $"client {reader.ReadInt32()}";
			PeePeeGameBroadcast(network, 42, toServer: true);
			PeePeeGameBroadcast(network, 43, toServer: false);
			Console.WriteLine($"[PeePee] game broadcasts: {got}");

			PeePeeFrames(host, second, 1, held: false, seconds: 13f);
			Console.WriteLine($"[PeePee] 13 s later: owner {PeePeeView("")}; second client {second("")}");
			PeePeeFrames(host, second, 30, held: true);
			Console.WriteLine($"[PeePee] held again: owner {PeePeeView("")}");
			SceneManager.sceneUnloaded?.Invoke(new Scene { name = "World" });
			Console.WriteLine($"[PeePee] the scene unloads: owner {PeePeeView("")}; second client {second("")}");
			PeePeeFrames(host, second, 1, held: false);
		}

		/// <summary>Starts this game as host: server and client on one manager, the client joined as id 0; pioneer 1 is
		/// its own, pioneer 2 the second client's.</summary>
		public static NetworkManager PeePeeServer()
		{
			var network = InstanceFinder.NetworkManager = new NetworkManager();
			network.ServerManager.Started = network.ClientManager.Started = true;
			network.TransportManager.ToServer = PeePeeJoin(network, network.TransportManager.FromServer);
			PeePeePioneer(1, 0, true);
			PeePeePioneer(2, 1, false);
			return network;
		}

		static Action<byte, byte[]> PeePeeJoin(NetworkManager server, Action<byte, byte[]> toClient)
			=> server.TransportManager.Join((channel, data) => { PeePeeRelayed++; PeePeeLastRelayed = data; toClient(channel, data); });

		static MidenorPlayer PeePeePioneer(int id, int owner, bool mine)
		{
			var player = new GameObject("Pioneer" + id).AddComponent<MidenorPlayer>();
			player.ObjectId = id;
			player.OwnerId = owner;
			player.IsOwner = mine;
			ModAPI.OnPlayerStartedClient?.Invoke(player);
			return player;
		}

		/// <summary>Steps this world and the second client's, one frame at a time, with P held or not here.</summary>
		public static void PeePeeFrames(GameHost host, Func<string, string> second, int count, bool held, float seconds = 1f / 60f)
		{
			if (held) Input.KeysHeld.Add(KeyCode.P);
			else Input.KeysHeld.Remove(KeyCode.P);
			for (int i = 0; i < count; i++)
			{
				host.Frames(1, seconds);
				second(seconds.ToString(CultureInfo.InvariantCulture));
			}
		}

		public static void PeePeeGameBroadcast(NetworkManager network, int value, bool toServer)
		{
			var writer = WriterPool.Retrieve();
			writer.WriteUInt16((ushort)PacketId.Broadcast);
			writer.WriteUInt16(7);
			writer.WriteInt32(value);
			if (toServer) network.TransportManager.SendToServer((byte)Channel.Reliable, writer.GetArraySegment());
			else network.TransportManager.SendToClients((byte)Channel.Reliable, writer.GetArraySegment());
			writer.Store();
		}

		/// <summary>What this world shows, after a command: a frame length in seconds steps it; "forge" makes this client
		/// claim pioneer 1 as its own and hold P for 3 frames, then release and take pioneer 2 back.</summary>
		public static string PeePeeView(string command)
		{
			if (float.TryParse(command, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) EngineLoop.Step(seconds);
			if (command == "forge")
			{
				var players = UnityEngine.Object.FindObjectsOfType<MidenorPlayer>();
				var (claimed, mine) = (players.First(p => p.ObjectId == 1), players.First(p => p.ObjectId == 2));
				claimed.IsOwner = true;
				ModAPI.OnPlayerStartedClient?.Invoke(claimed);
				Input.KeysHeld.Add(KeyCode.P);
				for (int i = 0; i < 3; i++) EngineLoop.Step(1f / 60f);
				Input.KeysHeld.Clear();
				EngineLoop.Step(1f / 60f);
				claimed.IsOwner = false;
				ModAPI.OnPlayerStartedClient?.Invoke(mine);
			}
			var stream = GameObject.Find("PeeStream");
			var puddles = UnityEngine.Object.FindObjectsOfType<MeshFilter>().Where(f => f.name == "PeePuddle").ToArray();
			return $"stream={(stream != null ? stream.GetComponent<LineRenderer>().positionCount + " points" : "hidden")} puddles={puddles.Length}"
				+ (puddles.Length > 0 ? $" (first {puddles[0].transform.localScale.x:0.00} m)" : "");
		}

		/// <summary>Starts the second client in a world of its own: a second load of the host and the mods (their statics,
		/// the engine's and the network's are its own), joined to this server as id 1. Answers as PeePeeView.</summary>
		public static Func<string, string> PeePeeSecondClient(NetworkManager server)
		{
			var world = new PeePeeWorld();
			var start = world.LoadFromAssemblyName(new AssemblyName("Host")).GetType(typeof(Scenarios).FullName).GetMethod(nameof(PeePeeClient));
			return (Func<string, string>)start.Invoke(null, new object[] { (Func<Action<byte, byte[]>, Action<byte, byte[]>>)(toClient => PeePeeJoin(server, toClient)) });
		}

		/// <summary>Runs in the second client's world: loads the mod, joins through <paramref name="join"/>, starts pioneer 1
		/// (the host's) and pioneer 2 (its own).</summary>
		public static Func<string, string> PeePeeClient(Func<Action<byte, byte[]>, Action<byte, byte[]>> join)
		{
			new GameHost(Path.Combine(Path.GetTempPath(), "midenor-peepee-second")).Load(typeof(PeePeePlugin));
			var network = InstanceFinder.NetworkManager = new NetworkManager();
			network.ClientManager.Started = true;
			network.TransportManager.ToServer = join(network.TransportManager.FromServer);
			PeePeePioneer(1, 0, false);
			PeePeePioneer(2, 1, true);
			return PeePeeView;
		}

		sealed class PeePeeWorld : AssemblyLoadContext
		{
			protected override Assembly Load(AssemblyName name)
			{
				if (name.Name is not ("Host" or "Midenor.Mods")) return null;
				var first = Assembly.Load(name);
				var bytes = File.ReadAllBytes(first.Location);
				// A module id of its own: Harmony finds patch methods by module id and token, and must not take the first load's.
				int at = bytes.AsSpan().IndexOf(first.ManifestModule.ModuleVersionId.ToByteArray());
				Guid.NewGuid().TryWriteBytes(bytes.AsSpan(at));
				return LoadFromStream(new MemoryStream(bytes));
			}
		}
	}
}
