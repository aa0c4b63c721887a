/*
 * Maps object ids to players; Find prunes destroyed entries, and Forget also drops the player's
 * stream and sequence history in PeeVisual.
 */
using System.Collections.Generic;

namespace PeePeeMod;

// Players we know by object id, so packets find theirs without a search.
internal static partial class PeePlayers
{
  static readonly Dictionary<int, MidenorPlayer> byId = new();

  public static void Remember(MidenorPlayer player)
  {
    if (player == null) return;

    int id = player.ObjectId;
    // Id 0 is never stored, and a second player with an id already taken leaves the first in
    // place.
    if (id == 0 || byId.ContainsKey(id)) return;

    byId[id] = player;
  }

  public static void Forget(MidenorPlayer player)
  {
    if (player == null) return;

    byId.Remove(player.ObjectId);
    PeeVisual.Forget(player.ObjectId);
  }

  public static void Clear() => byId.Clear();

  public static MidenorPlayer Find(int objectId)
  {
    if (byId.TryGetValue(objectId, out MidenorPlayer player) && player) return player;

    byId.Remove(objectId);
    return null;
  }
}
