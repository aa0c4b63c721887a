/*
 * Checks that the dom-skin plug-in swaps a bus body's paint texture for the PNG in the config
 * folder named after the body's source part number, and restores it on unload. Texture widths tell
 * the two apart: the PNG is 2 pixels wide, the original 4.
 */
using System.IO;
using BepInEx;
using Midenor.CustomDomSkins;
using UnityEngine;
using Xunit;

namespace Midenor.Tests
{
	public class DomSkinsTests : HostTest
	{
		[Fact]
		public void A_bus_that_starts_gets_the_png_named_by_its_body_part_and_unload_puts_the_original_back()
		{
			Host.Load(typeof(CustomDomSkinsPlugin));
			var folder = Path.Combine(Paths.ConfigPath, "Midenor.CustomDoms");
			Directory.CreateDirectory(folder);
			var skin = new Texture2D(2, 2);
			File.WriteAllBytes(Path.Combine(folder, "BUS7.png"), skin.EncodeToPNG());

			var original = new Texture2D(4, 4);
			var renderer = StartBus(original);

			Assert.Equal(2, renderer.sharedMaterials[0].mainTexture.width);
			Host.Unload();
			Assert.Same(original, renderer.sharedMaterials[0].mainTexture);

			// A bus that starts after Unload keeps its own texture.
			var own = new Texture2D(4, 4);
			Assert.Same(own, StartBus(own).sharedMaterials[0].mainTexture);
		}

		/// <summary>
		/// Builds a body part numbered BUS7 with one Paint material, hangs it on a vehicle as BODY
		/// and calls Start by hand, which is the point at which the plug-in applies the skin.
		/// </summary>
		private static MeshRenderer StartBus(Texture2D texture)
		{
			var body = new GameObject("Body").AddComponent<MidenorVehiclePart>();
			body.sourcePartNumber = "BUS7";
			var renderer = body.gameObject.AddComponent<MeshRenderer>();
			renderer.sharedMaterials = new[] { new Material(new Shader()) { name = "Paint", mainTexture = texture } };
			var bus = new GameObject("Bus").AddComponent<MidenorVehicle>();
			bus.BODY = body;
			bus.Start();
			return renderer;
		}
	}
}
