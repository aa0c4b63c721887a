// Stand-in for UnityEngine's LineRenderer, Random, held keys (Input.GetKey), UnityAction and
// SceneManager.sceneUnloaded, used by PeePeeMod.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
	public partial class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[0];
		public bool useWorldSpace { get; set; }
		public float startWidth { get; set; }
		public float endWidth { get; set; }
		public Color startColor { get; set; }
		public Color endColor { get; set; }
		public int positionCount { get => positions.Length; set => Array.Resize(ref positions, value); }
		public void SetPosition(int index, Vector3 position) => positions[index] = position;
	}

	public static partial class Random
	{
		static readonly System.Random source = new System.Random();
		public static float value => (float)source.NextDouble();
		public static float Range(float minInclusive, float maxInclusive) => minInclusive + value * (maxInclusive - minInclusive);
	}

	public static partial class Input
	{
		/// <summary>Keys the host holds down.</summary>
		public static readonly HashSet<KeyCode> KeysHeld = new();
		public static bool GetKey(KeyCode key) => KeysHeld.Contains(key);
	}
}

namespace UnityEngine.Events
{
	/// <summary>As the Il2Cpp delegate: made from a System.Action, combined with + and -.</summary>
	public sealed class UnityAction<T0>
	{
		readonly Action<T0> action;
		UnityAction(Action<T0> action) { this.action = action; }
		public static implicit operator UnityAction<T0>(Action<T0> action) => action == null ? null : new UnityAction<T0>(action);
		public static UnityAction<T0> operator +(UnityAction<T0> a, UnityAction<T0> b) => (Action<T0>)Delegate.Combine(a?.action, b?.action);
		public static UnityAction<T0> operator -(UnityAction<T0> a, UnityAction<T0> b) => (Action<T0>)Delegate.Remove(a?.action, b?.action);
		public void Invoke(T0 arg0) => action(arg0);
	}
}

namespace UnityEngine.SceneManagement
{
	public static partial class SceneManager
	{
		/// <summary>Raised by the host when a scene unloads.</summary>
		public static UnityAction<Scene> sceneUnloaded { get; set; }
	}
}
