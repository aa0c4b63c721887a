// Stand-in for FishNet (not served), used by PeePeeMod: an in-process loopback. A server's
// TransportManager joins clients (each a wire of bytes); SendToServer and SendToClients copy the
// written bytes to the other side, which reads the packet id and hands a broadcast to
// ParseBroadcast, where the game's handlers (by key) read the rest.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using FishNet.Connection;
using FishNet.Managing;
using FishNet.Serializing;
using FishNet.Transporting;
using UnityEngine;

namespace FishNet
{
	public static class InstanceFinder
	{
		/// <summary>This game's network manager (the host sets it).</summary>
		public static NetworkManager NetworkManager { get; set; }
	}
}

namespace FishNet.Connection
{
	public class NetworkConnection
	{
		public NetworkConnection(int clientId) { ClientId = clientId; }
		public int ClientId { get; }
	}
}

namespace FishNet.Transporting
{
	public enum Channel : byte { Reliable = 0, Unreliable = 1 }
	public enum PacketId : ushort { Broadcast = 9 }
}

namespace FishNet.Managing
{
	public class NetworkManager
	{
		public NetworkManager() { TransportManager = new Transporting.TransportManager(this); }
		public Server.ServerManager ServerManager { get; } = new Server.ServerManager();
		public Client.ClientManager ClientManager { get; } = new Client.ClientManager();
		public Transporting.TransportManager TransportManager { get; }
	}
}

namespace FishNet.Managing.Transporting
{
	public class TransportManager
	{
		readonly NetworkManager network;
		readonly List<Action<byte, byte[]>> clients = new List<Action<byte, byte[]>>();
		internal TransportManager(NetworkManager network) { this.network = network; }

		/// <summary>This client's wire to its server, as the server's Join gave it.</summary>
		public Action<byte, byte[]> ToServer { get; set; }

		/// <summary>Server side: takes a client's wire under the next client id and gives back its wire in.</summary>
		public Action<byte, byte[]> Join(Action<byte, byte[]> toClient)
		{
			var conn = new NetworkConnection(clients.Count);
			clients.Add(toClient);
			return (channel, data) => network.ServerManager.Receive(new PooledReader(data), conn, (Channel)channel);
		}

		/// <summary>Client side: the wire in from the server.</summary>
		public void FromServer(byte channel, byte[] data) => network.ClientManager.Receive(new PooledReader(data), (Channel)channel);

		public void SendToServer(byte channelId, ArraySegment<byte> segment) => ToServer?.Invoke(channelId, segment.ToArray());

		public void SendToClients(byte channelId, ArraySegment<byte> segment)
		{
			foreach (var client in clients) client(channelId, segment.ToArray());
		}
	}
}

namespace FishNet.Managing.Server
{
	public class ServerManager
	{
		public bool Started { get; set; }
		/// <summary>The game's broadcast handlers by key.</summary>
		public readonly Dictionary<ushort, Action<PooledReader, NetworkConnection>> Handlers = new Dictionary<ushort, Action<PooledReader, NetworkConnection>>();

		internal void Receive(PooledReader reader, NetworkConnection conn, Channel channel)
		{
			if ((PacketId)reader.ReadUInt16() == PacketId.Broadcast) ParseBroadcast(reader, conn, channel);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ParseBroadcast(PooledReader reader, NetworkConnection conn, Channel channel)
		{
			if (Handlers.TryGetValue(reader.ReadUInt16(), out var handler)) handler(reader, conn);
		}
	}
}

namespace FishNet.Managing.Client
{
	public class ClientManager
	{
		public bool Started { get; set; }
		/// <summary>The game's broadcast handlers by key.</summary>
		public readonly Dictionary<ushort, Action<PooledReader>> Handlers = new Dictionary<ushort, Action<PooledReader>>();

		internal void Receive(PooledReader reader, Channel channel)
		{
			if ((PacketId)reader.ReadUInt16() == PacketId.Broadcast) ParseBroadcast(reader, channel);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ParseBroadcast(PooledReader reader, Channel channel)
		{
			if (Handlers.TryGetValue(reader.ReadUInt16(), out var handler)) handler(reader);
		}
	}
}

namespace FishNet.Serializing
{
	public static class WriterPool
	{
		static readonly Stack<PooledWriter> free = new Stack<PooledWriter>();
		public static PooledWriter Retrieve() => free.Count > 0 ? free.Pop() : new PooledWriter();
		internal static void Store(PooledWriter writer) { writer.Length = 0; free.Push(writer); }
	}

	/// <summary>Writes little-endian values into a growing buffer.</summary>
	public sealed class PooledWriter
	{
		byte[] buffer = new byte[64];
		internal int Length;

		Span<byte> Next(int size)
		{
			if (Length + size > buffer.Length) Array.Resize(ref buffer, Math.Max(buffer.Length * 2, Length + size));
			Length += size;
			return buffer.AsSpan(Length - size, size);
		}

		public void WriteUInt16(ushort value) => BinaryPrimitives.WriteUInt16LittleEndian(Next(2), value);
		public void WriteInt32(int value) => BinaryPrimitives.WriteInt32LittleEndian(Next(4), value);
		public void WriteBoolean(bool value) => Next(1)[0] = value ? (byte)1 : (byte)0;
		public void WriteSingle(float value) => BinaryPrimitives.WriteSingleLittleEndian(Next(4), value);
		public void WriteVector3(Vector3 value) { WriteSingle(value.x); WriteSingle(value.y); WriteSingle(value.z); }
		public ArraySegment<byte> GetArraySegment() => new ArraySegment<byte>(buffer, 0, Length);
		public void Store() => WriterPool.Store(this);
	}

	/// <summary>Reads what a PooledWriter wrote; reading past the end throws.</summary>
	public sealed class PooledReader
	{
		readonly byte[] data;
		public PooledReader(byte[] data) { this.data = data; }
		public int Position { get; set; }
		public int Remaining => data.Length - Position;

		ReadOnlySpan<byte> Next(int size)
		{
			var span = new ReadOnlySpan<byte>(data, Position, size);
			Position += size;
			return span;
		}

		public ushort ReadUInt16() => BinaryPrimitives.ReadUInt16LittleEndian(Next(2));
		public int ReadInt32() => BinaryPrimitives.ReadInt32LittleEndian(Next(4));
		public bool ReadBoolean() => Next(1)[0] != 0;
		public float ReadSingle() => BinaryPrimitives.ReadSingleLittleEndian(Next(4));
		public Vector3 ReadVector3() => new Vector3(ReadSingle(), ReadSingle(), ReadSingle());
	}
}
