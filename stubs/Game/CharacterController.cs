// Stand-in for the game's MidenorCharacterController (the pioneer's movement motor: speeds, capsule, body points)
// and the pioneer's model, camera mounts and owner collider.
using UnityEngine;

public partial class MidenorCharacterController : MonoBehaviour
{
	public float walkSpeed { get; set; } = 5f;
	public float airSpeed { get; set; } = 4f;
	public float airAcceleration { get; set; } = 10f;
	public float crouchSpeed { get; set; } = 2.5f;
	public float sprintSpeed { get; set; } = 8f;
	public float jumpSpeed { get; set; } = 6f;
	public float dashSpeed { get; set; } = 12f;
	public float capsuleHeight { get; set; } = 2f;
	public float capsuleRadius { get; set; } = 0.5f;
	public float stepOffset { get; set; } = 0.3f;
	public float capsuleYOffset { get; set; } = 1f;
	public Vector3 headPoint { get; set; } = new Vector3(0f, 1.7f, 0f);
	public Vector3 chestPoint { get; set; } = new Vector3(0f, 1.3f, 0f);
	public Vector3 centerPoint { get; set; } = new Vector3(0f, 1f, 0f);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void ResetController() { }
}

public partial class MidenorPlayer
{
	public Transform model;
	public Transform firstPersonCamera;
	public Transform thirdPersonCamera;
}

namespace UnityEngine
{
	public partial class CapsuleCollider : Component
	{
		public float height = 2f;
		public float radius = 0.5f;
		/// <summary>
		/// Unity gives a capsule collider added to an empty object a center of zero, but this stub
		/// starts it one unit up, at (0, 1, 0).
		/// </summary>
		public Vector3 center = new Vector3(0f, 1f, 0f);
	}
}
