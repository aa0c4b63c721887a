// Stand-in for UnityEngine's render pipeline camera callbacks (RenderPipelineManager), Quaternion equality, Transform.InverseTransformDirection and GameObject.TryGetComponent, used by the third-person mod.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public partial struct Quaternion
	{
		/// <summary>As in Unity: equal when the dot product is within 1e-6 of 1.</summary>
		public static bool operator ==(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w > 1f - 1e-6f;
		public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);
		public override bool Equals(object o) => o is Quaternion q && x == q.x && y == q.y && z == q.z && w == q.w;
		public override int GetHashCode() => HashCode.Combine(x, y, z, w);
	}

	public partial class Transform
	{
		public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;
	}

	public partial class GameObject
	{
		public bool TryGetComponent<T>(out T component)
		{
			component = GetComponent<T>();
			return component != null;
		}
	}
}

namespace UnityEngine.Rendering
{
	public partial struct ScriptableRenderContext { }

	public static partial class RenderPipelineManager
	{
		/// <summary>Each camera drawn, with its world position while it drew, in order; the host reads and clears it.</summary>
		public static readonly List<(Camera Camera, Vector3 Position)> Drawn = new();

		/// <summary>Renders one frame: every active, enabled camera draws between the begin and end camera callbacks.</summary>
		public static void RenderFrame()
		{
			var context = new ScriptableRenderContext();
			foreach (var camera in Object.FindObjectsOfType<Camera>())
			{
				if (!camera.isActiveAndEnabled) continue;
				BeginCameraRendering(context, camera);
				Drawn.Add((camera, camera.transform.position));
				EndCameraRendering(context, camera);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void BeginCameraRendering(ScriptableRenderContext context, Camera camera) { }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void EndCameraRendering(ScriptableRenderContext context, Camera camera) { }
	}
}
