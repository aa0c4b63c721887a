/*
 * Sends one player's stream state (object id, sequence number, on flag, aim) from the owning
 * client to the server, which relays it to every client. ServerRpc packs and sends it.
 * BeforeServerBroadcast drops it unless the sending connection owns that player, then re-packs the
 * same fields. BeforeClientBroadcast drops old sequence numbers and the local player's own echo,
 * then shows or hides the remote stream. Pack and Take share one field order, so both must change
 * together.
 */
using System;
using FishNet;
using FishNet.Connection;
using FishNet.Managing;
using FishNet.Managing.Client;
using FishNet.Managing.Server;
using FishNet.Serializing;
using FishNet.Transporting;
using HarmonyLib;
using UnityEngine;

namespace PeePeeMod;

// The wire. Our packets ride the broadcast packet id under a key of our own.
// BeforeServerBroadcast and BeforeClientBroadcast take them out and return
// false for them, so the game's own broadcast handlers never see them.
[HarmonyPatch]
internal static partial class PeeNet
{
  const string Magic = "PeeMod1";
  /// <summary>
  /// Computed once; sits right after the packet id to tell our packets from the game's broadcasts.
  /// </summary>
  static readonly ushort Key = KeyOf(Magic);
  static ushort Sequence;

  static ushort KeyOf(string text)
  {
    uint hash = 2166136261;
    foreach (char c in text)
    {
      hash ^= c;
      hash *= 16777619;
    }
    // FNV-1a over the UTF-16 chars, then the high 16 bits are XORed into the low 16 before the
    // cast drops them.
    return (ushort)(hash ^ (hash >> 16));
  }

  public static void ServerRpc(MidenorPlayer player, bool active, Vector3 aim, bool reliable)
  {
    if (player == null) return;

    NetworkManager network = InstanceFinder.NetworkManager;
    if (network == null || !network.ClientManager.Started) return;

    // Pre-increment wraps from 65535 to 0, so the first packet carries 1; the server relays it
    // unchanged for the clients' Accept.
    PooledWriter body = Pack(player.ObjectId, ++Sequence, active, aim);
    try
    {
      Channel channel = reliable ? Channel.Reliable : Channel.Unreliable;
      network.TransportManager.SendToServer((byte)channel, body.GetArraySegment());
    }
    finally
    {
      body.Store();
    }
  }

  [HarmonyPrefix, HarmonyPatch(typeof(ServerManager), "ParseBroadcast")]
  public static bool BeforeServerBroadcast(PooledReader reader, NetworkConnection conn, Channel channel)
  {
    if (!Take(reader, out int id, out ushort seq, out bool active, out Vector3 aim)) return true;

    // Only the owner may speak for a player.
    MidenorPlayer player = PeePlayers.Find(id);
    if (player == null || conn == null || player.OwnerId != conn.ClientId) return false;

    NetworkManager network = InstanceFinder.NetworkManager;
    if (network == null || !network.ServerManager.Started) return false;

    PooledWriter body = Pack(id, seq, active, aim);
    try
    {
      // Goes to every client on the sender's channel, the sender included; the owner drops its own
      // copy through IsOwner.
      network.TransportManager.SendToClients((byte)channel, body.GetArraySegment());
    }
    finally
    {
      body.Store();
    }
    return false;
  }

  [HarmonyPrefix, HarmonyPatch(typeof(ClientManager), "ParseBroadcast")]
  public static bool BeforeClientBroadcast(PooledReader reader, Channel channel)
  {
    if (!Take(reader, out int id, out ushort seq, out bool active, out Vector3 aim)) return true;
    if (!PeeVisual.Accept(id, seq)) return false;

    MidenorPlayer player = PeePlayers.Find(id);
    if (player == null || player.IsOwner) return false;

    if (active) PeeVisual.ShowRemote(player, aim);
    else PeeVisual.Hide(id);
    return false;
  }

  static PooledWriter Pack(int id, ushort seq, bool active, Vector3 aim)
  {
    PooledWriter body = WriterPool.Retrieve();
    body.WriteUInt16((ushort)PacketId.Broadcast);
    body.WriteUInt16(Key);
    body.WriteInt32(id);
    body.WriteUInt16(seq);
    body.WriteBoolean(active);
    body.WriteVector3(aim);
    return body;
  }

  // Reads one of our packets. Anything else is left where it was.
  static bool Take(PooledReader reader, out int id, out ushort seq, out bool active, out Vector3 aim)
  {
    id = 0;
    seq = 0;
    active = false;
    aim = default;
    if (reader == null) return false;

    int start = reader.Position;
    try
    {
      if (reader.Remaining < 2 || reader.ReadUInt16() != Key)
      {
        reader.Position = start;
        return false;
      }

      id = reader.ReadInt32();
      seq = reader.ReadUInt16();
      active = reader.ReadBoolean();
      aim = reader.ReadVector3();
      return true;
    }
    catch (Exception)
    {
      reader.Position = start;
      return false;
    }
  }
}
