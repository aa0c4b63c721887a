/*
 * Draws each player's stream as a LineRenderer arc with drops cycling along it, and places puddles
 * that grow in where arcs reach the ground and vanish after 12 s. ShowLocal and ShowRemote create
 * or reactivate a stream keyed by object id and store its aim and last-heard time. Tick then
 * redraws active streams, hides silent remote ones, forgets streams whose player or root is gone,
 * and grows or expires puddles. One material and two meshes are built on first use and shared by
 * every shape.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PeePeeMod;

internal static class PeeVisual
{
  const float Speed = 3.5f;       // metres a second leaving the body
  const float Reach = 1.2f;       // longest flight of a drop, seconds
  const float Width = 0.025f;
  const float Lifetime = 12f;     // seconds a puddle stays

  const float Flow = 0.8f;        // seconds a drop takes along the arc
  const float PuddleGrow = 1.5f;  // seconds to expand
  const float PuddleGap = 0.35f;  // no new puddle this close to another
  const int MaxPuddles = 48;
  const int Slots = 6;            // drops per stream
  const int Points = 16;          // points on the arc
  const float Silence = 1.5f;     // a remote stream not heard from this long is hidden

  static readonly Vector3 Gravity = new Vector3(0f, -9.81f, 0f);
  static readonly Color Tint = new Color(1f, 0.9f, 0.2f, 0.85f);

  static readonly Dictionary<int, Stream> streams = new();
  static readonly Dictionary<int, ushort> lastSeq = new();
  static readonly List<Puddle> puddles = new();
  static readonly Vector3[] Arc = new Vector3[Points];

  static Material material;
  static Mesh sphere;
  static Mesh disc;

  // Smooth step on 0..1.
  static float Ease(float x) => x * x * (3f - 2f * x);

  public static Vector3 AimOf(MidenorPlayer player)
  {
    if (player == null) return Vector3.forward;

    Camera view = Camera.main;
    Vector3 look = view != null ? view.transform.forward : player.transform.forward;
    // A little above the view, so the stream arcs.
    return (look + Vector3.up * 0.25f).normalized;
  }

  public static void ShowLocal(MidenorPlayer player, Vector3 aim) => Show(player, aim, local: true);

  public static void ShowRemote(MidenorPlayer player, Vector3 aim) => Show(player, aim, local: false);

  // True for a packet newer than the last one taken from this object.
  public static bool Accept(int objectId, ushort seq)
  {
    // The short cast compares across the wrap, so a number is taken only if it is 1 to 32767 ahead
    // of the last: last 65535 and seq 1 gives 2 and is taken, while equal or older gives 0 or
    // less.
    if (lastSeq.TryGetValue(objectId, out ushort last) && (short)(seq - last) <= 0) return false;

    lastSeq[objectId] = seq;
    return true;
  }

  public static void Forget(int objectId)
  {
    if (streams.TryGetValue(objectId, out Stream stream)) Destroy(stream.Root);
    streams.Remove(objectId);
    lastSeq.Remove(objectId);
  }

  public static void Hide(int objectId)
  {
    if (streams.TryGetValue(objectId, out Stream stream) && stream.Root != null) stream.Root.SetActive(false);
  }

  public static void Clear()
  {
    foreach (Stream stream in streams.Values) Destroy(stream.Root);
    streams.Clear();
    lastSeq.Clear();

    foreach (Puddle puddle in puddles) Destroy(puddle.Object);
    puddles.Clear();
  }

  public static void Tick()
  {
    float now = Time.time;

    // Ids are gathered and forgotten after the loop, since removing from the dictionary while
    // enumerating it would throw.
    List<int> dead = null;
    foreach (KeyValuePair<int, Stream> pair in streams)
    {
      Stream stream = pair.Value;
      if (stream.Player == null || stream.Root == null)
      {
        (dead ??= new List<int>()).Add(pair.Key);
        continue;
      }

      if (!stream.Root.activeSelf) continue;

      // Local streams never time out; a remote one is hidden 1.5 s after its last packet until
      // ShowRemote runs again.
      if (!stream.Local && now - stream.Heard > Silence)
      {
        stream.Root.SetActive(false);
        continue;
      }

      Draw(stream, now);
    }

    if (dead != null)
      foreach (int id in dead) Forget(id);

    // Walks backwards so RemoveAt does not shift an unvisited puddle into the current index.
    for (int i = puddles.Count - 1; i >= 0; i--)
    {
      Puddle puddle = puddles[i];
      float age = now - puddle.Born;
      if (puddle.Object == null || age > Lifetime)
      {
        Destroy(puddle.Object);
        puddles.RemoveAt(i);
        continue;
      }

      // Smoothstep growth: at age 0.75 s the factor is 0.5, at 0.375 s about 0.156, and from 1.5 s
      // on full size.
      puddle.Object.transform.localScale = puddle.Scale * Ease(Mathf.Clamp01(age / PuddleGrow));
    }
  }

  static void Show(MidenorPlayer player, Vector3 aim, bool local)
  {
    if (player == null) return;

    int id = player.ObjectId;
    if (!streams.TryGetValue(id, out Stream stream) || stream.Root == null)
    {
      stream = Create(player, id);
      streams[id] = stream;
    }

    // A new player object under the same id forces a fresh hips search.
    if (stream.Player != player)
    {
      stream.Player = player;
      stream.Hips = null;
      stream.SearchedHips = false;
    }

    float size = aim.sqrMagnitude;
    stream.Local = local;
    // Zero, infinite or NaN lengths fail the check (NaN compares false) and fall back to the
    // player's facing.
    stream.Aim = size > 0f && size < float.MaxValue ? aim / Mathf.Sqrt(size) : player.transform.forward;
    stream.Heard = Time.time;
    if (!stream.Root.activeSelf) stream.Root.SetActive(true);
  }

  static Stream Create(MidenorPlayer player, int id)
  {
    var root = new GameObject("PeeStream");
    LineRenderer line = root.AddComponent<LineRenderer>();
    line.useWorldSpace = true;
    line.startWidth = Width;
    line.endWidth = Width * 0.6f;
    line.startColor = Tint;
    line.endColor = Tint;
    line.sharedMaterial = SharedMaterial();

    var stream = new Stream { Id = id, Player = player, Root = root, Line = line };
    for (int i = 0; i < Slots; i++)
    {
      GameObject drop = Shape("PeeDrop", SphereMesh(), root.transform);
      drop.transform.localScale = Vector3.one * (Width * 1.5f);
      stream.Drops[i] = drop.transform;
      // Spreads the drops evenly along the arc with some jitter: drop 2 starts between phase 0.333
      // and 0.417.
      stream.Seeds[i] = (i + Random.value * 0.5f) / Slots;
    }
    return stream;
  }

  static void Draw(Stream stream, float now)
  {
    Vector3 origin = Origin(stream);
    Vector3 velocity = stream.Aim * Speed;
    float ground = stream.Player.transform.position.y;

    int count = 0;
    bool landed = false;
    for (int i = 0; i < Points; i++)
    {
      // Samples every 0.08 s of flight. With a level view and no hips, the start is 0.9 m up and
      // vertical speed 0.85 m/s; height is 0.18 m at t = 0.48 and -0.16 at 0.56, so the eighth
      // point is clamped and count is 8.
      float t = Reach * i / (Points - 1);
      Vector3 point = origin + velocity * t + Gravity * (0.5f * t * t);
      // i > 0 keeps the start point even below foot height; the first later point at or under it
      // ends the arc.
      if (i > 0 && point.y <= ground)
      {
        point.y = ground;
        Arc[count++] = point;
        landed = true;
        break;
      }
      Arc[count++] = point;
    }

    LineRenderer line = stream.Line;
    line.positionCount = count;
    for (int i = 0; i < count; i++) line.SetPosition(i, Arc[i]);

    for (int i = 0; i < Slots; i++)
    {
      Transform drop = stream.Drops[i];
      if (drop == null) continue;
      // Each drop loops the whole arc every 0.8 s, offset by its seed.
      drop.position = Along(count, Mathf.Repeat(now / Flow + stream.Seeds[i], 1f));
    }

    // Only an arc that reached foot height makes a puddle; one cut off after 1.2 s does not.
    if (landed) Splash(Arc[count - 1], now);
  }

  static Vector3 Along(int count, float phase)
  {
    if (count < 2) return Arc[0];

    // from is capped at count - 2 so phase 1 lands on the last point: count 8 and phase 0.5 give
    // at 3.5, halfway from point 3 to 4.
    float at = phase * (count - 1);
    int from = Mathf.Min((int)at, count - 2);
    return Vector3.Lerp(Arc[from], Arc[from + 1], at - from);
  }

  static void Splash(Vector3 point, float now)
  {
    for (int i = 0; i < puddles.Count; i++)
    {
      GameObject near = puddles[i].Object;
      // Squared distances avoid a square root; any puddle within 0.35 m suppresses a new one, so a
      // stream held still adds no more.
      if (near != null && (near.transform.position - point).sqrMagnitude < PuddleGap * PuddleGap) return;
    }

    // The list is in creation order, so index 0 is the oldest puddle.
    if (puddles.Count >= MaxPuddles)
    {
      Destroy(puddles[0].Object);
      puddles.RemoveAt(0);
    }

    GameObject shape = Shape("PeePuddle", DiscMesh(), null);
    shape.transform.position = point + Vector3.up * 0.01f;
    shape.transform.localScale = Vector3.zero;

    float size = Random.Range(0.4f, 0.7f);
    // The cylinder mesh is 2 units tall, so y 0.002 flattens it to a 4 mm disc 0.4 to 0.7 m
    // across, grown from zero by Tick.
    puddles.Add(new Puddle { Object = shape, Born = now, Scale = new Vector3(size, 0.002f, size) });
  }

  static Vector3 Origin(Stream stream)
  {
    Transform body = stream.Player.transform;
    // SearchedHips caches a failed search too, so a rig without hips is walked only once.
    if (!stream.SearchedHips)
    {
      stream.SearchedHips = true;
      stream.Hips = FindHips(body);
    }

    Vector3 from = stream.Hips != null ? stream.Hips.position : body.position + Vector3.up * 0.9f;
    return from + body.forward * 0.15f;
  }

  static Transform FindHips(Transform root)
  {
    if (root.name.Contains("Hips")) return root;

    for (int i = 0; i < root.childCount; i++)
    {
      Transform hips = FindHips(root.GetChild(i));
      if (hips != null) return hips;
    }
    return null;
  }

  static GameObject Shape(string name, Mesh mesh, Transform parent)
  {
    var shape = new GameObject(name);
    if (parent != null) shape.transform.SetParent(parent, false);
    shape.AddComponent<MeshFilter>().sharedMesh = mesh;
    shape.AddComponent<MeshRenderer>().sharedMaterial = SharedMaterial();
    return shape;
  }

  static Material SharedMaterial()
  {
    if (material != null) return material;

    Shader shader = Shader.Find("Sprites/Default");
    if (shader == null) shader = Shader.Find("Unlit/Color");
    // With neither shader found, null is returned and nothing is cached, so the next shape tries
    // again.
    if (shader == null) return null;

    material = new Material(shader);
    material.color = Tint;
    // Kept from being unloaded as an unused asset; Clear never destroys it, so one material serves
    // every scene.
    material.hideFlags = HideFlags.DontUnloadUnusedAsset;
    return material;
  }

  static Mesh SphereMesh()
  {
    if (sphere == null) sphere = MeshOf(PrimitiveType.Sphere);
    return sphere;
  }

  static Mesh DiscMesh()
  {
    if (disc == null) disc = MeshOf(PrimitiveType.Cylinder);
    return disc;
  }

  static Mesh MeshOf(PrimitiveType type)
  {
    GameObject temp = GameObject.CreatePrimitive(type);
    Mesh mesh = temp.GetComponent<MeshFilter>().sharedMesh;
    Object.Destroy(temp);
    return mesh;
  }

  static void Destroy(GameObject target)
  {
    if (target != null) Object.Destroy(target);
  }

  sealed class Stream
  {
    public int Id;
    public MidenorPlayer Player;
    public bool Local;
    public Vector3 Aim;
    public float Heard;

    public Transform Hips;
    public bool SearchedHips;
    public GameObject Root;
    public LineRenderer Line;
    public Transform[] Drops = new Transform[Slots];
    public float[] Seeds = new float[Slots];
  }

  sealed class Puddle
  {
    public GameObject Object;
    public float Born;
    public Vector3 Scale;
  }
}
