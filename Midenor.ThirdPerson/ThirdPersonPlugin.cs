/*
 * Registers a BepInEx plugin that applies its Harmony patches on load and removes them on unload.
 * It also exposes static hooks that forward rendering-camera and body-rotation callbacks to
 * ThirdPersonRig. Unload shuts the rig down before unpatching, so the rig's state is cleared while
 * the hooks are still in place.
 */
using BepInEx;
using BepInEx.Unity.IL2CPP;
using HarmonyLib;
using Midenor.MatchFlow.Types;
using UnityEngine;

namespace Midenor.ThirdPerson;

[BepInPlugin(ThirdPersonPlugin.PluginGuid, ThirdPersonPlugin.PluginName, ThirdPersonPlugin.PluginVersion)]
public class ThirdPersonPlugin : BasePlugin {
	public const string PluginGuid="com.midenor.thirdperson";
	public const string PluginName="Midenor Third Person";
	public const string PluginVersion="1.3.0";

	internal BepInEx.Configuration.ConfigEntry<float> Sensitivity;

	public override void Load()
	{
		MidenorPlugin.DebugLog("ThirdPersonPlugin starting");
		ThirdPersonRig.thirdPersonPlugin=this;
		Sensitivity=Config.Bind("Camera","Sensitivity",1f,"Multiplier for turning the body with mouse look in third person.");
		Il2CppInterop.Runtime.Injection.ClassInjector.RegisterTypeInIl2Cpp<CameraCollisionGuard>();
		Il2CppInterop.Runtime.Injection.ClassInjector.RegisterTypeInIl2Cpp<ThirdPersonPump>();
		AddComponent<ThirdPersonPump>();
		ThirdPersonRig.Follow();
		// Using the plugin GUID as the Harmony id lets Unload's UnpatchSelf remove the patches
		// that PatchAll adds here.
		new Harmony(PluginGuid).PatchAll(typeof(ThirdPersonPatches));
		MidenorPluginLoadRecord.LogLoaded(output=>MidenorPlugin.DebugLog(output),"ThirdPersonPlugin");
	}

	public override bool Unload()
	{
		MidenorPlugin.DebugLog("ThirdPersonPlugin stopping");
		ThirdPersonRig.Unfollow();
		ThirdPersonRig.Shutdown();
		new Harmony(PluginGuid).UnpatchSelf();
		return true;
	}
}

[HarmonyPatch]
public static class ThirdPersonPatches {
	[HarmonyPostfix,HarmonyPatch(typeof(UnityEngine.Rendering.RenderPipelineManager),nameof(UnityEngine.Rendering.RenderPipelineManager.BeginCameraRendering))]
	public static void AfterBeginCamera(UnityEngine.Rendering.ScriptableRenderContext context,Camera camera)
	=>ThirdPersonRig.PushView(camera);

	[HarmonyPostfix,HarmonyPatch(typeof(UnityEngine.Rendering.RenderPipelineManager),nameof(UnityEngine.Rendering.RenderPipelineManager.EndCameraRendering))]
	public static void AfterEndCamera(UnityEngine.Rendering.ScriptableRenderContext context,Camera camera)
	=>ThirdPersonRig.PopView(camera);

	[HarmonyPrefix,HarmonyPatch(typeof(MidenorCharacterController),nameof(MidenorCharacterController.UpdateRotation))]
	public static void BeforeBodyRotation(MidenorCharacterController __instance,ref Quaternion currentRotation)
	=>ThirdPersonRig.RememberBody(__instance,currentRotation);

	[HarmonyPostfix,HarmonyPatch(typeof(MidenorCharacterController),nameof(MidenorCharacterController.UpdateRotation))]
	public static void AfterBodyRotation(MidenorCharacterController __instance,ref Quaternion currentRotation,float deltaTime)
	=>ThirdPersonRig.HoldBodyFacing(__instance,ref currentRotation,deltaTime);
}
