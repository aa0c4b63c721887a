// Stand-in for the game's boss actors (Ana, Vesna, Metalsky, Teofan's brain) and the client damage report hooked by the damage-number mod.
using UnityEngine;

public partial class AnaBoss : MidenorActor
{
	public float Health = 1000f;
	public float MaxHealth = 1000f;
	public bool Invulnerable;
}

public partial class VesnaBoss : MidenorActor
{
	public float Health = 1000f;
	public float MaxHealth = 1000f;
	public bool Invulnerable;
}

public partial class MetalskyBoss : MidenorActor
{
	public float Health = 1000f;
	public float MaxHealth = 1000f;
	public bool Invulnerable;
}

public partial class TeofanBossBrain : MonoBehaviour
{
	public float Health = 1000f;
	public float MaxHealth = 1000f;
	public bool Invulnerable;
	public bool Dead;
}

public partial class MidenorActor
{
	/// <summary>Raised on the client when this actor is struck; the game shows its own effects here.</summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void ClientOnDamaged(float amount, Vector3 hitPoint, bool crit, float punch)
	{
		LastDamage = amount;
	}

	public float LastDamage;
}
