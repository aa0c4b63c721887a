/*
 * Declares a Unity UI component with a static instance that only this class can set, plus a
 * private record for each marker slot.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Midenor.Minimap
{
    public class MinimapDisplay : MonoBehaviour
    {
        // ---- singleton ---------------------------------------------------
        public static MinimapDisplay Instance { get; private set; }

        private sealed class MarkerSlot
        {
            public int Id;
            public int Generation;
            public MapIndicator Indicator;
            /// <summary>
            /// The RectTransform places the marker on screen.
            /// </summary>
            public RectTransform Rect;
            public Image Image;
        }
    }
}
