// Stand-in for Unity's uGUI (UnityEngine.UI Graphic/Image, Canvas, RenderMode) used by the minimap; values are stored as set.
namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public partial class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public int sortingOrder { get; set; }
	}
}

namespace UnityEngine.UI
{
	public partial class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;
		public bool raycastTarget { get; set; } = true;
	}

	public partial class Image : Graphic { }
}
