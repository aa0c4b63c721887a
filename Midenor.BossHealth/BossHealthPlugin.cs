/*
 * Hooks a boss health display into a game's mod event API as a BepInEx IL2CPP plugin. Load
 * registers the display component type, wraps the static handlers as IL2CPP delegates and
 * subscribes them. Client start creates one persistent display object and client stop destroys it.
 * Game mode start, status changes and game over toggle the shared ScanEnabled flag, and turning it
 * off through a status change or game over also clears tracked fights.
 */
using BepInEx;
using BepInEx.Unity.IL2CPP;
using BepInEx.Logging;
using Midenor.Modding;
using System;
using UnityEngine;

namespace Midenor.BossHealth;

/// <summary>
/// Fixed bar layout, font and timing values; the colours are Unity RGBA values in the 0 to 1 range.
/// </summary>
public static class BossBarStyle
{
    public const string HealthSpriteName = "";
    public const string DelaySpriteName = "";
    public const string BackgroundSpriteName = "";
    public const float DelaySeconds = 0.6f;
    public const float DelayDrainPerSecond = 0.75f;
    public const float TopClearance = 25f;

    public static readonly Color HealthColor = new(0.86f, 0.10f, 0.10f, 1.00f);
    public static readonly Color DelayColor = new(1.00f, 0.48f, 0.08f, 1.00f);
    public static readonly Color ImmuneColor = new(0.62f, 0.62f, 0.62f, 1.00f);
    public static readonly Color ImmuneDelayColor = new(0.40f, 0.40f, 0.40f, 1.00f);
    /// <summary>
    /// An alpha of 0.80 leaves the backdrop slightly see-through.
    /// </summary>
    public static readonly Color BackgroundColor = new(0.04f, 0.04f, 0.04f, 0.80f);
    public static readonly Color LabelColor = Color.white;
    public static readonly Vector2 BarSize = new(392f, 13f);
    public const float TrackPadding = 2f;
    public const float LabelHeight = 26f;
    public const float LabelFontSize = 20f;
}

[BepInPlugin(PluginGuid, PluginName, PluginVersion)]
public class BossHealthPlugin : BasePlugin
{
    public const string PluginGuid = "com.midenor.bosshealth";
    public const string PluginName = "Midenor Boss Health";
    public const string PluginVersion = "1.0.0";

    internal static ManualLogSource LogSource;
    /// <summary>
    /// Set by the event handlers below. It becomes true on game mode start or when the lobby opens,
    /// and false on any other status, on game over or on client stop.
    /// </summary>
    internal static bool ScanEnabled;

    public override void Load()
    {
        LogSource = Log;
        // The type must be registered before OnClientStarted calls AddComponent, or the IL2CPP
        // runtime cannot create it.
        Il2CppInterop.Runtime.Injection.ClassInjector.RegisterTypeInIl2Cpp<BossHealthDisplay>();
        _onClientStarted = ToIl2Cpp(OnClientStarted);
        _onClientStopped = ToIl2Cpp(OnClientStopped);
        _onGameModeStarted = ToIl2Cpp<MidenorGameMode>(_ => ScanEnabled = true);
        _onGameStatusChanged = ToIl2Cpp<MidenorGameStatus>(OnGameStatusChanged);
        _onGameOver = ToIl2Cpp(() => { ScanEnabled = false; BossHealthDisplay.ClearFights(); });
        ModAPI.OnClientStarted += _onClientStarted;
        ModAPI.OnClientStopped += _onClientStopped;
        ModAPI.OnGameModeStartedClient += _onGameModeStarted;
        ModAPI.OnGameStatusChanged += _onGameStatusChanged;
        ModAPI.OnGameOver += _onGameOver;
        LogSource.LogInfo($"{PluginName} {PluginVersion} loaded.");
    }

    private static void OnClientStarted()
    {
        // This guard stops a repeated client start from creating a second display.
        if (BossHealthDisplay.Instance != null) return;
        var go = new GameObject("BossHealthDisplay");
        // The display object survives scene loads and is removed only in OnClientStopped.
        UnityEngine.Object.DontDestroyOnLoad(go);
        go.AddComponent<BossHealthDisplay>();
        LogSource.LogInfo("Boss health display created.");
    }

    private static void OnClientStopped()
    {
        ScanEnabled = false;
        if (BossHealthDisplay.Instance != null)
            UnityEngine.Object.Destroy(BossHealthDisplay.Instance.gameObject);
    }

    /// <summary>
    /// The ModAPI events take IL2CPP delegate types, so managed lambdas and methods are converted
    /// before subscribing.
    /// </summary>
    private static Il2CppSystem.Action ToIl2Cpp(Action action) => Il2CppInterop.Runtime.DelegateSupport.ConvertDelegate<Il2CppSystem.Action>(action);
    private static Il2CppSystem.Action<T> ToIl2Cpp<T>(Action<T> action) => Il2CppInterop.Runtime.DelegateSupport.ConvertDelegate<Il2CppSystem.Action<T>>(action);

    /// <summary>
    /// The converted delegates are kept in static fields so the subscribed instances stay
    /// referenced.
    /// </summary>
    private static Il2CppSystem.Action _onClientStarted;
    private static Il2CppSystem.Action _onClientStopped;
    private static Il2CppSystem.Action<MidenorGameMode> _onGameModeStarted;
    private static Il2CppSystem.Action<MidenorGameStatus> _onGameStatusChanged;
    private static Il2CppSystem.Action _onGameOver;

    private static void OnGameStatusChanged(MidenorGameStatus status)
    {
        // Only LOBBY_OPENED enables scanning. Any other status disables it and drops the current
        // fights.
        ScanEnabled = status == MidenorGameStatus.LOBBY_OPENED;
        if (!ScanEnabled) BossHealthDisplay.ClearFights();
    }
}
