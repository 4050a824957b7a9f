/*
 * A window frame whose parts are all optional serialized references. Each setter or Show method
 * checks its part for null and does nothing when the part is missing, so one prefab can leave
 * parts out. The close button's listener is added once in Awake and reads the onClose field at
 * click time, so SetCloseAction can change the action after setup. SetColor tints only the
 * graphics listed in coloredGraphics.
 */
using System;
using Belretec.Common.UI.Input;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.UI
{
    /// <summary>
    /// The common window frame: a title, a close button and bars, frames and decorations that
    /// are shown or hidden one by one.
    /// </summary>
    public class Window : MonoBehaviour, IWindow
    {
        [SerializeField]
        private Text titleText;

        [SerializeField]
        private GameObject titleObject;

        [SerializeField]
        private ButtonEventTrigger closeButton;

        [SerializeField]
        private GameObject sideDecoration;

        [SerializeField]
        private GameObject topBar;

        [SerializeField]
        private GameObject topFrame;

        [SerializeField]
        private GameObject bottomFrame;

        [SerializeField]
        private GameObject bottomBar;

        [SerializeField]
        private GameObject halfBottomBar;

        [SerializeField]
        private Image background;

        [SerializeField]
        private Sprite blackBackgroundSprite;

        [SerializeField]
        private Sprite normalBackgroundSprite;

        /// <summary>
        /// Starts as an empty array so SetColor loops over nothing when no graphics are assigned.
        /// </summary>
        [SerializeField]
        private Graphic[] coloredGraphics = new Graphic[0];

        [SerializeField]
        private RectTransform cornerDecorationParent;

        /// <summary>
        /// Stays null until SetCloseAction or ShowCloseButton with an action sets it.
        /// </summary>
        private Action onClose;

        public RectTransform CornerDecorationParent
        {
            get { return cornerDecorationParent; }
        }

        private void Awake()
        {
            if (closeButton != null)
            {
                // The lambda reads the field when clicked rather than capturing its current value,
                // so later SetCloseAction calls take effect without re-adding listeners.
                closeButton.onClick.AddListener(() => onClose.SafeCall());
            }
        }

        public void SetTitle(string title)
        {
            if (titleText != null)
            {
                titleText.text = title;
            }
        }

        public void SetTitleFont(Font font)
        {
            if (titleText != null)
            {
                titleText.font = font;
            }
        }

        public void SetTitleColor(Color color)
        {
            if (titleText != null)
            {
                titleText.color = color;
            }
        }

        public void SetTitleStyle(FontStyle style)
        {
            if (titleText != null)
            {
                titleText.fontStyle = style;
            }
        }

        public void SetTitleSize(int fontSize)
        {
            if (titleText != null)
            {
                titleText.fontSize = fontSize;
            }
        }

        public void ShowTitle(bool isShow = true)
        {
            // Prefers the title container and falls back to the text's own object; with neither
            // assigned nothing changes.
            SetActive(titleObject != null ? titleObject : (titleText != null ? titleText.gameObject : null), isShow);
        }

        public void ShowCloseButton(bool isShow = true)
        {
            SetActive(closeButton != null ? closeButton.gameObject : null, isShow);
        }

        public void ShowCloseButton(Action onClose, bool isShow = true)
        {
            // The action is stored before the button is shown, so it is in place by the first
            // click the button can receive.
            SetCloseAction(onClose);
            ShowCloseButton(isShow);
        }

        public void SetCloseAction(Action onClose)
        {
            this.onClose = onClose;
        }

        /// <summary>
        /// With autoFit the decoration is stretched over the whole window.
        /// </summary>
        public void ShowSideDecoration(bool isShow = true, bool autoFit = true)
        {
            SetActive(sideDecoration, isShow);
            // Stretching happens only when the decoration is shown; hiding it leaves its layout as
            // it was.
            if (isShow && autoFit && sideDecoration != null)
            {
                var rect = sideDecoration.transform as RectTransform;
                if (rect != null)
                {
                    // Anchors 0 to 1 with zero offsets make the rect fill its parent exactly.
                    rect.anchorMin = Vector2.zero;
                    rect.anchorMax = Vector2.one;
                    rect.offsetMin = Vector2.zero;
                    rect.offsetMax = Vector2.zero;
                }
            }
        }

        public void ShowTopBar(bool isShow = true)
        {
            SetActive(topBar, isShow);
        }

        public void ShowTopFrame(bool isShow = true)
        {
            SetActive(topFrame, isShow);
        }

        public void ShowBottomFrame(bool isShow = true)
        {
            SetActive(bottomFrame, isShow);
        }

        public void ShowBottomBar(bool isShow = true)
        {
            SetActive(bottomBar, isShow);
        }

        public void ShowHalfBottomBar(bool isShow = true)
        {
            SetActive(halfBottomBar, isShow);
        }

        public void SetBackgroundImage(Sprite sprite)
        {
            if (background != null)
            {
                background.sprite = sprite;
            }
        }

        public void SetBackgroundColor(Color color)
        {
            if (background != null)
            {
                background.color = color;
            }
        }

        public void SetBackgroundImage(bool isBlack)
        {
            // Either sprite may be unassigned, in which case the background's sprite is set to
            // null.
            SetBackgroundImage(isBlack ? blackBackgroundSprite : normalBackgroundSprite);
        }

        public void SetColor(Color color)
        {
            // Null entries in the array are skipped.
            foreach (var graphic in coloredGraphics)
            {
                if (graphic != null)
                {
                    graphic.color = color;
                }
            }
        }

        /// <summary>
        /// Shared null guard for every optional part.
        /// </summary>
        private static void SetActive(GameObject part, bool isShow)
        {
            if (part != null)
            {
                part.SetActive(isShow);
            }
        }
    }
}
