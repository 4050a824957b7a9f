/*
 * Island singleton that exposes the marker canvas's CanvasScaler and four public RectTransforms
 * named for the top, bottom, left and right screen ends.
 */
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Island.UI.IslandMarker {
    public class IslandMarkerUIRoot
        : IslandSingletonMonoBehaviour<IslandMarkerUIRoot> {

        public CanvasScaler canvasScaler;
        public RectTransform ScreenEndTop;
        public RectTransform ScreenEndBottom;
        public RectTransform ScreenEndLeft;
        public RectTransform ScreenEndRight;
    }
}
