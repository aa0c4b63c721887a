/*
 * Declares a BepInEx IL2CPP plugin entry point, a Unity component with a static instance and a
 * family of boss-fight trackers, and a static table of bar styling values. Each tracker derives
 * from the abstract Fight, wraps the object of one boss type, and answers two queries: StillGoing,
 * which says whether the fight continues and hands back a ratio, and IsImmune. BossBarStyle
 * gathers sprite names, colours, timing and layout sizes as constants and static readonly fields.
 */
using BepInEx;
using BepInEx.Unity.IL2CPP;
using UnityEngine;

namespace Midenor.BossHealth
{
    /// <summary>
    /// BepInEx finds and identifies the plugin through this attribute, built from the three
    /// constants below.
    /// </summary>
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    public class BossHealthPlugin : BasePlugin
    {
        /// <summary>
        /// BepInEx keys plugins by this GUID, so changing it makes the plugin a different one to
        /// anything that depends on it.
        /// </summary>
        public const string PluginGuid = "com.midenor.bosshealth";
        public const string PluginName = "Midenor Boss Health";
        public const string PluginVersion = "1.0.0";

        public override void Load() { }
    }

    public class BossHealthDisplay : MonoBehaviour
    {
        public static BossHealthDisplay Instance { get; }

        public static void ClearFights() { }

        private abstract class Fight
        {
            public string Name;

            /// <summary>
            /// Because ratio is an out parameter, every override must assign it before returning
            /// normally.
            /// </summary>
            public abstract bool StillGoing(out float ratio);

            public abstract bool IsImmune();
        }

        /// <summary>
        /// Each sealed subclass takes its boss object in the constructor; TeofanFight takes a brain
        /// object instead.
        /// </summary>
        private sealed class AnaFight : Fight
        {
            public AnaFight(AnaBoss boss) { }

            public override bool StillGoing(out float ratio) => throw null;

            public override bool IsImmune() => throw null;
        }

        private sealed class VesnaFight : Fight
        {
            public VesnaFight(VesnaBoss boss) { }

            public override bool StillGoing(out float ratio) => throw null;

            public override bool IsImmune() => throw null;
        }

        private sealed class MetalskyFight : Fight
        {
            public MetalskyFight(MetalskyBoss boss) { }

            public override bool StillGoing(out float ratio) => throw null;

            public override bool IsImmune() => throw null;
        }

        private sealed class TeofanFight : Fight
        {
            public TeofanFight(TeofanBossBrain brain) { }

            public override bool StillGoing(out float ratio) => throw null;

            public override bool IsImmune() => throw null;
        }
    }

    public static class BossBarStyle
    {
        public const string HealthSpriteName = "";

        public const string DelaySpriteName = "";

        public const string BackgroundSpriteName = "";

        public static readonly Color HealthColor;

        public static readonly Color DelayColor;

        public static readonly Color ImmuneColor;

        public static readonly Color ImmuneDelayColor;

        public static readonly Color BackgroundColor;

        public static readonly Color LabelColor;

        public const float DelaySeconds = 0.6f;

        public const float DelayDrainPerSecond = 0.75f;

        public static readonly Vector2 BarSize;

        public const float TopClearance = 25f;

        public const float TrackPadding = 2f;

        public const float LabelHeight = 26f;

        public const float LabelFontSize = 20f;
    }
}
