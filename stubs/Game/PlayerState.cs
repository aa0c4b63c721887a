// Stand-in for the game's player state read by the weapon-skin mod (dead, boss, personality, ghost, teleport, hit).
public enum PlayerPersonality { Default, Sayan }

public partial class MidenorPlayer
{
	public bool isDead { get; set; }
	public bool isBoss { get; set; }
	public PlayerPersonality personality { get; set; }
	public bool IsGhostMode { get; set; }
	public bool teleporting { get; set; }
	public bool IsTeleporting() => teleporting;
	public float hitStun { get; set; }
	public float hitInvincibleTime { get; set; }
}
