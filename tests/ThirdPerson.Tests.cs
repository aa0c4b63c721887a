/*
 * Checks the third-person plug-in on a local player built by Scenarios. Frame runs one frame and
 * returns where the camera stood when the render pipeline drew it. This lets the over-the-shoulder
 * offset be told apart from the camera's resting local position, which must be back at (0, 1.6, 0)
 * afterwards.
 */
using System.Linq;
using Midenor.Host;
using Midenor.MatchFlow.Types;
using Midenor.ThirdPerson;
using Midenor.Types.CharacterSetup;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

namespace Midenor.Tests
{
	public class ThirdPersonTests : HostTest
	{
		MidenorPlayer player;
		MidenorCharacterController controller;
		Camera camera;

		void StartLocalPlayer()
		{
			Host.Load(typeof(ThirdPersonPlugin));
			(player, controller, camera) = Scenarios.ThirdPersonPlayer();
		}

		Vector3 Frame()
		{
			Scenarios.ThirdPersonFrame(Host, controller);
			return RenderPipelineManager.Drawn.Single(d => d.Camera == camera).Position;
		}

		[Fact]
		public void Camera_draws_over_the_shoulder_and_returns_the_mouse_turns_the_body_and_unload_stops_it()
		{
			StartLocalPlayer();
			// (0.5, 1.8, -1.5) is the eye point (0, 1.6, 0) moved 0.5 right, 0.2 up and 1.5 back.
			Assert.Equal(new Vector3(0.5f, 1.8f, -1.5f), Frame());
			Assert.Equal(new Vector3(0f, 1.6f, 0f), camera.transform.localPosition);
			// 350 is a turn of -10 degrees wrapped into 0–360.
			Assert.Equal(350f, player.transform.eulerAngles.y, 1);

			// A boss's motor steps its rotation in the same frame and is left alone.
			var boss = new GameObject("Ana").AddComponent<AnaBoss>();
			boss.CurrentMouseLookDelta = 10f;
			var bossController = boss.gameObject.AddComponent<MidenorCharacterController>();
			bossController.TargetBody = boss.transform;
			boss.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
			var bossRotation = boss.transform.rotation;
			bossController.UpdateRotation(ref bossRotation, Time.deltaTime);
			Assert.Equal(90f, bossRotation.eulerAngles.y, 1);

			Host.Unload();
			// After Unload, the camera draws at the eye point and the body keeps its last yaw.
			Assert.Equal(new Vector3(0f, 1.6f, 0f), Frame());
			Assert.Equal(350f, player.transform.eulerAngles.y, 1);
		}

		[Fact]
		public void A_camera_drawn_before_the_target_exists_is_offset_from_where_it_stands_once_the_target_is_there()
		{
			StartLocalPlayer();
			var rig = player.GetComponent<CharacterRig>();
			var target = rig.thirdPersonCameraTarget;
			rig.thirdPersonCameraTarget = null;
			// With no target, the camera draws at the eye point instead of an offset.
			Assert.Equal(new Vector3(0f, 1.6f, 0f), Frame());
			rig.thirdPersonCameraTarget = target;
			Assert.Equal(new Vector3(0.5f, 1.8f, -1.5f), Frame());
			Assert.Equal(new Vector3(0f, 1.6f, 0f), camera.transform.localPosition);
		}

		[Fact]
		public void Body_does_not_turn_during_a_melee_reload_lock()
		{
			StartLocalPlayer();
			player.WeaponState = new MidenorMeleeWeaponStateReload();
			// The weapon starts this frame with a 0.5 s post-use lock, so the frame falls inside
			// it and the yaw stays at 0.
			player.WeaponStartTime = Time.time;
			player.weaponData.postUseLock = 0.5f;
			Frame();
			Assert.Equal(0f, player.transform.eulerAngles.y, 1);
		}
	}
}
