/*
 * Declares a BepInEx IL2CPP plugin entry point, a Unity component with a static instance and a
 * family of boss-fight trackers, and a static table of bar styling values. Each tracker derives
 * from the abstract Fight, wraps the object of one boss type, and answers two queries: StillGoing,
 * which says whether the fight continues and hands back a ratio, and IsImmune. BossBarStyle
 * gathers sprite names, colours, timing and layout sizes as constants and static readonly fields.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Midenor.BossHealth
{
    /// <summary>
    /// Keeps a static list of boss fights: Update finds new ones, refreshes each fight's health
    /// ratio and its trailing delay value, and drops finished ones; OnGUI then draws one labelled
    /// bar per fight, stacked downward from the top of the screen.
    /// </summary>
    public class BossHealthDisplay : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so with more than one component the one that woke last is the Instance.
        /// </summary>
        public static BossHealthDisplay Instance { get; private set; }

        /// <summary>
        /// Static, so the tracked fights are shared by all instances of the component; Track keeps
        /// at most one Fight per source object.
        /// </summary>
        private static readonly List<Fight> _fights = new();
        private static Texture2D _white;
        private GUIStyle _labelStyle;

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Fights that are still going are added back by the next Scan if scanning is on.
        /// </summary>
        public static void ClearFights() => _fights.Clear();

        private void Update()
        {
            if (BossHealthPlugin.ScanEnabled) Scan();
            // Walks backward so that RemoveAt does not shift fights that have not been visited
            // yet.
            for (int i = _fights.Count - 1; i >= 0; i--)
            {
                Fight fight = _fights[i];
                if (!fight.StillGoing(out float ratio)) { _fights.RemoveAt(i); continue; }
                // Any drop in health restarts the hold timer, so the delay segment stays still for
                // DelaySeconds after each hit before it starts shrinking.
                if (ratio < fight.Ratio) fight.Wait = BossBarStyle.DelaySeconds;
                fight.Ratio = ratio;
                // Once the hold runs out, Delay falls by DelayDrainPerSecond × deltaTime each
                // frame and stops at the current ratio; e.g. with Delay 0.8 and ratio 0.5, it
                // shrinks every frame until it reaches 0.5.
                if (fight.Wait > 0f) fight.Wait -= Time.deltaTime;
                else fight.Delay = Mathf.Max(ratio, fight.Delay - BossBarStyle.DelayDrainPerSecond * Time.deltaTime);
                // Healing can push the ratio above Delay, so Delay is raised to match and never
                // sits below the health segment.
                if (fight.Delay < ratio) fight.Delay = ratio;
            }
        }

        private static void Scan()
        {
            // The factory lambdas build a Fight only when Track finds no existing fight for that
            // object.
            foreach (AnaBoss boss in FindObjectsOfType<AnaBoss>()) Track(boss, () => new AnaFight(boss));
            foreach (VesnaBoss boss in FindObjectsOfType<VesnaBoss>()) Track(boss, () => new VesnaFight(boss));
            foreach (MetalskyBoss boss in FindObjectsOfType<MetalskyBoss>()) Track(boss, () => new MetalskyFight(boss));
            foreach (TeofanBossBrain brain in FindObjectsOfType<TeofanBossBrain>()) Track(brain, () => new TeofanFight(brain));
        }

        private static void Track(Object source, System.Func<Fight> create)
        {
            // Linear search comparing each fight's Source with the scanned object.
            foreach (Fight f in _fights) if (f.Source == source) return;
            Fight fight = create();
            fight.Source = source;
            // A new fight starts with Ratio and Delay equal, so no trailing segment shows at
            // first; a fight that is already over is never added.
            if (fight.StillGoing(out float ratio)) { fight.Ratio = fight.Delay = ratio; _fights.Add(fight); }
        }

        private void OnGUI()
        {
            if (_fights.Count == 0) return;
            if (_white == null) _white = Texture2D.whiteTexture;
            // The style is built once and reused, but the colour is set again on every call.
            _labelStyle ??= new GUIStyle { fontSize = (int)BossBarStyle.LabelFontSize, alignment = TextAnchor.MiddleCenter };
            _labelStyle.normal.textColor = BossBarStyle.LabelColor;
            Vector2 size = BossBarStyle.BarSize;
            float pad = BossBarStyle.TrackPadding;
            // Centres the bar, e.g. a 1920-pixel-wide screen and a 600-pixel bar give x = 660.
            float x = (Screen.width - size.x) * 0.5f;
            float y = BossBarStyle.TopClearance;
            // The original GUI tint is saved here and put back after the loop.
            Color old = GUI.color;
            foreach (Fight fight in _fights)
            {
                bool immune = fight.IsImmune();
                GUI.color = BossBarStyle.LabelColor;
                GUI.Label(new Rect(x, y, size.x, BossBarStyle.LabelHeight), fight.Name, _labelStyle);
                y += BossBarStyle.LabelHeight;
                GUI.color = BossBarStyle.BackgroundColor;
                // The background extends pad pixels past the bar on every side.
                GUI.DrawTexture(new Rect(x - pad, y - pad, size.x + pad * 2f, size.y + pad * 2f), _white);
                GUI.color = immune ? BossBarStyle.ImmuneDelayColor : BossBarStyle.DelayColor;
                // The delay bar is drawn first and the health bar over it, so only the part
                // between Ratio and Delay shows the delay colour.
                GUI.DrawTexture(new Rect(x, y, size.x * fight.Delay, size.y), _white);
                GUI.color = immune ? BossBarStyle.ImmuneColor : BossBarStyle.HealthColor;
                GUI.DrawTexture(new Rect(x, y, size.x * fight.Ratio, size.y), _white);
                // Moves down by the bar, the padding above and below it, and one more pad as a
                // gap.
                y += size.y + pad * 2f + pad;
            }
            GUI.color = old;
        }

        private abstract class Fight
        {
            public string Name;
            public Object Source;
            public float Ratio = 1f;
            public float Delay = 1f;
            /// <summary>
            /// Seconds left before Delay starts draining; zero at first.
            /// </summary>
            public float Wait;

            /// <summary>
            /// Because ratio is an out parameter, every override must assign it before returning
            /// normally.
            /// </summary>
            public abstract bool StillGoing(out float ratio);

            public abstract bool IsImmune();

            /// <summary>
            /// A maxHealth of zero or below gives 0; other results are clamped, e.g. 150/100 gives
            /// 1.
            /// </summary>
            protected static float RatioOf(float health, float maxHealth) => maxHealth > 0f ? Mathf.Clamp01(health / maxHealth) : 0f;
        }

        /// <summary>
        /// Each sealed subclass takes its boss object in the constructor; TeofanFight takes a brain
        /// object instead.
        /// </summary>
        private sealed class AnaFight : Fight
        {
            private readonly AnaBoss _boss;

            public AnaFight(AnaBoss boss) { _boss = boss; Name = "Ana"; }

            public override bool StillGoing(out float ratio)
            {
                // A destroyed boss compares equal to null in Unity, so it gives ratio 0 and false,
                // and Update then removes the fight.
                ratio = _boss != null ? RatioOf(_boss.Health, _boss.MaxHealth) : 0f;
                return _boss != null && _boss.Health > 0f;
            }

            public override bool IsImmune() => _boss != null && _boss.Invulnerable;
        }

        private sealed class VesnaFight : Fight
        {
            private readonly VesnaBoss _boss;

            public VesnaFight(VesnaBoss boss) { _boss = boss; Name = "Vesna"; }

            public override bool StillGoing(out float ratio)
            {
                ratio = _boss != null ? RatioOf(_boss.Health, _boss.MaxHealth) : 0f;
                return _boss != null && _boss.Health > 0f;
            }

            public override bool IsImmune() => _boss != null && _boss.Invulnerable;
        }

        private sealed class MetalskyFight : Fight
        {
            private readonly MetalskyBoss _boss;

            public MetalskyFight(MetalskyBoss boss) { _boss = boss; Name = "Metalsky"; }

            public override bool StillGoing(out float ratio)
            {
                ratio = _boss != null ? RatioOf(_boss.Health, _boss.MaxHealth) : 0f;
                return _boss != null && _boss.Health > 0f;
            }

            public override bool IsImmune() => _boss != null && _boss.Invulnerable;
        }

        private sealed class TeofanFight : Fight
        {
            private readonly TeofanBossBrain _brain;

            public TeofanFight(TeofanBossBrain brain) { _brain = brain; Name = "Teofan"; }

            public override bool StillGoing(out float ratio)
            {
                ratio = _brain != null ? RatioOf(_brain.Health, _brain.MaxHealth) : 0f;
                // Also ends on the Dead flag, even while Health is still positive.
                return _brain != null && !_brain.Dead && _brain.Health > 0f;
            }

            public override bool IsImmune() => _brain != null && _brain.Invulnerable;
        }
    }
}
