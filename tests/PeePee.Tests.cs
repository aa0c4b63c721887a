/*
 * Runs the pee-pee plug-in on a server with the owner and a second client set up by Scenarios, and
 * reads each side's state as a text view. Frames advances the host with P held or released. second
 * returns the second client's view, and its argument picks an action such as "forge" or a number
 * of seconds.
 */
using System;
using FishNet.Managing;
using FishNet.Transporting;
using Midenor.Host;
using PeePeeMod;
using UnityEngine.SceneManagement;
using Xunit;

namespace Midenor.Tests
{
	public class PeePeeTests : HostTest
	{
		NetworkManager network;
		Func<string, string> second;

		void Start()
		{
			Host.Load(typeof(PeePeePlugin));
			network = Scenarios.PeePeeServer();
			second = Scenarios.PeePeeSecondClient(network);
		}

		void Frames(int count, bool held) => Scenarios.PeePeeFrames(Host, second, count, held);
		static string Owner => Scenarios.PeePeeView("");

		[Fact]
		public void Holding_p_shows_the_stream_and_a_puddle_on_both_clients_release_hides_it_and_a_forged_packet_is_not_relayed()
		{
			Start();
			Frames(30, held: true);
			Assert.StartsWith("stream=8 points puddles=1", Owner);
			Assert.StartsWith("stream=8 points puddles=1", second(""));

			Frames(1, held: false);
			Assert.StartsWith("stream=hidden", Owner);
			Assert.StartsWith("stream=hidden", second(""));

			int relayed = Scenarios.PeePeeRelayed;
			second("forge");
			// The relay count must not move when the second client sends a forged packet.
			Assert.Equal(relayed, Scenarios.PeePeeRelayed);
		}

		[Fact]
		public void An_old_packet_does_not_reshow_a_silent_stream_hides_after_1_5_s_and_puddles_go_after_12_s()
		{
			Start();
			Frames(10, held: true);
			var old = Scenarios.PeePeeLastRelayed;
			Frames(1, held: false);
			// Replaying the packet captured while the stream was held must not bring the stream
			// back after release.
			network.TransportManager.SendToClients((byte)Channel.Unreliable, old);
			Assert.StartsWith("stream=hidden puddles=1", second(""));

			Frames(1, held: true);
			network.ClientManager.Started = false;
			Assert.StartsWith("stream=8 points", second("1.4"));
			// After 1.4 s the stream still shows. A further 0.2 s makes 1.6 s, past the 1.5 s
			// limit, so the stream hides while the puddle stays until 12 s.
			Assert.StartsWith("stream=hidden puddles=1", second("0.2"));
			Assert.Equal("stream=hidden puddles=0", second("12"));
		}

		[Fact]
		public void Game_broadcasts_pass_untouched_a_scene_unload_clears_only_the_visuals_and_unload_stops_the_mod()
		{
			Start();
			string got = "";
			// Handlers for message id 7 stand for the game's own broadcasts. The string shows that
			// both arrive unchanged, with the sending client's id.
			network.ServerManager.Handlers[7] = (reader, conn) => got += $"server {reader.ReadInt32()} from {conn.ClientId}; ";
			network.ClientManager.Handlers[7] = reader => got += $"client {reader.ReadInt32()}";
			Scenarios.PeePeeGameBroadcast(network, 42, toServer: true);
			Scenarios.PeePeeGameBroadcast(network, 43, toServer: false);
			Assert.Equal("server 42 from 0; client 43", got);

			Frames(30, held: true);
			SceneManager.sceneUnloaded.Invoke(new Scene());
			Assert.Equal("stream=hidden puddles=0", Owner);
			int relayed = Scenarios.PeePeeRelayed;
			Frames(1, held: true);
			Assert.StartsWith("stream=8 points", Owner);
			// One held frame after the scene unload draws the stream again and adds two to the
			// relay count.
			Assert.Equal(relayed + 2, Scenarios.PeePeeRelayed);

			Host.Unload();
			Assert.Equal("stream=hidden puddles=0", Owner);
			Frames(1, held: true);
			// After Unload, a held frame neither draws nor relays.
			Assert.Equal("stream=hidden puddles=0", Owner);
			Assert.Equal(relayed + 2, Scenarios.PeePeeRelayed);
		}
	}
}
