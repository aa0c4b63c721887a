/*
 * Writes a 2x2 camo1.png into a weapon-skins folder under the plug-in path and gives a player two
 * child renderers whose 8x8 textures are named camo1 and gloves. It then fires
 * OnPlayerStartedClient and prints the rifle texture's width, the gloves texture's name and
 * whether an instruction file appeared, then after one frame whether the gloves texture survives.
 */
using System;
using System.IO;
using BepInEx;
using Midenor.Modding;
using UnityEngine;

namespace Midenor.Host
{
	public static partial class Scenarios
	{
		/// <summary>A player starts holding a camo1 weapon (a PNG is given) and gloves (none is given).</summary>
		public static void WeaponSkins(GameHost host)
		{
			var folder = Path.Combine(Paths.PluginPath, "weapon-skins");
			Directory.CreateDirectory(folder);
			File.WriteAllBytes(Path.Combine(folder, "camo1.png"), new Texture2D(2, 2).EncodeToPNG());
			var player = new GameObject("Gunner").AddComponent<MidenorPlayer>();
			var rifle = WeaponRenderer(player, "camo1");
			var gloves = WeaponRenderer(player, "gloves");
			ModAPI.OnPlayerStartedClient?.Invoke(player);
			// A width of 2 means the PNG replaced the texture; 8 means the original stayed.
			Console.WriteLine($"[WeaponSkins] camo1 -> {rifle.material.mainTexture.width}px, gloves -> {gloves.material.mainTexture.name}, instructions written={File.Exists(Path.Combine(Paths.PluginPath, "weapon-skin-instructions.txt"))}");
			host.Frames(1);
			Console.WriteLine($"[WeaponSkins] one frame later gloves wear {(gloves.material.mainTexture != null ? "a live " + gloves.material.mainTexture.name : "nothing (destroyed)")}");
		}

		public static Renderer WeaponRenderer(MidenorPlayer player, string texture)
		{
			var renderer = new GameObject(texture).AddComponent<MeshRenderer>();
			renderer.transform.SetParent(player.transform);
			renderer.material = new Material(new Shader()) { mainTexture = new Texture2D(8, 8) { name = texture } };
			return renderer;
		}
	}
}
