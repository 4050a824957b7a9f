/*
 * Creates window prefabs under a parent rect, checking first that the parent is at least twice the
 * frame thickness in each direction. The standard and paper windows are taken from the
 * ResidentPrefabs instance when it holds them and are otherwise loaded by path with a warning. The
 * message window is always loaded by path, without the size check. Debug here resolves to the
 * game's Belretec.Debug, so these warnings are dropped while SquelchLogs is set.
 */
using System;
using UnityEngine;

namespace Belretec.Common.UI
{
    /// <summary>
    /// Base of the window instantiaters: a window is laid over its parent's rect, so the parent
    /// has to be larger than the window's frame.
    /// </summary>
    public class WindowPrefabInstantiater : PrefabInstantiater
    {
        /// <summary>
        /// Each frame size is counted twice, once per side: with 100, a 150 x 300 parent fails
        /// because 150 is below 200. The result only reports the check.
        /// </summary>
        public static bool CheckParentSize(RectTransform parentTransform, float verticalFrameWidth, float horizontalFrameHeight)
        {
            var size = parentTransform.rect.size;
            if (size.x < verticalFrameWidth * 2 || size.y < horizontalFrameHeight * 2)
            {
                Debug.LogWarning("window parent {0} ({1} x {2}) is smaller than its frame".Fmt(parentTransform.name, size.x, size.y));
                return false;
            }
            return true;
        }
    }

    public class WindowInstantiater : WindowPrefabInstantiater
    {
        private const string PrefabPath = "Prefabs/Common/UI/Window";

        private const float VerticalFrameWidth = 100;

        private const float HorizontalFrameHeight = 100;

        public static Window CreateWindow(RectTransform windowRectTransform, string title)
        {
            var window = CreateWindow(windowRectTransform, true);
            window.SetTitle(title);
            return window;
        }

        public static Window CreateWindow(RectTransform windowRectTransform, Action onClose, string title)
        {
            // Built through the overload with the title shown and no close action, then the close
            // button is set up with the given action.
            var window = CreateWindow(windowRectTransform, title);
            window.ShowCloseButton(onClose, true);
            return window;
        }

        /// <summary>
        /// The close button shows only with an action.
        /// </summary>
        public static Window CreateWindow(RectTransform windowRectTransform, bool showTitle, Action onClose = null)
        {
            // The result is not used; a window is created even under an undersized parent.
            CheckParentSize(windowRectTransform, VerticalFrameWidth, HorizontalFrameHeight);
            Window window;
            // Both the instance and its prefab must be present; otherwise the prefab is loaded
            // from PrefabPath.
            if (ResidentPrefabs.Instance != null && ResidentPrefabs.Instance.WindowPrefab != null)
            {
                window = CreateByComponent<Window>(ResidentPrefabs.Instance.WindowPrefab, windowRectTransform);
            }
            else
            {
                Debug.LogWarning("load and build {0}. cannot find {1}".Fmt(typeof(Window).Name, typeof(ResidentPrefabs).Name));
                window = Create<Window>(PrefabPath, windowRectTransform);
            }
            window.ShowTitle(showTitle);
            // The close button is shown only when an action is given, and a null action hides it.
            window.ShowCloseButton(onClose, onClose != null);
            return window;
        }
    }

    public class PaperWindowInstantiater : WindowPrefabInstantiater
    {
        private const string PrefabPath = "Prefabs/Common/UI/PaperWindow";

        private const float VerticalFrameWidth = 30;

        private const float HorizontalFrameHeight = 30;

        public static RectTransform CreateWindow(RectTransform parentTransform)
        {
            // Same check as the standard window but with a 30 frame, so the parent must be at
            // least 60 x 60.
            CheckParentSize(parentTransform, VerticalFrameWidth, HorizontalFrameHeight);
            if (ResidentPrefabs.Instance != null && ResidentPrefabs.Instance.PaperWindowPrefab != null)
            {
                return CreateByComponent<RectTransform>(ResidentPrefabs.Instance.PaperWindowPrefab, parentTransform);
            }
            Debug.LogWarning("load and build {0}. cannot find {1}".Fmt("PaperWindow", typeof(ResidentPrefabs).Name));
            return Create<RectTransform>(PrefabPath, parentTransform);
        }
    }

    public class MessageWindowInstantiater : WindowPrefabInstantiater
    {
        private const string PrefabPath = "Prefabs/Common/UI/MessageWindow";

        public static MessageWindow CreateWindow(RectTransform parentTransform)
        {
            // Loaded by path with no size check and no resident prefab lookup.
            return Create<MessageWindow>(PrefabPath, parentTransform);
        }
    }
}
