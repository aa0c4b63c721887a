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

        /// <summary>
        /// Read on every frame by Pump, so a changed value takes effect without a restart. 1 leaves
        /// sizes unchanged.
        /// </summary>
        internal static BepInEx.Configuration.ConfigEntry<float> Scale;
        internal static BepInEx.Logging.ManualLogSource Logger;
        private static HarmonyLib.Harmony _harmony;

        public override void Load()
        {
            Logger = Log;
            Scale = Config.Bind("General", "Scale", 0.5f, "Size of the local pioneer (1 = normal).");
            Midenor.Modding.ModAPI.OnPlayerStartedClient += PioneerSizeApply.OnPlayerStartedClient;
            Midenor.Modding.ModAPI.OnPlayerStoppedClient += PioneerSizeApply.OnPlayerStoppedClient;
            _harmony = new HarmonyLib.Harmony(PluginGuid);
            // Runs as a postfix after the game's ResetController, so AfterReset sees the values
            // the reset has just written.
            _harmony.Patch(typeof(MidenorCharacterController).GetMethod(nameof(MidenorCharacterController.ResetController)),
                postfix: new HarmonyLib.HarmonyMethod(typeof(PioneerSizeApply), nameof(PioneerSizeApply.AfterReset)));
            AddComponent<PioneerSizePump>();
            Log.LogInfo(PluginName + " " + PluginVersion + " loaded");
        }

        public override bool Unload()
        {
            Midenor.Modding.ModAPI.OnPlayerStartedClient -= PioneerSizeApply.OnPlayerStartedClient;
            Midenor.Modding.ModAPI.OnPlayerStoppedClient -= PioneerSizeApply.OnPlayerStoppedClient;
            // Removes only the patches made under this plugin's id.
            _harmony?.UnpatchAll(PluginGuid);
            // Writes the captured values back at scale 1 before the state is dropped.
            PioneerSizeApply.RestoreAll();
            // Returning true tells BepInEx that the plugin unloaded successfully.
            return true;
        }
    }

    /// <summary>
    /// Calls Pump once per frame so a changed Scale is reapplied to the tracked player.
    /// </summary>
    public class PioneerSizePump : MonoBehaviour
    {
        private void Update() => PioneerSizeApply.Pump();
    }

    /// <summary>
    /// Tracks one owned player at a time. Body and Avatar hold the values captured before scaling,
    /// and each apply writes captured value times scale. Because of this, repeated applies never
    /// compound, and scale 1 restores the captured values.
    /// </summary>
    internal static class PioneerSizeApply
    {
        private static MidenorPlayer _player;
        private static MidenorCharacterController _controller;
        private static Body _body;
        private static Avatar _avatar;

        /// <summary>
        /// Captured controller values, plus the scale last written. AppliedHeight and AppliedSpeed
        /// record the resulting capsule height and walk speed, and Logged limits logging to once
        /// per capture.
        /// </summary>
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

        /// <summary>
        /// Captured model, camera and collider values. The Has flags record which parts existed at
        /// capture, so SetAvatar writes only those parts.
        /// </summary>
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

        public static void OnPlayerStartedClient(MidenorPlayer player) { AfterPlayer(player); }
        /// <summary>
        /// Another player stopping leaves the tracked player scaled.
        /// </summary>
        public static void OnPlayerStoppedClient(MidenorPlayer player) { if (player == _player) RestoreAll(); }

        public static void AfterPlayer(MidenorPlayer __instance)
        {
            // Players owned by other clients are ignored.
            if (__instance == null || !__instance.IsOwner) return;
            // Switching to a different player first restores the old one, so new values are
            // captured from an unscaled player.
            if (_player != __instance) RestoreAll();
            _player = __instance;
            var controller = __instance.GetComponent<MidenorCharacterController>();
            if (controller != null) AfterController(controller);
            ApplyAvatar(PioneerSizePlugin.Scale.Value);
        }

        public static void AfterController(MidenorCharacterController __instance)
        {
            // Only a controller on the tracked player's own GameObject is scaled.
            if (_player == null || __instance.gameObject != _player.gameObject) return;
            // A different controller discards the old Body, so values are captured from this
            // controller rather than reused.
            if (_controller != __instance) { _controller = __instance; _body = null; }
            ApplyBody(PioneerSizePlugin.Scale.Value);
        }

        /// <summary>
        /// Harmony passes the reset controller as __instance. Resets of any untracked controller
        /// are ignored.
        /// </summary>
        public static void AfterReset(MidenorCharacterController __instance)
        {
            // A reset puts the game's own values back, so they are captured again and rescaled.
            if (__instance != _controller) return;
            _body = null;
            ApplyBody(PioneerSizePlugin.Scale.Value);
        }

        public static void Pump()
        {
            // A destroyed player also equals null under Unity's overloaded ==, so the state is
            // dropped without restoring objects that are gone.
            if (_player == null) { _player = null; _controller = null; _body = null; _avatar = null; return; }
            float scale = PioneerSizePlugin.Scale.Value;
            // An exact comparison means any change to Scale triggers one reapply, and an unchanged
            // Scale does nothing.
            if (_controller != null && (_body == null || _body.AppliedScale != scale)) ApplyBody(scale);
            if (_avatar == null || _avatar.AppliedScale != scale) ApplyAvatar(scale);
        }

        public static void RestoreAll()
        {
            if (_controller != null && _body != null)
            {
                SetBody(_controller, _body, 1f);
            }
            if (_player != null && _avatar != null)
                SetAvatar(_player, _avatar, 1f);
            _player = null;
            _controller = null;
            _body = null;
            _avatar = null;
        }

        /// <summary>
        /// The first call captures the controller's current values. For example, walkSpeed 5 at
        /// scale 0.5 becomes 2.5, and a later scale of 2 gives 10, since the stored 5 is multiplied
        /// each time.
        /// </summary>
        private static void ApplyBody(float scale)
        {
            var c = _controller;
            if (c == null) return;
            // Capture happens only while _body is null, so the values must still be unscaled then;
            // AfterReset and a controller change clear it for that reason.
            if (_body == null)
                _body = new Body
                {
                    Walk = c.walkSpeed, Air = c.airSpeed, AirAccel = c.airAcceleration, Crouch = c.crouchSpeed, Sprint = c.sprintSpeed, Jump = c.jumpSpeed, Dash = c.dashSpeed,
                    Height = c.capsuleHeight, Radius = c.capsuleRadius, Step = c.stepOffset, YOffset = c.capsuleYOffset,
                    Head = c.headPoint, Chest = c.chestPoint, Center = c.centerPoint
                };
            else if (_body.AppliedScale == scale) return;
            SetBody(c, _body, scale);
            _body.AppliedScale = scale;
            // Read back from the controller after it has been written.
            _body.AppliedHeight = c.capsuleHeight;
            _body.AppliedSpeed = c.walkSpeed;
            // Logged lives in Body, so a new capture after a reset or controller change logs
            // again.
            if (!_body.Logged) PioneerSizePlugin.Logger?.LogInfo($"Pioneer scaled by {scale}: height {c.capsuleHeight}, walk {c.walkSpeed}");
            _body.Logged = true;
        }

        private static void SetBody(MidenorCharacterController c, Body b, float scale)
        {
            c.walkSpeed = b.Walk * scale;
            c.airSpeed = b.Air * scale;
            c.airAcceleration = b.AirAccel * scale;
            c.crouchSpeed = b.Crouch * scale;
            c.sprintSpeed = b.Sprint * scale;
            c.jumpSpeed = b.Jump * scale;
            c.dashSpeed = b.Dash * scale;
            c.capsuleHeight = b.Height * scale;
            c.capsuleRadius = b.Radius * scale;
            c.stepOffset = b.Step * scale;
            c.capsuleYOffset = b.YOffset * scale;
            // The head, chest and centre points are scaled as vectors, so they move toward or away
            // from the controller's origin.
            c.headPoint = b.Head * scale;
            c.chestPoint = b.Chest * scale;
            c.centerPoint = b.Center * scale;
        }

        private static void SetAvatar(MidenorPlayer p, Avatar a, float scale)
        {
            if (a.HasMesh) p.model.localScale = a.Mesh * scale;
            // Camera positions scale with the body, so the view height follows the new size.
            if (a.HasFirst) p.firstPersonCamera.localPosition = a.First * scale;
            if (a.HasThird) p.thirdPersonCamera.localPosition = a.Third * scale;
            // The collider is looked up on each call, and it is skipped if it is missing now or
            // was missing at capture.
            var owner = p.GetComponent<CapsuleCollider>();
            if (!a.HasOwner || owner == null) return;
            owner.height = a.OwnerHeight * scale;
            owner.radius = a.OwnerRadius * scale;
            owner.center = a.OwnerCenter * scale;
        }

        private static void ApplyAvatar(float scale)
        {
            if (_player == null) return;
            // Captured once per tracked player. Missing parts get placeholder values with their
            // flag set to false.
            if (_avatar == null)
            {
                var p = _player;
                var owner = p.GetComponent<CapsuleCollider>();
                _avatar = new Avatar
                {
                    HasMesh = p.model != null, Mesh = p.model != null ? p.model.localScale : Vector3.one,
                    HasFirst = p.firstPersonCamera != null, First = p.firstPersonCamera != null ? p.firstPersonCamera.localPosition : Vector3.zero,
                    HasThird = p.thirdPersonCamera != null, Third = p.thirdPersonCamera != null ? p.thirdPersonCamera.localPosition : Vector3.zero,
                    HasOwner = owner != null
                };
                if (owner != null) { _avatar.OwnerHeight = owner.height; _avatar.OwnerRadius = owner.radius; _avatar.OwnerCenter = owner.center; }
            }
            SetAvatar(_player, _avatar, scale);
            // Stored so Pump skips reapplying until Scale changes.
            _avatar.AppliedScale = scale;
        }
    }
}
