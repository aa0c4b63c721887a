/*
 * Registers a BepInEx plugin whose Load calls DomRadioPlayer.EnsureController and logs a startup
 * message, and whose Unload calls DomRadioPlayer.TearDown. DomRadioPlayer exposes a static
 * Instance, and GameMusic keeps per-bus records of FMOD buses together with their earlier mute
 * state.
 */
using BepInEx;
using BepInEx.Unity.IL2CPP;
using UnityEngine;

namespace Midenor.DomRadio
{
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    public class DomRadioPlugin : BasePlugin
    {
        /// <summary>
        /// These must be compile-time constants because the BepInPlugin attribute above reads them.
        /// </summary>
        public const string PluginGuid    = "com.midenor.domradio";
        public const string PluginName    = "Midenor Dom Radio";
        public const string PluginVersion = "1.0.0";

        public override void Load()
        {
            DomRadioPlayer.EnsureController();
            Log.LogInfo($"[{PluginName}] v{PluginVersion} active — tap Q to tune.");
        }

        /// <summary>
        /// Returning true tells the loader the unload succeeded.
        /// </summary>
        public override bool Unload()
        {
            DomRadioPlayer.TearDown();
            return true;
        }
    }

    // ---------------------------------------------------------------------
    //  Player singleton
    // ---------------------------------------------------------------------
    public class DomRadioPlayer : MonoBehaviour
    {
        /// <summary>
        /// The private setter means only DomRadioPlayer can assign Instance, while any code can
        /// read it.
        /// </summary>
        public static DomRadioPlayer Instance { get; private set; }
    }

    // ---------------------------------------------------------------------
    //  GameMusic
    // ---------------------------------------------------------------------
    internal static class GameMusic
    {
        // One entry per held bus: the bus itself and whether the game had
        // already muted it before holding.
        private sealed class HeldBus
        {
            public FMOD.Studio.Bus Bus;
            public bool WasMuted;
        }
    }
}
