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
