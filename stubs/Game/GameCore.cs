// Stand-in for the game's own modding API and actor types (the game is not served): events that
// the example host raises, and the player and game-mode objects that it creates.
using UnityEngine;

namespace Midenor.Modding
{
	public static partial class ModAPI
	{
		public static Il2CppSystem.Action OnClientStarted;
		public static Il2CppSystem.Action OnClientStopped;
		public static Il2CppSystem.Action<MidenorPlayer> OnPlayerStartedClient;
		public static Il2CppSystem.Action<MidenorPlayer> OnPlayerStoppedClient;
		public static Il2CppSystem.Action<MidenorGameMode> OnGameModeStartedClient;
		public static Il2CppSystem.Action<MidenorGameStatus> OnGameStatusChanged;
		public static Il2CppSystem.Action OnGameOver;
	}
}

public enum MidenorGameStatus { NONE, LOBBY_OPENED, IN_GAME, GAME_OVER }

public partial class MidenorGameMode : MonoBehaviour { }

public partial class MidenorActor : FishNet.Object.NetworkBehaviour { }

public partial class MidenorPlayer : MidenorActor { }

namespace FishNet.Object
{
	public partial class NetworkBehaviour : MonoBehaviour
	{
		public int ObjectId { get; set; }
		public int OwnerId { get; set; }
		public bool IsOwner { get; set; }
	}
}
