using System.Linq;
using Midenor.MatchFlow.Types;
using Midenor.Modding;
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
			player = new GameObject("P").AddComponent<MidenorPlayer>();
			player.IsOwner = true;
			controller = player.gameObject.AddComponent<MidenorCharacterController>();
			controller.TargetBody = player.transform;
			player.gameObject.AddComponent<CharacterRig>().thirdPersonCameraTarget = player.transform;
			camera = new GameObject("Cam").AddComponent<Camera>();
			camera.transform.localPosition = new Vector3(0f, 1.6f, 0f);
			ModAPI.OnPlayerStartedClient?.Invoke(player);
			player.CurrentMouseLookDelta = 10f;
		}

		Vector3 Frame()
		{
			Host.Frames(1);
			var rotation = controller.TargetBody.rotation;
			controller.UpdateRotation(ref rotation, Time.deltaTime);
			controller.TargetBody.rotation = rotation;
			RenderPipelineManager.Drawn.Clear();
			RenderPipelineManager.RenderFrame();
			return RenderPipelineManager.Drawn.Single(d => d.Camera == camera).Position;
		}

		[Fact]
		public void Camera_draws_over_the_shoulder_and_returns_the_mouse_turns_the_body_and_unload_stops_it()
		{
			StartLocalPlayer();
			Assert.Equal(new Vector3(0.5f, 1.8f, -1.5f), Frame());
			Assert.Equal(new Vector3(0f, 1.6f, 0f), camera.transform.localPosition);
			Assert.Equal(350f, player.transform.eulerAngles.y, 1);

			Host.Unload();
			Assert.Equal(new Vector3(0f, 1.6f, 0f), Frame());
			Assert.Equal(350f, player.transform.eulerAngles.y, 1);
		}

		[Fact]
		public void Body_does_not_turn_during_a_melee_reload_lock()
		{
			StartLocalPlayer();
			player.WeaponState = new MidenorMeleeWeaponStateReload();
			player.WeaponStartTime = Time.time;
			player.weaponData.postUseLock = 0.5f;
			Frame();
			Assert.Equal(0f, player.transform.eulerAngles.y, 1);
		}
	}
}
