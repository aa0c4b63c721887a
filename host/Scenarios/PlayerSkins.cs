/*
 * Writes red and blue PNGs for the ranger and engineer into a CustomSkins folder beside the
 * CustomPlayerSkins plug-in, then spawns a local player wearing three solid-coloured clothes
 * materials and fires OnPlayerStartedClient. Describe labels each material as original,
 * same-looking or custom, judging by its texture object and first pixel. These labels are printed
 * after spawn, and again after the ranger's original texture is reassigned and the plug-in
 * unloads.
 */
using System;
using System.IO;
using System.Linq;
using Midenor.CustomPlayerSkins;
using Midenor.Modding;
using UnityEngine;

namespace Midenor.Host
{
	public static partial class Scenarios
	{
		/// <summary>The local player wears the ranger, engineer and medic outfits; the user put PNGs for
		/// the first two in CustomSkins beside the plug-in. Unload puts the game's textures back.</summary>
		public static void PlayerSkins(GameHost host)
		{
			var folder = Path.Combine(Path.GetDirectoryName(typeof(CustomPlayerSkinsPlugin).Assembly.Location), "CustomSkins");
			// Starts from an empty folder so that a medic.png left by an earlier run cannot make
			// the check printed after spawn true.
			if (Directory.Exists(folder)) Directory.Delete(folder, true);
			Directory.CreateDirectory(folder);
			File.WriteAllBytes(Path.Combine(folder, "ranger.png"), Solid("red", 255, 0, 0).EncodeToPNG());
			File.WriteAllBytes(Path.Combine(folder, "engineer.png"), Solid("blue", 0, 0, 255).EncodeToPNG());
			host.Frames(61);

			var player = new GameObject("Pioneer").AddComponent<MidenorPlayer>();
			player.IsOwner = true;
			player.ThirdPerson = new GameObject("ThirdPerson");
			player.ThirdPerson.transform.SetParent(player.transform);
			player.ThirdPersonRenderer = player.ThirdPerson.AddComponent<SkinnedMeshRenderer>();
			player.ThirdPersonRenderer.materials = new[]
			{
				Clothes("MAT_Pioneer_Ranger_Clothes", Solid("DIF_Pioneer_Clothes_Ranger", 90, 110, 60)),
				Clothes("MAT_Pioneer_Engi_Clothes", Solid("DIF_Pioneer_Clothes_Engi", 200, 160, 40)),
				Clothes("MAT_Pioneer_Medic_Clothes", Solid("DIF_Pioneer_Clothes_Medic", 240, 240, 240)),
			};
			var materials = player.ThirdPersonRenderer.sharedMaterials;
			// Captured before the event so that every later comparison is against the game's own
			// textures.
			var originals = materials.Select(m => m.mainTexture).ToArray();
			ModAPI.OnPlayerStartedClient?.Invoke(player);
			Console.WriteLine("[PlayerSkins] on spawn: " + Describe(materials, originals) + $"; medic.png sample dumped: {File.Exists(Path.Combine(folder, "medic.png"))}");

			materials[0].mainTexture = originals[0];
			// True only if something replaced the texture during the assignment just made.
			var redirected = materials[0].mainTexture != originals[0];
			host.Plugin<CustomPlayerSkinsPlugin>().Unload();
			Console.WriteLine($"[PlayerSkins] ranger default set again -> redirected: {redirected}; after Unload: " + Describe(materials, originals));
			Directory.Delete(folder, true);
		}

		public static Texture2D Solid(string name, byte r, byte g, byte b)
		{
			var texture = new Texture2D(4, 4) { name = name };
			texture.SetPixels32(Enumerable.Repeat(new Color32(r, g, b, 255), 16).ToArray());
			return texture;
		}

		public static Material Clothes(string name, Texture texture) => new Material(new Shader()) { name = name, mainTexture = texture };

		/// <summary>
		/// Only pixel 0 is compared because every texture here is one colour; a red ranger skin
		/// reads Ranger_Clothes custom rgb(255,0,0).
		/// </summary>
		private static string Describe(Material[] materials, Texture[] originals) => string.Join(", ", materials.Select((m, i) =>
		{
			var pixel = ((Texture2D)m.mainTexture).GetPixels32()[0];
			var look = m.mainTexture == originals[i] ? "original texture" : pixel.Equals(((Texture2D)originals[i]).GetPixels32()[0]) ? "original look" : "custom";
			return $"{m.name.Replace("MAT_Pioneer_", "")} {look} rgb({pixel.r},{pixel.g},{pixel.b})";
		}));
	}
}
