/*
 * Registers a BepInEx IL2CPP plugin that logs its name and version when loaded and reports success
 * when unloaded. It also declares a static class with two private records. The first groups
 * movement speeds, collider sizes and three vectors with flags. The second groups model, camera
 * and owner-collider values. Each record has a float for the scale last applied.
 */
using UnityEngine;

namespace PioneerSize
{
    /// <summary>
    /// C# requires attribute arguments to be compile-time constants, so the GUID, name and version
    /// below must stay const.
    /// </summary>
    [BepInEx.BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    public class PioneerSizePlugin : BepInEx.Unity.IL2CPP.BasePlugin
    {
        public const string PluginGuid = "com.midenor.pioneersize";
        public const string PluginName = "PioneerSize";
        public const string PluginVersion = "1.0.2";

        public override void Load()
        {
            Log.LogInfo(PluginName + " " + PluginVersion + " loaded");
        }

        public override bool Unload()
        {
            // Returning true tells BepInEx that the plugin unloaded successfully.
            return true;
        }
    }

    internal static class PioneerSizeApply
    {
        private sealed class Body
        {
            public float Walk, Air, AirAccel, Crouch, Sprint, Jump, Dash;
            public float Height, Radius, Step, YOffset;
            public Vector3 Head, Chest, Center;
            public bool HeadLocal, ChestLocal, CenterLocal;
            public float AppliedScale;
            public float AppliedHeight;
            public float AppliedSpeed;
            public bool Logged;
        }

        private sealed class Avatar
        {
            public Vector3 Mesh, First, Third;
            public bool HasMesh, HasFirst, HasThird;
            public float FirstPersonPlayerScale;
            public Vector3 CameraLocal;
            public bool HasCamera, CameraUnderVisual;
            public float OwnerHeight, OwnerRadius;
            public Vector3 OwnerCenter;
            public bool HasOwner, OwnerIsMotor;
            public float AppliedScale;
        }

        public static void OnPlayerStartedClient(MidenorPlayer player) { }
        public static void OnPlayerStoppedClient(MidenorPlayer player) { }

        public static void AfterPlayer(MidenorPlayer __instance)
        {
        }

        public static void AfterController(MidenorCharacterController __instance)
        {
        }

        public static void AfterReset(MidenorCharacterController __instance)
        {
        }

        public static void Pump()
        {
        }

        public static void RestoreAll()
        {
        }
    }
}
