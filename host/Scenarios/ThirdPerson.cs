using System;
using System.Linq;
using Midenor.MatchFlow.Types;
using Midenor.Modding;
using Midenor.ThirdPerson;
using Midenor.Types.CharacterSetup;
using UnityEngine;
using UnityEngine.Rendering;

namespace Midenor.Host
{
	public static partial class Scenarios
	{
		/// <summary>The local player starts; two frames render over the shoulder while the mouse turns the body;
		/// a melee reload holds the turn; after the plug-in unloads the camera draws where it stands.</summary>
		public static void ThirdPerson(GameHost host)
		{
			ModAPI.OnClientStarted?.Invoke();
			var (player, controller, camera) = ThirdPersonPlayer();
			for (int frame = 1; frame <= 2; frame++)
			{
				ThirdPersonFrame(host, controller);
				Console.WriteLine($"[ThirdPerson] frame {frame}: camera drawn at {DrawnAt(camera)}, back at {camera.transform.localPosition} after; body yaw {player.transform.eulerAngles.y:0.0}");
			}
			player.WeaponState = new MidenorMeleeWeaponStateReload();
			player.WeaponStartTime = Time.time;
			player.weaponData.postUseLock = 0.5f;
			ThirdPersonFrame(host, controller);
			Console.WriteLine($"[ThirdPerson] during a melee reload lock: body yaw {player.transform.eulerAngles.y:0.0}");

			host.Plugin<ThirdPersonPlugin>()?.Unload();
			ThirdPersonFrame(host, controller);
			Console.WriteLine($"[ThirdPerson] after unload: camera drawn at {DrawnAt(camera)}");
		}

		/// <summary>The local player starts with its motor, rig and camera (eyes at 1.6 m), the mouse turning it 10 degrees a frame.</summary>
		public static (MidenorPlayer, MidenorCharacterController, Camera) ThirdPersonPlayer()
		{
			var player = new GameObject("ThirdPersonPioneer").AddComponent<MidenorPlayer>();
			player.IsOwner = true;
			var controller = player.gameObject.AddComponent<MidenorCharacterController>();
			controller.TargetBody = player.transform;
			var rig = player.gameObject.AddComponent<CharacterRig>();
			rig.thirdPersonCameraTarget = new GameObject("ThirdPersonTarget").transform;
			rig.thirdPersonCameraTarget.SetParent(player.transform, false);
			var camera = new GameObject("PlayerCamera").AddComponent<Camera>();
			camera.transform.localPosition = new Vector3(0f, 1.6f, 0f);
			ModAPI.OnPlayerStartedClient?.Invoke(player);
			player.CurrentMouseLookDelta = 10f;
			return (player, controller, camera);
		}

		/// <summary>One game frame: the frame loop, the motor's rotation step on the body, then rendering.</summary>
		public static void ThirdPersonFrame(GameHost host, MidenorCharacterController controller)
		{
			host.Frames(1);
			var rotation = controller.TargetBody.rotation;
			controller.UpdateRotation(ref rotation, Time.deltaTime);
			controller.TargetBody.rotation = rotation;
			RenderPipelineManager.Drawn.Clear();
			RenderPipelineManager.RenderFrame();
		}

		static Vector3 DrawnAt(Camera camera) => RenderPipelineManager.Drawn.Last(d => d.Camera == camera).Position;
	}
}
