using System;
using System.IO;
using Midenor.Host;
using Xunit;

// The engine stand-in keeps one world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Midenor.Tests
{
	/// <summary>Gives each test its own game folder and a host, as the loader would.</summary>
	public abstract class HostTest : IDisposable
	{
		protected readonly string Root = Path.Combine(Path.GetTempPath(), "midenor-test-" + Guid.NewGuid().ToString("N"));
		protected readonly GameHost Host;

		protected HostTest() { Host = new GameHost(Root); }

		public void Dispose()
		{
			Host.Unload();
			try { Directory.Delete(Root, true); } catch (IOException) { }
		}
	}
}
