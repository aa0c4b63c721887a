/*
 * Exercises the radio plug-in in a world built by Scenarios, where a music emitter is already
 * playing. A Q tap followed by one frame starts or stops the radio clip when radio.wav sits in the
 * plug-in's folder, and the music is paused while the clip plays. Without the file, the tap leaves
 * the music running.
 */
using System.IO;
using BepInEx;
using FMODUnity;
using Midenor.DomRadio;
using Midenor.Host;
using UnityEngine;
using Xunit;

namespace Midenor.Tests
{
	public class DomRadioTests : HostTest
	{
		StudioEventEmitter music;

		void TapQ()
		{
			Scenarios.TapQ(Host);
			Host.Frames(1);
		}

		void World()
		{
			Host.Load(typeof(DomRadioPlugin));
			music = Scenarios.DomRadioWorld();
		}

		[Fact]
		public void Tapping_q_plays_the_clip_at_the_nearby_radio_holding_the_music_and_tapping_again_stops_it()
		{
			World();
			var folder = Path.Combine(Paths.PluginPath, DomRadioPlugin.PluginName);
			Directory.CreateDirectory(folder);
			File.WriteAllBytes(Path.Combine(folder, "radio.wav"), new byte[44]);

			TapQ();
			var sound = AudioManager.instance.Played[^1];
			sound.get3DAttributes(out var at);
			music.EventInstances[0].getPaused(out var held);
			Assert.Equal(new Vector3(3f, 1f, 4f), at.position);
			Assert.True(held);
			// Fully obstructed at no distance: 20 dB down.
			MyPlayer.Instance.Occludable.Report(0f, 1f);
			sound.getVolume(out var volume);
			// A volume of 0.1 is the amplitude factor for a 20 dB cut: 10^(-20/20) = 0.1.
			Assert.Equal(0.1f, volume, 3);

			TapQ();
			music.EventInstances[0].getPaused(out held);
			Assert.False(sound.isValid());
			Assert.False(held);
		}

		[Fact]
		public void Without_the_clip_nothing_plays_and_the_music_goes_on()
		{
			World();
			TapQ();
			music.EventInstances[0].getPaused(out var held);
			// Played keeps its single entry, so the tap added no sound.
			Assert.Single(AudioManager.instance.Played);
			Assert.False(held);
		}
	}
}
