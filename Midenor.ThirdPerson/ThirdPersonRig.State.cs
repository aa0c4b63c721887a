/*
 * The rig's state and settings: rig holds the tracked player, the cameras being rendered with their
 * saved positions, and the body rotation remembered before an update. Follow subscribes the
 * Followers to the game's events; ThirdPersonPump ticks the body and prepares the view each frame.
 */
using System.Collections.Generic;
using Midenor.Modding;
using Midenor.Types.CharacterSetup;
using UnityEngine;

namespace Midenor.ThirdPerson;

internal static partial class ThirdPersonRig {
internal static ThirdPersonPlugin thirdPersonPlugin;
private static readonly ThirdPersonRigState rig=new();
private static readonly Vector3 ShoulderOffset=new(0.5f,0.2f,1.5f);
private const float MaxTurnDegreesParam=30f;

private static CharacterRig PlayerRig=>rig.Player!=null?rig.Player.GetComponentInChildren<CharacterRig>():null;
private static bool IsFirstPerson=>PlayerRig!=null&&PlayerRig.isFirstPerson;
private static MidenorActor ShareCurrentView=>rig.Player;

public static void Follow()
{
	ModAPI.OnClientStarted+=OnClientStarted;
	ModAPI.OnClientStopped+=OnClientStopped;
	ModAPI.OnPlayerStartedClient+=OnPlayerStarted;
	ModAPI.OnPlayerStoppedClient+=OnPlayerStopped;
}
public static void Unfollow()
{
	ModAPI.OnClientStarted-=OnClientStarted;
	ModAPI.OnClientStopped-=OnClientStopped;
	ModAPI.OnPlayerStartedClient-=OnPlayerStarted;
	ModAPI.OnPlayerStoppedClient-=OnPlayerStopped;
}
}

internal sealed class ThirdPersonRigState {
	public bool Active;
	public MidenorPlayer Player;
	public readonly TrackedCameras Cameras=new();
	public readonly List<Vector3> Saved=new();
	public MidenorCharacterController Body;
	public Quaternion Carry;
}

internal sealed class TrackedCameras:List<Camera> {
	public new bool Add(Camera camera)
	{
		if(Contains(camera)) return false;
		base.Add(camera);
		return true;
	}
}

internal class CameraCollisionGuard:MonoBehaviour {
	public ThirdPersonRigState Rig;
	public int Index;
}

internal class ThirdPersonPump:MonoBehaviour {
	private void Update()=>ThirdPersonRig.TickBody();
	private void LateUpdate()=>ThirdPersonRig.PrepareView();
}

internal static class ThirdPersonExtensions {
	public static float Min(this float value,float limit)=>System.Math.Min(value,limit);
	public static float Max(this float value,float limit)=>System.Math.Max(value,limit);
}
