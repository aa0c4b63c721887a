/*
 * Registers the mod with BepInEx; loading registers the display component with IL2CPP and patches
 * the damage hook, while unloading tears down the damage-number host, which the display otherwise
 * creates on first use.
 */
using BepInEx;
using BepInEx.Unity.IL2CPP;
using HarmonyLib;

namespace Midenor.DamageNumbers;

[BepInPlugin(PluginGuid, PluginName, PluginVersion)]
public class DamageNumbersPlugin : BasePlugin
{
    /// <summary>
    /// The GUID also tags the display's warning log lines.
    /// </summary>
    public const string PluginGuid = "com.midenor.damagenumbers";
    public const string PluginName = "Midenor Damage Numbers";
    public const string PluginVersion = "1.0.0";

    private Harmony? _harmony;

    public override void Load()
    {
        // The display is added with AddComponent<DamageNumbersDisplay> on the first hit's Ensure,
        // so IL2CPP must know the type first.
        Il2CppInterop.Runtime.Injection.ClassInjector.RegisterTypeInIl2Cpp<DamageNumbersDisplay>();
        _harmony = new Harmony(PluginGuid);
        _harmony.CreateClassProcessor(typeof(DamageNumbersPatches)).Patch();
        Log.LogInfo($"{PluginGuid} {PluginVersion} loaded");
    }

    /// <summary>
    /// Removes the display host so that a later Load creates a fresh one.
    /// </summary>
    public override bool Unload()
    {
        _harmony?.UnpatchSelf();
        DamageNumbersDisplay.DestroyHost();
        Log.LogInfo($"{PluginGuid} unloaded");
        return true;
    }
}
