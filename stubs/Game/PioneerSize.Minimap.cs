// Stand-in for the game's MidenorCharacterController (the pioneer's movement motor) and its speed/capsule values.
using UnityEngine;

public partial class MidenorCharacterController : MonoBehaviour
{
	public float walkSpeed { get; set; } = 5f;
	public float sprintSpeed { get; set; } = 8f;
	public float jumpSpeed { get; set; } = 6f;
	public float capsuleHeight { get; set; } = 2f;
	public float capsuleRadius { get; set; } = 0.5f;

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void ResetController() { }
}
