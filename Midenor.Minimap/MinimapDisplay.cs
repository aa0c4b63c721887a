/*
 * Declares a Unity UI component with a static instance that only this class can set, plus a
 * private record for each marker slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Midenor.Minimap
{
    /// <summary>
    /// Builds a screen overlay frame with a centred player dot and, on each enabled frame, draws
    /// one coloured square for every MapIndicator whose world position lies inside a square view
    /// around the local player. Marker objects are pooled in slots, and slots are reused rather
    /// than destroyed.
    /// </summary>
    public class MinimapDisplay : MonoBehaviour
    {
        // ---- singleton ---------------------------------------------------
        public static MinimapDisplay Instance { get; private set; }

        /// <summary>
        /// The IntPtr constructor lets the IL2CPP runtime wrap an existing native instance of this
        /// injected type; the parameterless one is for creating it from managed code.
        /// </summary>
        public MinimapDisplay(IntPtr ptr) : base(ptr) { }
        public MinimapDisplay() { }

        /// <summary>
        /// One pooled marker. Id and Indicator record which indicator it last showed, and Rect and
        /// Image are the marker object's components.
        /// </summary>
        private sealed class MarkerSlot
        {
            public int Id;
            /// <summary>
            /// Equals _generation only when the slot was placed during the current Update; any
            /// other value means it is hidden this frame and may be handed to another indicator.
            /// </summary>
            public int Generation;
            public MapIndicator Indicator;
            /// <summary>
            /// The RectTransform places the marker on screen.
            /// </summary>
            public RectTransform Rect;
            public Image Image;
        }

        private readonly List<MarkerSlot> _slots = new List<MarkerSlot>();
        /// <summary>
        /// Incremented once per enabled Update, so a slot's stamp tells whether it was placed this
        /// frame.
        /// </summary>
        private int _generation;
        private GameObject _root;
        private RectTransform _frame;
        private RectTransform _playerDot;

        public RectTransform Frame => _frame;
        public int VisibleMarkers { get; private set; }

        private void Awake()
        {
            // The static instance is set here, so it exists only once the component has been added
            // to a GameObject.
            Instance = this;
            var canvas = gameObject.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            // Sorting order 100 draws the overlay above screen-space canvases with a lower order.
            canvas.sortingOrder = 100;

            _root = new GameObject("MinimapFrame");
            _frame = _root.AddComponent<RectTransform>();
            _frame.SetParent(transform, false);
            // Anchoring and pivoting at top centre makes anchoredPosition y = -Gap move the
            // frame's top edge down by Gap. For example, Gap 6 puts it 6 units below the top of
            // the screen.
            _frame.anchorMin = _frame.anchorMax = _frame.pivot = new Vector2(0.5f, 1f);
            var back = _root.AddComponent<Image>();
            back.color = new Color(0f, 0f, 0f, 0.5f);
            back.raycastTarget = false;

            var dot = new GameObject("MinimapPlayer");
            _playerDot = dot.AddComponent<RectTransform>();
            _playerDot.SetParent(_frame, false);
            // The dot sits at the frame's centre, because marker positions are offsets from the
            // player's position.
            _playerDot.anchorMin = _playerDot.anchorMax = _playerDot.pivot = new Vector2(0.5f, 0.5f);
            _playerDot.sizeDelta = new Vector2(8f, 8f);
            var dotImage = dot.AddComponent<Image>();
            dotImage.color = Color.white;
            dotImage.raycastTarget = false;
        }

        private void OnDestroy()
        {
            // Clears the static instance only when it still points at this component.
            if (Instance == this) Instance = null;
            foreach (var slot in _slots)
                if (slot.Rect != null) Destroy(slot.Rect.gameObject);
            _slots.Clear();
            if (_root != null) Destroy(_root);
        }

        private void Update()
        {
            bool enabled = MinimapPlugin.Enabled.Value;
            // Every marker is a child of the frame, so deactivating the root hides them all.
            _root.SetActive(enabled);
            if (!enabled) return;

            float size = MinimapPlugin.Size.Value;
            _frame.sizeDelta = new Vector2(size, size);
            _frame.anchoredPosition = new Vector2(0f, -MinimapPlugin.Gap.Value);

            _generation++;
            VisibleMarkers = 0;
            var player = MinimapPlugin.FindLocalPlayer();
            if (player != null && MinimapPlugin.ShowMarkers.Value)
            {
                Vector3 centre = player.transform.position;
                float radius = MinimapPlugin.ViewRadius.Value;
                // Converts world metres to frame units. With size 256 and radius 100, scale is
                // 1.28, so an indicator 50 m along +x lands 64 units right of the dot.
                float scale = size * 0.5f / radius;
                float marker = MinimapPlugin.MarkerSize.Value;
                foreach (var indicator in FindObjectsOfType<MapIndicator>())
                {
                    Vector3 offset = indicator.transform.position - centre;
                    // The cull is a square on x and z, and height is ignored; world z maps to the
                    // frame's vertical axis.
                    if (Mathf.Abs(offset.x) > radius || Mathf.Abs(offset.z) > radius) continue;
                    var slot = SlotFor(indicator);
                    slot.Generation = _generation;
                    slot.Rect.sizeDelta = new Vector2(marker, marker);
                    slot.Rect.anchoredPosition = new Vector2(offset.x * scale, offset.z * scale);
                    slot.Image.color = indicator.color;
                    slot.Rect.gameObject.SetActive(true);
                    VisibleMarkers++;
                }
            }
            // Slots not touched this frame are hidden and kept for reuse.
            foreach (var slot in _slots)
                if (slot.Generation != _generation) slot.Rect.gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns the slot already bound to this indicator. Otherwise it takes the first slot not
        /// used this frame, or else creates a new one. A slot taken this way may still be bound to
        /// another indicator visited later in the same frame, which then gets a different slot. The
        /// pool only grows until OnDestroy.
        /// </summary>
        private MarkerSlot SlotFor(MapIndicator indicator)
        {
            int id = indicator.GetInstanceID();
            MarkerSlot free = null;
            foreach (var slot in _slots)
            {
                // Both the instance id and the reference must match.
                if (slot.Id == id && slot.Indicator == indicator) return slot;
                if (free == null && slot.Generation != _generation && (slot.Indicator == null || slot.Id != id)) free = slot;
            }
            if (free == null)
            {
                var go = new GameObject("MinimapMarker");
                free = new MarkerSlot { Rect = go.AddComponent<RectTransform>(), Image = go.AddComponent<Image>() };
                free.Rect.SetParent(_frame, false);
                // Centre anchoring makes anchoredPosition an offset from the player dot.
                free.Rect.anchorMin = free.Rect.anchorMax = free.Rect.pivot = new Vector2(0.5f, 0.5f);
                free.Image.raycastTarget = false;
                _slots.Add(free);
            }
            free.Id = id;
            free.Indicator = indicator;
            return free;
        }
    }
}
