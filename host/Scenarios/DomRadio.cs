/*
 * Builds a small scene of music, a listening player and a radio, then taps Q twice and prints what
 * followed each tap. DomRadioWorld sets the shared AudioManager and MyPlayer statics. DomRadio
 * first writes a 44-byte zero-filled radio.wav into its plugin folder, then reads the newest
 * played sound, its 3D position and the music's paused state.
 */
using System;
using System.IO;
using BepInEx;
using FMODUnity;
using UnityEngine;

namespace Midenor.Host
{
	public static partial class Scenarios
	{
		/// <summary>The game's music plays, a radio stands near the player; Q is tapped twice.</summary>
		public static void DomRadio(GameHost host)
		{
			var folder = Path.Combine(Paths.PluginPath, "Midenor Dom Radio");
			// CreateDirectory does nothing if the folder already exists, so reruns don't fail
			// here.
			Directory.CreateDirectory(folder);
			File.WriteAllBytes(Path.Combine(folder, "radio.wav"), new byte[44]);
			var music = DomRadioWorld();

			TapQ(host);
			host.Frames(2);
			// Read two frames after the first tap, this is the most recently played sound.
			var sound = AudioManager.instance.Played[^1];
			sound.get3DAttributes(out var at);
			music.EventInstances[0].getPaused(out var held);
			Console.WriteLine($"[DomRadio] {MenuServices.notifications.Shown[^1]}; sound at {at.position.x},{at.position.y},{at.position.z}; music held={held}");
			TapQ(host);
			music.EventInstances[0].getPaused(out held);
			Console.WriteLine($"[DomRadio] {MenuServices.notifications.Shown[^1]}; sound valid={sound.isValid()}; music held={held}");
		}

		/// <summary>The game's music playing, the local player's ears, and a radio at (3, 0, 4); returns the music.</summary>
		public static StudioEventEmitter DomRadioWorld()
		{
			AudioManager.instance = new AudioManager();
			var music = new GameObject("Music").AddComponent<StudioEventEmitter>();
			music.Event = "event:/Music/2020";
			// DomRadio reads this instance as EventInstances[0].
			music.EventInstances.Add(AudioManager.instance.PlaySound("2020", music.Event, null, null));
			MyPlayer.Instance = new GameObject("Me").AddComponent<MyPlayer>();
			MyPlayer.Instance.Occludable = new GameObject("Ears").AddComponent<Occludable>();
			var radio = new GameObject("Radio").AddComponent<TV>();
			radio.crt = new GameObject("Crt");
			radio.crt.transform.position = new Vector3(3f, 0f, 4f);
			return music;
		}

		/// <summary>
		/// Holds Q for exactly one frame, then releases it, so each call counts as a fresh press.
		/// </summary>
		public static void TapQ(GameHost host)
		{
			Input.KeysDown.Add(KeyCode.Q);
			host.Frames(1);
			Input.KeysDown.Clear();
		}
	}
}
