/*
 * Hooks scene unloading at load so each scene change destroys all streams and puddles but keeps
 * the player registry; Unload removes that hook and empties both.
 * PeeInput remembers players as they start and forgets them as they stop; each frame it shows and
 * sends the local player's stream while the mod's key is held, hides it and sends the off state on
 * release, and ticks the visuals.
 */
using System;
using BepInEx;
using BepInEx.Unity.IL2CPP;
using HarmonyLib;
using Il2CppInterop.Runtime.Injection;
using Midenor.Modding;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace PeePeeMod;

[BepInPlugin(PluginGuid, PluginName, PluginVersion)]
public class PeePeePlugin : BasePlugin
{
  public const string PluginGuid = "com.midenor.peepeemod";
  public const string PluginName = "PeePeeMod";
  public const string PluginVersion = "1.0.0";

  static bool Started;
  static UnityAction<Scene> SceneUnloaded;
  static PeeInput Pump;

  public override void Load()
  {
    // Started is static, so a second Load on any instance adds no second handler.
    if (Started) return;
    Started = true;

    SceneUnloaded = new Action<Scene>(ClearScene);
    SceneManager.sceneUnloaded += SceneUnloaded;
    ModAPI.OnPlayerStartedClient += PeeInput.Started;
    ModAPI.OnPlayerStoppedClient += PeeInput.Stopped;
    ClassInjector.RegisterTypeInIl2Cpp<PeeInput>();
    Pump = AddComponent<PeeInput>();
    new Harmony(PluginGuid).PatchAll(typeof(PeeNet));
  }

  public override bool Unload()
  {
    if (SceneUnloaded != null) SceneManager.sceneUnloaded -= SceneUnloaded;
    SceneUnloaded = null;
    ModAPI.OnPlayerStartedClient -= PeeInput.Started;
    ModAPI.OnPlayerStoppedClient -= PeeInput.Stopped;
    if (Pump != null) UnityEngine.Object.Destroy(Pump);
    new Harmony(PluginGuid).UnpatchSelf();
    PeeVisual.Clear();
    PeePlayers.Clear();
    Started = false;
    return true;
  }

  static void ClearScene(Scene scene) => PeeVisual.Clear();
}

internal class PeeInput : MonoBehaviour
{
  const KeyCode Hold = KeyCode.P;

  static MidenorPlayer local;
  bool held;

  public PeeInput(IntPtr ptr) : base(ptr) { }
  public PeeInput() { }

  public static void Started(MidenorPlayer player)
  {
    PeePlayers.Remember(player);
    if (player != null && player.IsOwner) local = player;
  }

  public static void Stopped(MidenorPlayer player)
  {
    PeePlayers.Forget(player);
    if (player == local) local = null;
  }

  void Update()
  {
    if (local != null && Input.GetKey(Hold))
    {
      Vector3 aim = PeeVisual.AimOf(local);
      PeeVisual.ShowLocal(local, aim);
      PeeNet.ServerRpc(local, true, aim, false);
      held = true;
    }
    else if (held)
    {
      held = false;
      if (local != null)
      {
        PeeVisual.Hide(local.ObjectId);
        PeeNet.ServerRpc(local, false, Vector3.zero, true);
      }
    }
    PeeVisual.Tick();
  }
}
