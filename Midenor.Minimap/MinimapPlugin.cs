/*
 * Keeps one persistent minimap object alive while a game client runs and tracks the locally owned
 * player for it. Load binds the settings, registers the display component with IL2CPP, wraps the
 * managed handlers as IL2CPP delegates and subscribes them to the ModAPI events. Client stop and
 * Unload destroy the display and clear the tracked player.
 */
using System;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using BepInEx.Unity.IL2CPP;
using Il2CppInterop.Runtime.Injection;
using Midenor.Modding;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Midenor.Minimap;

[BepInPlugin(PluginGuid, PluginName, PluginVersion)]
public class MinimapPlugin : BasePlugin
{
    public const string PluginGuid = "com.midenor.minimap";
    public const string PluginName = "Midenor Minimap";
    public const string PluginVersion = "1.0.0";

    internal static ManualLogSource? LogSource;
    internal static ConfigEntry<bool> Enabled = null!;
    internal static ConfigEntry<float> Size = null!;
    internal static ConfigEntry<float> ViewRadius = null!;
    internal static ConfigEntry<float> Gap = null!;
    internal static ConfigEntry<bool> ShowMarkers = null!;
    internal static ConfigEntry<float> MarkerSize = null!;
    internal static MidenorPlayer? LocalPlayer;

    /// <summary>
    /// The wrapped delegates are kept so Unload can remove the same instances that Load subscribed.
    /// </summary>
    private static Il2CppSystem.Action? _onClientStarted;
    private static Il2CppSystem.Action? _onClientStopped;
    private static Il2CppSystem.Action<MidenorPlayer>? _onPlayerStarted;
    private static Il2CppSystem.Action<MidenorPlayer>? _onPlayerStopped;

    public override void Load()
    {
        LogSource = Log;
        Enabled = Config.Bind("Minimap", "Enabled", true,
            "Show the minimap under the clock.");
        // BepInEx clamps values outside the acceptable range, so a stored Size of 600 is read as
        // 512.
        Size = Config.Bind("Minimap", "Size", 256f,
            new ConfigDescription(
                "Width and height of the minimap, in the same units as the rest of the HUD.",
                new AcceptableValueRange<float>(96f, 512f)));
        ViewRadius = Config.Bind("Minimap", "ViewRadius", 100f,
            new ConfigDescription(
                "Meters from the player to the edge of the minimap.",
                new AcceptableValueRange<float>(25f, 600f)));
        Gap = Config.Bind("Minimap", "Gap", 6f,
            new ConfigDescription(
                "Space between the bottom of the clock and the top of the minimap.",
                new AcceptableValueRange<float>(0f, 80f)));
        ShowMarkers = Config.Bind("Minimap", "ShowMarkers", true,
            "Show the same map icons the full map uses, when they are inside the view.");
        MarkerSize = Config.Bind("Minimap", "MarkerSize", 16f,
            new ConfigDescription(
                "Icon size on the minimap.",
                new AcceptableValueRange<float>(8f, 40f)));

        // This must run before OnClientStarted calls AddComponent<MinimapDisplay>, because IL2CPP
        // can only attach managed component types that were injected into its type system.
        ClassInjector.RegisterTypeInIl2Cpp<MinimapDisplay>();

        // ModAPI events take IL2CPP delegate types, so each managed method is converted first.
        _onClientStarted = ToIl2Cpp(OnClientStarted);
        _onClientStopped = ToIl2Cpp(OnClientStopped);
        _onPlayerStarted = ToIl2Cpp<MidenorPlayer>(OnPlayerStarted);
        _onPlayerStopped = ToIl2Cpp<MidenorPlayer>(OnPlayerStopped);
        ModAPI.OnClientStarted += _onClientStarted;
        ModAPI.OnClientStopped += _onClientStopped;
        ModAPI.OnPlayerStartedClient += _onPlayerStarted;
        ModAPI.OnPlayerStoppedClient += _onPlayerStopped;

        LogSource.LogInfo(
            $"{PluginName} {PluginVersion} loaded. Config: {Config.ConfigFilePath}");
    }

    public override bool Unload()
    {
        ModAPI.OnClientStarted -= _onClientStarted;
        ModAPI.OnClientStopped -= _onClientStopped;
        ModAPI.OnPlayerStartedClient -= _onPlayerStarted;
        ModAPI.OnPlayerStoppedClient -= _onPlayerStopped;
        LocalPlayer = null;
        // The display is only destroyed if it exists, so unloading before any client started does
        // nothing here.
        if (MinimapDisplay.Instance != null)
            Object.Destroy(MinimapDisplay.Instance.gameObject);
        return true;
    }

    private static void OnClientStarted()
    {
        // Prevents a second display if the client-start event fires while one already exists.
        if (MinimapDisplay.Instance != null) return;

        var go = new GameObject("MidenorMinimap");
        // The object survives scene loads and goes away only through OnClientStopped or Unload.
        Object.DontDestroyOnLoad(go);
        go.AddComponent<MinimapDisplay>();
        LogSource!.LogInfo("Minimap display created.");
    }

    private static void OnClientStopped()
    {
        LocalPlayer = null;
        if (MinimapDisplay.Instance != null)
            Object.Destroy(MinimapDisplay.Instance.gameObject);
    }

    private static void OnPlayerStarted(MidenorPlayer player)
    {
        // Players the client does not own are ignored, and a later owned player replaces the
        // earlier one.
        if (player != null && player.IsOwner) LocalPlayer = player;
    }

    private static void OnPlayerStopped(MidenorPlayer player)
    {
        // Clears the reference only when the tracked player stops, so other players stopping leave
        // it unchanged.
        if (LocalPlayer == player) LocalPlayer = null;
    }

    /// <summary>
    /// Returns null until an owned player has started, and again after it or the client stops.
    /// </summary>
    internal static MidenorPlayer? FindLocalPlayer() => LocalPlayer;

    private static Il2CppSystem.Action ToIl2Cpp(System.Action action)
        => Il2CppInterop.Runtime.DelegateSupport.ConvertDelegate<Il2CppSystem.Action>(action);
    private static Il2CppSystem.Action<T> ToIl2Cpp<T>(System.Action<T> action)
        => Il2CppInterop.Runtime.DelegateSupport.ConvertDelegate<Il2CppSystem.Action<T>>(action);
}
