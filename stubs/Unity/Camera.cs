// Stand-in for Unity's Texture/Texture2D white texture and Camera (main camera, world-to-screen projection) used by the boss bar and damage numbers.
using System;

namespace UnityEngine
{
	public partial class Texture2D : Texture
	{
		private static Texture2D _whiteTexture;
		public static Texture2D whiteTexture
		{
			get
			{
				if (_whiteTexture != null) return _whiteTexture;
				_whiteTexture = new Texture2D(4, 4);
				var white = new Color32[16];
				for (int i = 0; i < white.Length; i++) white[i] = Color.white;
				_whiteTexture.SetPixels32(white);
				return _whiteTexture;
			}
		}
	}

	public partial class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;

		/// <summary>The first enabled camera tagged MainCamera, as in Unity.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera cam in FindObjectsOfType<Camera>())
					if (cam.tag == "MainCamera") return cam;
				return null;
			}
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float focal = Screen.height * 0.5f / (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			if (Math.Abs(local.z) < 1e-6f) return new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, local.z);
			return new Vector3(Screen.width * 0.5f + local.x / local.z * focal, Screen.height * 0.5f + local.y / local.z * focal, local.z);
		}
	}
}
