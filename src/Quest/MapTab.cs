/*
 * Holds one map tab: it keeps its map id, shows the on or off sprite and a higher canvas order
 * when selected, and raises TapAction with itself when its ButtonEventTrigger is clicked. Init
 * attaches the click listener and OnDestroy removes it. Init and the selection and enable setters
 * use the Canvas and CanvasGroup cached in Awake.
 */
using System;
using Belretec.Common;
using Belretec.Common.UI.Input;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Quest {
    [RequireComponent(typeof(Canvas))]
    [RequireComponent(typeof(CanvasGroup))]
    public class MapTab : MonoBehaviour {
        [SerializeField]
        private Image tabImage;
        [SerializeField]
        private Sprite spriteOn;
        [SerializeField]
        private Sprite spriteOff;
        [SerializeField]
        private ButtonEventTrigger buttonEventTrigger;
        [HideInInspector]
        private Canvas canvas;
        [HideInInspector]
        private CanvasGroup canvasGroup;

        private long mapId;
        private bool isEnabled;

        public event Action<MapTab> TapAction = GlobalEvent<MapTab>.EmptyEvent;

        public long MapId {
            get { return this.mapId; }
        }

        /// <summary>
        /// Gives the world position of the image's pivot, which is not necessarily its centre.
        /// </summary>
        public Vector3 SpriteWorldPosition {
            get { return this.tabImage.rectTransform.position; }
        }
        
        public Vector2 SpritePositionToCorrectPivot {
            get {
                var size = this.tabImage.rectTransform.rect.size;
                var pivot = this.tabImage.rectTransform.pivot;
                // Gives the offset from the pivot to the rect's centre, in the rect's own unscaled
                // units. A 100×40 rect with pivot (0, 1) gives (50, -20), and a centred pivot
                // gives zero.
                return new Vector2(size.x * (0.5f - pivot.x), size.y * (0.5f - pivot.y));
            }
        }

        public bool IsEnabled {
            get { return this.isEnabled; }
        }

        protected void Awake()
        {
            if (this.canvas == null) this.canvas = GetComponent<Canvas>();
            if (this.canvasGroup == null) this.canvasGroup = GetComponent<CanvasGroup>();
        }

        private void OnPointerClick() {
            TapAction.SafeCall(this);
        }

        public void Init(long mapId, bool isSelected = false) {
            this.mapId = mapId;
            SetSelected(isSelected);
            this.buttonEventTrigger.onClick.AddListener(OnPointerClick);
        }

        private void OnDestroy() {
            this.buttonEventTrigger.onClick.RemoveListener(OnPointerClick);
        }

        public void SetEnabled(bool isEnabled) {
            this.isEnabled = isEnabled;
            // Hides the tab by alpha only; isEnabled is just recorded for IsEnabled.
            this.canvasGroup.alpha = isEnabled ? 1 : 0;
        }

        public void SetSelected(bool isSelected) {
            this.tabImage.sprite = isSelected ? this.spriteOn : this.spriteOff;
            // Order 3 when selected and 2 otherwise keeps the selected tab above the others.
            this.canvas.sortingOrder = isSelected ? 3 : 2;
        }
    }
}
