// Stand-in for the game's player models, outfit skins, utility/weapons controllers read by the player-skin mod.
using System.Collections.Generic;
using Il2CppInterop.Runtime.InteropTypes.Arrays;
using UnityEngine;

public partial class PlayerSkin : MonoBehaviour
{
	public Il2CppReferenceArray<Material> FPMaterials { get; set; }
	public Il2CppReferenceArray<Material> TPMaterials { get; set; }
}

public partial class UtilityController : MonoBehaviour
{
	public GameObject FPSHolder { get; set; }
}

public partial class MidenorWeapon : MonoBehaviour
{
	public GameObject WeaponModel { get; set; }
	public GameObject LeftHandWeaponModel { get; set; }
	public GameObject PhysicsWeaponModel { get; set; }
	public GameObject PhysicsLeftHandWeaponModel { get; set; }
}

public partial class WeaponsController : MonoBehaviour
{
	public Transform Socket { get; set; }
	public Transform ThrowSocket { get; set; }
	public GameObject PRPObject { get; set; }
	public GameObject BrokenPRPObject { get; set; }
	public GameObject KnifeObject { get; set; }
	public List<MidenorWeapon> AvailableWeapons { get; set; } = new List<MidenorWeapon>();
}

public partial class MidenorPlayer
{
	public Il2CppReferenceArray<PlayerSkin> PlayerSkins { get; set; }
	public Renderer FirstPersonRenderer { get; set; }
	public Renderer ThirdPersonRenderer { get; set; }
	public Renderer ThirdPersonBackpackRenderer { get; set; }
	public GameObject FirstPerson { get; set; }
	public GameObject ThirdPerson { get; set; }
	public MidenorCharacterController MidenorCharacterController { get; set; }
	public UtilityController UtilityController { get; set; }
	public WeaponsController WeaponsController { get; set; }

	/// <summary>Shows the first-person model for the owner and the third-person model for everyone else.</summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void RefreshActiveModels()
	{
		if (FirstPerson != null) FirstPerson.SetActive(IsOwner);
		if (ThirdPerson != null) ThirdPerson.SetActive(!IsOwner);
	}
}

public partial class MidenorCharacterController
{
	public Transform MeshRoot { get; set; }
}
