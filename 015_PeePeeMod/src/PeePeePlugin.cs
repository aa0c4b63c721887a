/*
 * Hooks scene unloading at load so each scene change destroys all streams and puddles but keeps
 * the player registry; Unload removes that hook and empties both.
 */
using System;
using BepInEx;
using BepInEx.Unity.IL2CPP;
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

  public override void Load()
  {
    // Started is static, so a second Load on any instance adds no second handler.
    if (Started) return;
    Started = true;

    SceneUnloaded = (UnityAction<Scene>)new Action<Scene>(ClearScene);
    SceneManager.sceneUnloaded += SceneUnloaded;
  }

  public override bool Unload()
  {
    if (SceneUnloaded != null) SceneManager.sceneUnloaded -= SceneUnloaded;
    SceneUnloaded = null;
    PeeVisual.Clear();
    PeePlayers.Clear();
    Started = false;
    return true;
  }

  static void ClearScene(Scene scene) => PeeVisual.Clear();
}
