// Stand-in for Unity's immediate-mode GUI (GUI, GUIStyle, GUIStyleState, TextAnchor); draw calls are recorded so a host can read what was drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public partial class GUIStyleState
	{
		public Color textColor { get; set; } = Color.white;
	}

	public partial class GUIStyle
	{
		public int fontSize { get; set; }
		public TextAnchor alignment { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}

	public static partial class GUI
	{
		public struct DrawCall
		{
			public Rect Rect;
			public Color Color;
			public string Text;
			public int FontSize;
		}

		/// <summary>Every draw made through GUI since the list was last cleared.</summary>
		public static readonly List<DrawCall> Drawn = new List<DrawCall>();

		public static Color color { get; set; } = Color.white;

		public static void DrawTexture(Rect position, Texture image)
		{
			Drawn.Add(new DrawCall { Rect = position, Color = color });
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			Drawn.Add(new DrawCall { Rect = position, Color = style.normal.textColor, Text = text, FontSize = style.fontSize });
		}
	}
}
