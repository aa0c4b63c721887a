// Stand-in for UnityEngine.Input (keys) and UnityEngine.SceneManagement (scenes by name) the dom radio calls.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode { None = 0, P = 112, Q = 113 }

	public static partial class Input
	{
		/// <summary>Keys the host marks as pressed this frame.</summary>
		public static readonly HashSet<KeyCode> KeysDown = new();
		public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);
	}
}

namespace UnityEngine.SceneManagement
{
	public partial struct Scene
	{
		public string name;
		public GameObject[] GetRootGameObjects() { var n = name; return GameObject.All.Where(g => g != null && g.transform.parent == null && g.sceneName == n).ToArray(); }
	}

	public static partial class SceneManager
	{
		public static Scene GetSceneByName(string name) => new Scene { name = name };
	}
}

namespace UnityEngine
{
	public partial class GameObject
	{
		/// <summary>Scene the object belongs to.</summary>
		public string sceneName = "World";
	}
}
