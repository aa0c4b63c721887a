/*
 * Tests the player-skin plug-in, which replaces outfit textures on a pioneer's renderers with PNGs
 * from a CustomSkins folder beside the plug-in's assembly and restores the originals on unload.
 * Textures are told apart by the red channel of their first pixel: 7 for the built-in look, or the
 * value each PNG was written with. StartPlayer loads the plug-in, builds an owned pioneer with
 * Ranger, Engi and Medic third-person materials and a first-person renderer on the shared asset,
 * then raises OnPlayerStartedClient.
 */
using System;
using System.IO;
using System.Linq;
using Midenor.CustomPlayerSkins;
using Midenor.Host;
using Midenor.Modding;
using UnityEngine;
using Xunit;

namespace Midenor.Tests
{
	public class PlayerSkinsTests : HostTest
	{
		/// <summary>
		/// The folder sits beside the assembly, not under the test's own Root, so each test deletes
		/// it before and after use.
		/// </summary>
		private readonly string folder = Path.Combine(Path.GetDirectoryName(typeof(CustomPlayerSkinsPlugin).Assembly.Location), "CustomSkins");
		private readonly Material firstPersonAsset = Scenarios.Clothes("MAT_Pioneer_Ranger_Clothes_FP", Scenarios.Solid("DIF_Pioneer_Clothes_Ranger_FP", 7, 0, 0));

		private Material[] StartPlayer(out MidenorPlayer player)
		{
			Host.Load(typeof(CustomPlayerSkinsPlugin));
			player = new GameObject("Pioneer").AddComponent<MidenorPlayer>();
			player.IsOwner = true;
			player.ThirdPersonRenderer = player.gameObject.AddComponent<SkinnedMeshRenderer>();
			player.ThirdPersonRenderer.materials = new[] { "Ranger", "Engi", "Medic" }
				.Select(o => Scenarios.Clothes($"MAT_Pioneer_{o}_Clothes", Scenarios.Solid($"DIF_Pioneer_Clothes_{o}", 7, 0, 0))).ToArray();
			// The first-person renderer still holds the shared asset, not yet a per-renderer copy.
			player.FirstPersonRenderer = new GameObject("FirstPerson").AddComponent<SkinnedMeshRenderer>();
			player.FirstPersonRenderer.sharedMaterials = new[] { firstPersonAsset };
			ModAPI.OnPlayerStartedClient?.Invoke(player);
			return player.ThirdPersonRenderer.sharedMaterials;
		}

		private void WritePng(string file, byte red)
		{
			Directory.CreateDirectory(folder);
			File.WriteAllBytes(Path.Combine(folder, file), Scenarios.Solid(file, red, 0, 0).EncodeToPNG());
		}

		[Fact]
		public void Two_outfit_pngs_reach_the_spawned_player_a_third_keeps_its_look_and_unload_restores_all()
		{
			if (Directory.Exists(folder)) Directory.Delete(folder, true);
			WritePng("ranger.png", 100);
			WritePng("engineer.png", 200);
			var materials = StartPlayer(out var player);
			// engineer.png reaches the Engi material. Medic has no PNG and keeps 7.
			Assert.Equal(new byte[] { 100, 200, 7 }, materials.Select(m => ((Texture2D)m.mainTexture).GetPixels32()[0].r));
			Assert.Equal(100, ((Texture2D)player.FirstPersonRenderer.sharedMaterials[0].mainTexture).GetPixels32()[0].r);
			// The test never wrote medic.png, yet it exists once the player has started.
			Assert.True(File.Exists(Path.Combine(folder, "medic.png")));
			// A second pioneer's renderer copies the first-person asset after the first one switched it.
			var second = new GameObject("Second").AddComponent<MidenorPlayer>();
			second.FirstPersonRenderer = second.gameObject.AddComponent<SkinnedMeshRenderer>();
			second.FirstPersonRenderer.sharedMaterials = new[] { firstPersonAsset };
			ModAPI.OnPlayerStartedClient?.Invoke(second);

			Host.Unload();
			Assert.All(materials, m => Assert.Equal(7, ((Texture2D)m.mainTexture).GetPixels32()[0].r));
			Assert.Equal("DIF_Pioneer_Clothes_Ranger", materials[0].mainTexture.name);
			// Both first-person renderers end with the original _FP texture name, including the
			// one that copied the asset after it was switched.
			Assert.All(player.FirstPersonRenderer.sharedMaterials.Concat(second.FirstPersonRenderer.sharedMaterials), m => Assert.Equal("DIF_Pioneer_Clothes_Ranger_FP", m.mainTexture.name));
			Directory.Delete(folder, true);
		}

		[Fact]
		public void An_edited_png_is_loaded_again_on_the_next_model_refresh()
		{
			if (Directory.Exists(folder)) Directory.Delete(folder, true);
			WritePng("ranger.png", 100);
			// A backpack material is matched by its ranger texture alone, not by its name.
			var backpackMaterial = Scenarios.Clothes("MAT_Pioneer_Backpack", Scenarios.Solid("DIF_Pioneer_Clothes_Ranger", 7, 0, 0));
			var materials = StartPlayer(out var player);
			var backpack = player.ThirdPersonBackpackRenderer = new GameObject("Backpack").AddComponent<MeshRenderer>();
			backpack.sharedMaterials = new[] { backpackMaterial };
			player.RefreshActiveModels();
			WritePng("ranger.png", 150);
			// Pushing the write time a minute ahead makes the edit visible even if both writes
			// fall in the same clock tick.
			File.SetLastWriteTimeUtc(Path.Combine(folder, "ranger.png"), DateTime.UtcNow.AddMinutes(1));
			Host.Frames(61);
			player.RefreshActiveModels();
			// After the frames and a refresh, 150 replaces 100 on both the ranger material and the
			// backpack.
			Assert.Equal(150, ((Texture2D)materials[0].mainTexture).GetPixels32()[0].r);
			Assert.True(backpack.sharedMaterials[0].mainTexture != null);
			Assert.Equal(150, ((Texture2D)backpack.sharedMaterials[0].mainTexture).GetPixels32()[0].r);
			Host.Unload();
			Directory.Delete(folder, true);
		}
	}
}
