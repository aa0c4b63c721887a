/*
 * Tests the weapon-skin plug-in, which on OnPlayerStartedClient gives a renderer under the player
 * the PNG from weapon-skins named like its texture, and restores the originals on unload.
 * StartWith loads the plug-in, writes a 2-pixel camo1.png and parents a rifle renderer textured
 * with the given original under the player. An applied skin shows as width 2, against the
 * original's 8.
 */
using System.IO;
using BepInEx;
using Midenor.CustomWeaponSkins;
using Midenor.Host;
using Midenor.Modding;
using UnityEngine;
using Xunit;

namespace Midenor.Tests
{
	public class WeaponSkinsTests : HostTest
	{
		Renderer StartWith(MidenorPlayer player, Texture2D original)
		{
			Host.Load(typeof(CustomWeaponSkinsPlugin));
			var folder = Path.Combine(Paths.PluginPath, "weapon-skins");
			Directory.CreateDirectory(folder);
			File.WriteAllBytes(Path.Combine(folder, "camo1.png"), new Texture2D(2, 2).EncodeToPNG());
			var renderer = new GameObject("Rifle").AddComponent<MeshRenderer>();
			renderer.transform.SetParent(player.transform);
			renderer.material = new Material(new Shader()) { mainTexture = original };
			ModAPI.OnPlayerStartedClient?.Invoke(player);
			return renderer;
		}

		[Fact]
		public void A_weapon_named_by_a_png_wears_it_and_gets_its_own_texture_back_after_unload()
		{
			var original = new Texture2D(8, 8) { name = "camo1" };
			var player = new GameObject("Gunner").AddComponent<MidenorPlayer>();
			// Gloves have no PNG, so they get the procedural swap_orange skin.
			var gloves = Scenarios.WeaponRenderer(player, "gloves");
			var glovesOriginal = gloves.material.mainTexture;
			var renderer = StartWith(player, original);
			Assert.Equal(2, renderer.material.mainTexture.width);
			// The gloves' skin is checked only after a frame has run.
			Host.Frames(1);
			Assert.True(gloves.material.mainTexture != null);
			Assert.Equal("swap_orange", gloves.material.mainTexture.name);
			Host.Unload();
			// A frame after Unload, both renderers hold their original texture objects again.
			Host.Frames(1);
			Assert.Same(original, renderer.material.mainTexture);
			Assert.Same(glovesOriginal, gloves.material.mainTexture);
		}

		[Fact]
		public void With_the_mod_disabled_in_the_cfg_a_weapon_with_a_png_keeps_its_texture()
		{
			// The cfg is written with Enabled = false under [Skin] before StartWith loads the
			// plug-in.
			File.WriteAllText(Path.Combine(Paths.ConfigPath, CustomWeaponSkinsPlugin.PluginGuid + ".cfg"), "[Skin]\nEnabled = false\n");
			var original = new Texture2D(8, 8) { name = "camo1" };
			Assert.Same(original, StartWith(new GameObject("Gunner").AddComponent<MidenorPlayer>(), original).material.mainTexture);
		}

		[Fact]
		public void A_dead_player_keeps_the_original_weapon_texture()
		{
			var original = new Texture2D(8, 8) { name = "camo1" };
			var player = new GameObject("Gunner").AddComponent<MidenorPlayer>();
			// isDead is set before the player start event, and the skin is then not applied.
			player.isDead = true;
			Assert.Same(original, StartWith(player, original).material.mainTexture);
		}
	}
}
