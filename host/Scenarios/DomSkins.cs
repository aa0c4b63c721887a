/*
 * Writes a PNG named after a body part into the Midenor.CustomDoms folder and builds a bus around
 * that part. It steps one frame so the bus's Start runs, then prints the body texture's width.
 */
using System;
using System.IO;
using BepInEx;
using UnityEngine;

namespace Midenor.Host
{
	public static partial class Scenarios
	{
		/// <summary>A bus whose body part has a PNG in the skins folder starts, and gets it.</summary>
		public static void DomSkins(GameHost host)
		{
			var folder = Path.Combine(Paths.ConfigPath, "Midenor.CustomDoms");
			Directory.CreateDirectory(folder);
			// The PNG is 2×2 while the original texture is 4×4, so a printed width of 2 means the
			// skin was applied.
			File.WriteAllBytes(Path.Combine(folder, "BUS7.png"), new Texture2D(2, 2).EncodeToPNG());
			var body = new GameObject("Body").AddComponent<MidenorVehiclePart>();
			body.sourcePartNumber = "BUS7";
			var renderer = body.gameObject.AddComponent<MeshRenderer>();
			renderer.sharedMaterials = new[] { new Material(new Shader()) { name = "Paint", mainTexture = new Texture2D(4, 4) } };
			var bus = new GameObject("Bus").AddComponent<MidenorVehicle>();
			bus.BODY = body;
			host.Frames(1);
			Console.WriteLine($"[DomSkins] bus body texture width after start: {renderer.sharedMaterials[0].mainTexture.width}");
		}
	}
}
