// Stand-in for UnityEngine rendering (not served): textures (decoded/encoded through StbImageSharp /
// StbImageWriteSharp behind ImageConversion), render textures, shaders, materials, property blocks,
// renderers, meshes. Pixels are kept in memory with row 0 at the bottom, as in the engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, BGRA32 = 14, DXT1 = 10, DXT5 = 12 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, DefaultHDR = 9 }
	public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

	public partial class Texture : Object
	{
		internal Color32[] pixels = new Color32[0];
		internal int widthValue, heightValue;
		public virtual int width { get => widthValue; set => widthValue = value; }
		public virtual int height { get => heightValue; set => heightValue = value; }
		public TextureWrapMode wrapMode { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public int anisoLevel { get; set; } = 1;
		internal void Resize(int w, int h) { widthValue = w; heightValue = h; pixels = new Color32[Math.Max(0, w * h)]; }
	}

	public partial class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { format = textureFormat; mipmaps = mipChain; Resize(width, height); }
		public TextureFormat format { get; private set; }
		internal bool mipmaps;
		public bool isReadable { get; internal set; } = true;
		public Color32[] GetPixels32() => (Color32[])pixels.Clone();
		public void SetPixels32(Color32[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
		public void SetPixels(Color[] colors) { for (int i = 0; i < Math.Min(colors.Length, pixels.Length); i++) pixels[i] = colors[i]; }
		/// <summary>
		/// Out-of-range coordinates are always clamped here, whatever wrapMode says; Unity clamps
		/// or repeats them according to the texture's wrap mode.
		/// </summary>
		public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
		/// <summary>
		/// Does nothing in this stub, because pixels live only in the managed array and SetPixels
		/// writes there directly; Unity uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		/// <summary>
		/// Only clears isReadable here; GetPixels32 and EncodeToPNG in this stub never check it,
		/// whereas Unity refuses to read a texture that is not readable.
		/// </summary>
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { if (makeNoLongerReadable) isReadable = false; }
		/// <summary>Copies a block of RenderTexture.active into this texture at (destX, destY).</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			var src = RenderTexture.active;
			if (src == null) return;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
				{
					int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
					if (sx < 0 || sy < 0 || sx >= src.width || sy >= src.height || dx >= width || dy >= height) continue;
					pixels[dy * width + dx] = src.pixels[sy * src.width + sx];
				}
		}
	}

	public partial class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { Resize(width, height); this.depth = depth; }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { this.format = format; }
		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public static RenderTexture active { get; set; }
		/// <summary>
		/// Allocates nothing and always reports success; Unity creates the GPU resource here.
		/// </summary>
		public bool Create() => true;
		public void Release() { }
		/// <summary>
		/// Always builds a new texture and ignores readWrite; Unity hands out pooled textures that
		/// ReleaseTemporary gives back for reuse.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default)
			=> new RenderTexture(width, height, depthBuffer, format) { name = "TempBuffer" };
		public static void ReleaseTemporary(RenderTexture temp) => Destroy(temp);
	}

	public static partial class Graphics
	{
		/// <summary>Copies the source's pixels into the destination, scaled to its size (nearest sample).</summary>
		public static void Blit(Texture source, RenderTexture dest)
		{
			// Copies by nearest sample on the CPU and ignores filterMode; Unity renders the source
			// on the GPU, where a bilinear texture is filtered.
			if (source == null || dest == null || source.width == 0 || source.height == 0) return;
			for (int y = 0; y < dest.height; y++)
				for (int x = 0; x < dest.width; x++)
					dest.pixels[y * dest.width + x] = source.pixels[(y * source.height / dest.height) * source.width + x * source.width / dest.width];
		}
	}

	public static partial class ImageConversion
	{
		/// <summary>Decodes PNG/JPG/etc. bytes into the texture, resizing it to the image.</summary>
		public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable = false)
		{
			if (tex == null || data == null || data.Length == 0) return false;
			StbImageSharp.ImageResult image;
			try { image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
			catch (Exception) { return false; }
			if (image == null || image.Data == null) return false;
			tex.Resize(image.Width, image.Height);
			for (int y = 0; y < image.Height; y++)
				for (int x = 0; x < image.Width; x++)
				{
					int s = ((image.Height - 1 - y) * image.Width + x) * 4;
					tex.pixels[y * image.Width + x] = new Color32(image.Data[s], image.Data[s + 1], image.Data[s + 2], image.Data[s + 3]);
				}
			tex.isReadable = !markNonReadable;
			return true;
		}

		public static byte[] EncodeToPNG(this Texture2D tex)
		{
			if (tex == null || tex.width == 0 || tex.height == 0) return null;
			var data = new byte[tex.width * tex.height * 4];
			for (int y = 0; y < tex.height; y++)
				for (int x = 0; x < tex.width; x++)
				{
					var c = tex.pixels[y * tex.width + x];
					int d = ((tex.height - 1 - y) * tex.width + x) * 4;
					data[d] = c.r; data[d + 1] = c.g; data[d + 2] = c.b; data[d + 3] = c.a;
				}
			using var stream = new MemoryStream();
			new StbImageWriteSharp.ImageWriter().WritePng(data, tex.width, tex.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
			return stream.ToArray();
		}
	}

	public partial class Shader : Object
	{
		private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		public static int PropertyToID(string name)
		{
			lock (ids)
			{
				if (!ids.TryGetValue(name, out var id)) ids[name] = id = ids.Count + 1;
				return id;
			}
		}
		/// <summary>Finds a shader registered under the name (by a host creating it), or null.</summary>
		public static Shader Find(string name) => shaders.TryGetValue(name, out var s) && s != null ? s : null;
		public Shader() { }
		public Shader(string name, params string[] properties) { this.name = name; foreach (var p in properties) this.properties.Add(PropertyToID(p)); shaders[name] = this; }
		internal readonly HashSet<int> properties = new HashSet<int>();
	}

	public partial class Material : Object
	{
		internal readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
		internal readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
		internal readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader; name = source.name;
			foreach (var p in source.textures) textures[p.Key] = p.Value;
			foreach (var p in source.colors) colors[p.Key] = p.Value;
			foreach (var p in source.floats) floats[p.Key] = p.Value;
		}
		public Shader shader { get; set; }
		public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));
		/// <summary>
		/// Also counts any texture, color or float set on this material, even when the shader lacks
		/// that property; Unity checks only the shader's properties.
		/// </summary>
		public bool HasProperty(int nameID) => (shader != null && shader.properties.Contains(nameID)) || textures.ContainsKey(nameID) || colors.ContainsKey(nameID) || floats.ContainsKey(nameID);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetTexture(string name, Texture value) { textures[Shader.PropertyToID(name)] = value; }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetTexture(int nameID, Texture value) { textures[nameID] = value; }
		public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
		public Texture GetTexture(int nameID) => textures.TryGetValue(nameID, out var t) ? t : null;
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

		public void SetColor(string name, Color value) => colors[Shader.PropertyToID(name)] = value;
		public void SetColor(int nameID, Color value) => colors[nameID] = value;
		public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
		public Color GetColor(int nameID) => colors.TryGetValue(nameID, out var c) ? c : default;
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public void SetFloat(string name, float value) => floats[Shader.PropertyToID(name)] = value;
		public void SetFloat(int nameID, float value) => floats[nameID] = value;
		public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
		public float GetFloat(int nameID) => floats.TryGetValue(nameID, out var f) ? f : 0f;
	}

	public partial class MaterialPropertyBlock
	{
		internal readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
		internal readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
		internal readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		public void Clear() { textures.Clear(); colors.Clear(); floats.Clear(); }
		public void SetTexture(string name, Texture value) => textures[Shader.PropertyToID(name)] = value;
		public void SetTexture(int nameID, Texture value) => textures[nameID] = value;
		public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
		public Texture GetTexture(int nameID) => textures.TryGetValue(nameID, out var t) ? t : null;
		public void SetColor(string name, Color value) => colors[Shader.PropertyToID(name)] = value;
		public void SetColor(int nameID, Color value) => colors[nameID] = value;
		public void SetFloat(string name, float value) => floats[Shader.PropertyToID(name)] = value;
		public void SetFloat(int nameID, float value) => floats[nameID] = value;
		internal void CopyFrom(MaterialPropertyBlock other)
		{
			Clear();
			if (other == null) return;
			foreach (var p in other.textures) textures[p.Key] = p.Value;
			foreach (var p in other.colors) colors[p.Key] = p.Value;
			foreach (var p in other.floats) floats[p.Key] = p.Value;
		}
	}

	public partial class Renderer : Component
	{
		private Material[] shared = new Material[0];
		private bool instanced;
		// Property blocks per material slot; -1 is the whole-renderer block.
		internal readonly Dictionary<int, MaterialPropertyBlock> blocks = new Dictionary<int, MaterialPropertyBlock>();
		public bool enabled { get; set; } = true;
		public Material[] sharedMaterials { get => (Material[])shared.Clone(); set { shared = value == null ? new Material[0] : (Material[])value.Clone(); instanced = false; } }
		public Material sharedMaterial { get => shared.Length > 0 ? shared[0] : null; set { if (shared.Length == 0) shared = new Material[1]; shared[0] = value; instanced = false; } }
		/// <summary>As in the engine: the first access replaces the shared materials with per-renderer copies.</summary>
		public Material[] materials
		{
			get
			{
				if (!instanced)
				{
					for (int i = 0; i < shared.Length; i++)
						if (shared[i] != null) shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
					instanced = true;
				}
				return (Material[])shared.Clone();
			}
			set { sharedMaterials = value; instanced = true; }
		}
		public Material material { get { var m = materials; return m.Length > 0 ? m[0] : null; } set => sharedMaterial = value; }
		public void GetPropertyBlock(MaterialPropertyBlock properties) => GetPropertyBlock(properties, -1);
		public void GetPropertyBlock(MaterialPropertyBlock properties, int materialIndex) { blocks.TryGetValue(materialIndex, out var b); properties.CopyFrom(b); }
		public void SetPropertyBlock(MaterialPropertyBlock properties) => SetPropertyBlock(properties, -1);
		public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
		{
			if (properties == null) { blocks.Remove(materialIndex); return; }
			var b = new MaterialPropertyBlock();
			b.CopyFrom(properties);
			blocks[materialIndex] = b;
		}
	}

	public partial class MeshRenderer : Renderer { }

	public partial class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
	}

	public partial class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		/// <summary>
		/// Returns the shared mesh itself; Unity's mesh getter makes a per-filter copy on first
		/// access, so an edit made here reaches every user of the mesh.
		/// </summary>
		public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
	}

	public partial class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; }
	}
}
