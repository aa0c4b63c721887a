// Stand-in for the game's look and weapon state on actors, the character controller's rotation step, the melee weapon states and the player's character rig, used by the third-person mod.
using System.Runtime.CompilerServices;
using UnityEngine;

public partial class MidenorPlayer
{
	public bool IsLocal => IsOwner;
}

public partial class MidenorActor
{
	public float LookMouseSensitivity { get; set; } = 1f;
	/// <summary>Horizontal mouse-look delta of this frame; the host sets it as the game's input would.</summary>
	public float CurrentMouseLookDelta { get; set; }
	public float LookDeltaHoldMult { get; set; } = 1f;
	public Midenor.MatchFlow.Types.MidenorWeaponState WeaponState { get; set; }
	public float WeaponStartTime { get; set; }
	public Midenor.MatchFlow.Types.MidenorWeaponData weaponData { get; set; } = new Midenor.MatchFlow.Types.MidenorWeaponData();
}

public partial class MidenorCharacterController
{
	public static float mouseLookSensitivityModifierRate = 60f;
	public MidenorActor Actor => GetComponentInParent<MidenorActor>();
	public Transform TargetBody { get; set; }
	public float MouseLookCurrentY { get; set; }

	/// <summary>The motor's rotation step: the motor hands in the body rotation and applies what comes back.</summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void UpdateRotation(ref Quaternion currentRotation, float deltaTime) { }

	/// <summary>Keeps the body upright about <paramref name="up"/>: the rotation's forward is flattened onto the plane of up.</summary>
	public static void ClampLookPitch(Vector3 up, float mouseLookCurrentY, Quaternion rotation, out Quaternion result)
	{
		var forward = rotation * Vector3.forward;
		forward = forward - up * Vector3.Dot(forward, up);
		result = forward.sqrMagnitude > 0f ? Quaternion.LookRotation(forward, up) : rotation;
	}
}

namespace Midenor.MatchFlow.Types
{
	public partial class MidenorWeaponState { }
	public partial class MidenorMeleeWeaponStateReload : MidenorWeaponState { }
	public partial class MidenorMeleeWeaponStateHolster : MidenorWeaponState { }
	public partial class MidenorMeleeWeaponStateInteract : MidenorWeaponState { }
	public partial class MidenorMeleeWeaponStateThrow : MidenorWeaponState { }

	public partial class MidenorWeaponData
	{
		public float postUseLock;
	}
}

namespace Midenor.Types.CharacterSetup
{
	public partial class CharacterRig : MonoBehaviour
	{
		public Transform firstPersonCameraTarget;
		public Transform thirdPersonCameraTarget;
		public bool isFirstPerson;
		public float BodyHeadTrackStrength { get; set; } = 1f;
	}
}
