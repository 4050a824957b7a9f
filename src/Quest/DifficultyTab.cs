/*
 * Holds one difficulty tab: it keeps its difficulty number, switches between the on and off
 * sprites when selected, and reports taps through TapAction so that an owner can change the
 * selection. Awake caches the required Canvas and CanvasGroup, and Init, SetSelected and
 * SetEnabled all use them, so those calls need Awake to have run first.
 */
using System;
using Belretec.Common;
using Belretec.Common.UI.Input.Single;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Belretec.Quest {
    [RequireComponent(typeof(Canvas))]
    [RequireComponent(typeof(CanvasGroup))]
    public class DifficultyTab : EventResponder {

        [SerializeField]
        private Image tabImage;
        [SerializeField]
        private Sprite spriteOn;
        [SerializeField]
        private Sprite spriteOff;
        [SerializeField]
        private Sprite spriteLabel;
        public bool overlay;
        [HideInInspector]
        private Canvas canvas;
        [HideInInspector]
        private CanvasGroup canvasGroup;
        public Color overlayColor = Color.white;
        /// <summary>
        /// Only Init sets this value, so it stays 0 until then.
        /// </summary>
        private int difficulty;
        [SerializeField]
        private Sprite nameRibbonSprite;
        [SerializeField]
        private Sprite areaClothSprite;

        private bool isEnabled;

        public event Action<DifficultyTab> TapAction = GlobalEvent<DifficultyTab>.EmptyEvent;

        public Sprite Label {
            get { return spriteLabel; }
        }

        public int Difficulty {
            get { return this.difficulty; }
        }

        public Sprite NameRibbonSprite {
            get { return nameRibbonSprite; }
        }

        public Sprite AreaClothSprite {
            get { return this.areaClothSprite; }
        }

        public bool IsEnabled {
            get { return this.isEnabled; }
        }

        protected void Awake()
        {
          if (this.canvas == null) this.canvas = GetComponent<Canvas>();
          if (this.canvasGroup == null) this.canvasGroup = GetComponent<CanvasGroup>();
        }

        /// <summary>
        /// Raises TapAction with this tab as the argument, so one handler can tell which of several
        /// tabs was tapped.
        /// </summary>
        protected override void OnPointerClick(PointerEventData eventData) {
            TapAction.SafeCall(this);
        }

        public void Init(int difficulty, bool isSelected = false) {
            this.difficulty = difficulty;
            SetSelected(isSelected);
        }

        public void SetEnabled(bool isEnabled) {
            this.isEnabled = isEnabled;
            // Only the alpha changes, so a disabled tab is invisible while its CanvasGroup's
            // interactable and raycast settings stay as they were.
            this.canvasGroup.alpha = isEnabled ? 1 : 0;
        }

        public void SetSelected(bool isSelected) {
            this.tabImage.sprite = isSelected ? this.spriteOn : this.spriteOff;
            // A selected tab gets sorting order 3 and an unselected one gets 2, which puts the
            // selected tab above its neighbours.
            this.canvas.sortingOrder = isSelected ? 3 : 2;
        }
    }
}
