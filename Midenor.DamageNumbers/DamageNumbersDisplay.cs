/*
 * Keeps one persistent host, created lazily through Ensure when Spawn runs and held in the static
 * Instance until DestroyHost removes it. Spawn turns a hit into a float, Clear frees every pooled
 * slot, and DamageTier derives a text size scale.
 */
using System;
using UnityEngine;

namespace Midenor.DamageNumbers;

/// <summary>
/// Floats a hit number above what was struck, drawn in screen space.
/// </summary>
public partial class DamageNumbersDisplay : MonoBehaviour
{
    public static DamageNumbersDisplay? Instance { get; private set; }

    /// <summary>
    /// Creates the display host if there is none yet.
    /// </summary>
    public static void Ensure()
    {
        // Unity's null check also treats a destroyed host as null, so Ensure then builds a new
        // one.
        if (Instance != null) return;
        GameObject host = new GameObject(nameof(DamageNumbersDisplay));
        // Keeps the host across scene loads.
        DontDestroyOnLoad(host);
        Instance = host.AddComponent<DamageNumbersDisplay>();
    }

    /// <summary>
    /// Destroys the display host, if any.
    /// </summary>
    public static void DestroyHost()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        // Destroy takes effect at frame end; nulling now lets Ensure create a new host at once.
        Instance = null;
    }

    /// <summary>
    /// Any floats still on screen are wiped without touching the host itself.
    /// </summary>
    public static void Clear()
    {
        for (int i = 0; i < _pool.Length; i++)
        {
            _pool[i].Used = false;
        }
    }

    /// <summary>
    /// Shows a hit number at the given world position. The host is ensured first; a failure to spawn
    /// the float is only logged.
    /// </summary>
    public static void Spawn(Vector3 worldPos, int amount, Color color, float punch, bool crit)
    {
        Ensure();
        try
        {
            // Released is true for any crit or a punch of 8 or more; punch 7.9 without crit gives
            // false.
            Spawn(worldPos, Mathf.CeilToInt(amount), TierOf(amount), released: crit || punch >= 8f);
        }
        catch (Exception e)
        {
            Debug.LogWarning($"[{DamageNumbersPlugin.PluginGuid}] float failed: {e.Message}");
        }
    }

    private static readonly Number[] _pool = new Number[48];
    private static GUIStyle? _style;
    private static readonly System.Random _random = new();

    private static (Color color, float size) TierOf(int amount)
    {
        DamageTier.Apply(amount, Screen.height / 1080f, out Color color, out float sizeScale);
        return (color, sizeScale);
    }

    private static void Spawn(Vector3 worldPos, int amount, (Color color, float size) tier, bool released)
    {
        int slot = 0;
        for (int i = 0; i < _pool.Length; i++)
        {
            if (!_pool[i].Used) { slot = i; break; }
            if (_pool[i].Age > _pool[slot].Age) slot = i;
        }
        string text = amount.ToString();
        _pool[slot] = new Number
        {
            Used = true,
            Origin = worldPos,
            Drift = new Vector3(0f, released ? 1.6f : 1.1f, 0f),
            Age = 0f,
            Life = released ? 1.4f : 1f,
            Punch = tier.size * (released ? 1.5f : 1f),
            Tilt = (float)(_random.NextDouble() * 60.0 - 30.0),
            Amount = amount,
            Lines = 1,
            Longest = text.Length,
            Color = tier.color,
            Text = text,
        };
    }

    private void Update()
    {
        for (int i = 0; i < _pool.Length; i++)
        {
            if (!_pool[i].Used) continue;
            _pool[i].Age += Time.deltaTime;
            if (_pool[i].Age >= _pool[i].Life) _pool[i].Used = false;
        }
    }

    private void OnGUI()
    {
        Camera cam = Camera.main;
        if (cam == null) return;
        _style ??= new GUIStyle { alignment = TextAnchor.MiddleCenter };
        for (int i = 0; i < _pool.Length; i++)
        {
            ref Number n = ref _pool[i];
            if (!n.Used) continue;
            Vector3 screen = cam.WorldToScreenPoint(n.Origin + n.Drift * n.Age);
            if (screen.z <= 0f) continue;
            float t = n.Age / n.Life;
            // The number pops at full punch and settles to its size over the first fifth of its life.
            float pop = Mathf.Lerp(n.Punch * 1.4f, n.Punch, Mathf.Clamp01(t * 5f));
            int fontSize = Mathf.Max(1, Mathf.RoundToInt(24f * pop));
            float w = n.Longest * fontSize * 0.6f + 8f;
            float h = n.Lines * fontSize * 1.2f;
            float x = screen.x + n.Tilt * t - w * 0.5f;
            float y = Screen.height - screen.y - h * 0.5f;
            _style.fontSize = fontSize;
            _style.normal.textColor = new Color(n.Color.r, n.Color.g, n.Color.b, n.Color.a * (1f - t));
            GUI.Label(new Rect(x, y, w, h), n.Text, _style);
        }
    }

    private struct Number
    {
        public bool Used;
        public Vector3 Origin;
        public Vector3 Drift;
        public float Age;
        public float Life;
        public float Punch;
        public float Tilt;
        public int Amount;
        public int Lines;
        public int Longest;
        public Color Color;
        public string Text;
    }
}

internal static class DamageTier
{
    public static void Apply(int amount, float displayScale, out Color color, out float sizeScale)
    {
        // Capped from displayScale about 0.49 up: 1 gives 0.2118 and scale 0.944; 0.4 gives 0.172
        // and scale 1.163.
        float spriteSize = Mathf.Min(0.43f * displayScale, 0.2118f);
        sizeScale = 1f / (5f * spriteSize);
        color = new Color(1f, 0.25f, 0.25f, 1f);
    }
}
