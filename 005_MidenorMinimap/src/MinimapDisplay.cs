/*
 * Unity minimap component with a static Instance that only this class can assign, and a private
 * slot record tying an indicator to its UI rect and image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Midenor.Minimap
{
    public class MinimapDisplay : MonoBehaviour
    {
        public static MinimapDisplay Instance { get; private set; }

        private sealed class MarkerSlot
        {
            public int Id;
            public int Generation;
            public MapIndicator Indicator;
            public RectTransform Rect;
            public Image Image;
        }
    }
}
