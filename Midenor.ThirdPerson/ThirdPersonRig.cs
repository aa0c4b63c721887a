/*
 * Drives the over-the-shoulder view for the local player from static state kept in rig. Player
 * lifecycle calls turn the rig on for the local player and off again. PushView saves a camera's
 * local position and shifts it by a shoulder offset turned toward the view target; PopView
 * restores that position and forgets the camera, so Cameras and Saved must stay index-aligned.
 * RememberBody records the body rotation before an update, and HoldBodyFacing adds mouse-look yaw
 * afterwards.
 */
using Midenor.MatchFlow.Types;
using Midenor.Types.CharacterSetup;
using UnityEngine;
using UnityEngine.Rendering;

namespace Midenor.ThirdPerson;

internal static partial class ThirdPersonRig {
#region Followers
public static void OnClientStarted()
{
	rig.Active=false;
}
public static void OnClientStopped()
{
	rig.Active=false;
}

public static void OnPlayerStarted(MidenorPlayer player)
{
	if(player==null) return;
	if(!player.IsLocal) return;
	rig.Active=true;
	rig.Player=player;
}
public static void OnPlayerStopped(MidenorPlayer player)
=>ClearPlayer(player);
#endregion

#region Lifecycle
public static void Shutdown()
{
	rig.Player=null;
	rig.Active=false;
	rig.Cameras.Clear();
	rig.Saved.Clear();
	rig.Body=null;
	rig.Carry=default;
}

public static void TickBody()
{
	ApplyOffsets();
}

public static void RememberBody(MidenorCharacterController controller,Quaternion currentRotation)
{
	var player=controller.Actor.TryCast<MidenorPlayer>();
	// Only the tracked local player in third person is recorded, and the stored controller and
	// rotation then gate HoldBodyFacing.
	if(player==null||player!=rig.Player||!rig.Active||IsFirstPerson) return;
	rig.Body=controller;
	rig.Carry=currentRotation;
	ApplyOffsets();
}

public static void HoldBodyFacing(MidenorCharacterController controller,ref Quaternion currentRotation,float deltaTime)
{
	if(!rig.Active||IsFirstPerson) return;
	// Acting only while the rotation still equals the one RememberBody stored leaves rotations
	// that the game changed itself untouched.
	if(controller!=rig.Body||currentRotation!=rig.Carry) return;
	var shared=ShareCurrentView;
	if(BodySpinFrozen(shared)) return;
	var sensitivityRate=shared.LookMouseSensitivity*sensitivity*MidenorCharacterController.mouseLookSensitivityModifierRate;
	// The mouse delta is limited to plus or minus MaxTurnDegreesParam, then scaled by the game,
	// plugin and controller sensitivity factors.
	var turn=shared.CurrentMouseLookDelta.Min(MaxTurnDegreesParam).Max(-MaxTurnDegreesParam)*sensitivityRate;
	if(turn==0f) return;
	// Because the turn is about Vector3.down, a positive turn yaws left; ClampLookPitch then
	// writes the result back through currentRotation.
	var yaw=currentRotation*Quaternion.AngleAxis(turn*deltaTime,Vector3.down);
	MidenorCharacterController.ClampLookPitch(controller.TargetBody!.up,controller.MouseLookCurrentY,yaw,out currentRotation);
}
#endregion

#region View
public static void PrepareView()
{
	// Saved is rebuilt from every tracked camera in order, which keeps it aligned with Cameras.
	if(rig.Cameras.Count==0) return;
	rig.Saved.Clear();
	foreach(var camera in rig.Cameras) rig.Saved.Add(camera.transform.localPosition);
}

public static void PushView(Camera camera)
{
	// If Add returns false for a camera that is already tracked, the camera is not offset a second
	// time.
	if(!Offsets||PlayerRig==null||!rig.Cameras.Add(camera)) return;
	// The index assumes Saved holds one entry per earlier camera, so the position saved below
	// lands at the same index.
	var index=rig.Cameras.Count-1;
	var target=IsFirstPerson?PlayerRig.firstPersonCameraTarget:PlayerRig.thirdPersonCameraTarget;
	// A camera left without an offset is not tracked either, so no camera stays tracked without a
	// saved position.
	if(target==null){rig.Cameras.RemoveAt(index);return;}
	var body=PlayerRig.transform.InverseTransformDirection(target.forward);
	var normalized=new Vector3(body.x,0f,body.z).normalized;
	// A target looking straight up or down flattens to zero, so it falls back to forward and an
	// angle of 0.
	if(normalized==Vector3.zero) normalized=Vector3.forward;
	var angle=Vector3.Angle(Vector3.forward,normalized);
	rig.Saved.Add(camera.transform.localPosition);
	// Example: a target facing body-right flattens to (1,0,0), giving an angle of 90 and a cross
	// product y of +1, so the offset (x, y, -z) is turned +90 degrees about up.
	camera.transform.localPosition=rig.Saved[index]+Quaternion.AngleAxis(angle*Mathf.Sign(Vector3.Cross(Vector3.forward,normalized).y),Vector3.up)*new Vector3(ShoulderOffset.x,ShoulderOffset.y,-ShoulderOffset.z);
	var go=camera.gameObject;
	if(!go.TryGetComponent<CameraCollisionGuard>(out var guard))
	guard=go.AddComponent<CameraCollisionGuard>();
	guard.Rig=rig;
	guard.Index=index;
}

public static void PopView(Camera camera)
{
	var index=rig.Cameras.IndexOf(camera);
	if(index<0) return;
	var guard=camera.gameObject.GetComponent<CameraCollisionGuard>();
	if(guard!=null) UnityEngine.Component.Destroy(guard);
	if(index>=rig.Saved.Count) return;
	// A disabled camera keeps its shifted position, but both entries are still removed at one
	// index.
	if(camera.enabled) camera.transform.localPosition=rig.Saved[index];
	rig.Saved.RemoveAt(index);
	rig.Cameras.RemoveAt(index);
}
#endregion

#region Helpers
private static float sensitivity=>thirdPersonPlugin!.Sensitivity.Value;
private static bool Offsets=>rig.Active&&!IsFirstPerson;

private static void ClearPlayer(MidenorPlayer player)
{
	// Players that are neither the tracked player nor the actor behind the remembered body are
	// ignored.
	if(player!=rig.Player&&player!=rig.Body?.Actor.Cast<MidenorPlayer>()) return;
	rig.Player=null;
	rig.Active=false;
	rig.Body=null;
	rig.Carry=default;
}

private static void ApplyOffsets()
{
	if(PlayerRig!=null) PlayerRig.BodyHeadTrackStrength=Offsets?0f:1f;
	// The unrotated offset is added to every non-null tracked camera on each call.
	foreach(var camera in rig.Cameras)
	if(camera!=null) camera.transform.localPosition+=new Vector3(ShoulderOffset.x,ShoulderOffset.y,-ShoulderOffset.z);
}

private static bool BodySpinFrozen(MidenorActor shared)
{
	var weapon=shared.WeaponState;
	// Only these four melee states can freeze body turning.
	if(weapon is not (MidenorMeleeWeaponStateReload or MidenorMeleeWeaponStateHolster or MidenorMeleeWeaponStateInteract or MidenorMeleeWeaponStateThrow)) return false;
	var time=Time.time;
	// Example: a start of 10 s, a postUseLock of 0.5 and a multiplier of 2 freeze turning through
	// 11.1 s.
	return time<=shared.WeaponStartTime+shared.weaponData.postUseLock*shared.LookDeltaHoldMult+0.1f;
}
#endregion
}
