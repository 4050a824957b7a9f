/*
 * Builds the item scroll view in code. A root rect is sized from the parameters and pinned to the
 * parent's bottom-right corner. A background group is made of prefab pieces loaded by path. The
 * scroll view prefab is configured as a horizontal, masked list with an optional horizontal scroll
 * bar. InstantiateItemScrollView runs these steps in order, since the base and the scroll view are
 * created as children of the root.
 */
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common;
using Belretec.Common.UI.SavingScroll;

namespace Belretec.Item.UI.ItemSelector
{
    public class ItemScrollViewInstantiater : PrefabInstantiater
    {
        /// <summary>
        /// Reference resolution: the default root width here, and the basis for screen scaling in
        /// ItemScrollViewParameters.
        /// </summary>
        public static readonly Vector2 DefaultScreenSize = new Vector2(1920, 1080);

        // パス設定
        private const string UIPrefabDir = "Prefabs/Card/ScrollView/";
        private const string PartsDir = "Prefabs/Card/ScrollView/";
        private const string ScrollBasePrefabPath = UIPrefabDir + "ScrollBase";
        private const string BottomBarPrefabPath = UIPrefabDir + "ScrollBottomBar";
        private const string MiddleBarPrefabPath = UIPrefabDir + "ScrollMiddleBar";
        private const string TopBarPrefabPath = UIPrefabDir + "ScrollTopBar";
        private const string DecorationLeftPrefabPath = UIPrefabDir + "ScrollDecorationLeft";
        private const string DecorationRightPrefabPath = UIPrefabDir + "ScrollDecorationRight";
        private const string ScrollBarPrefabPath = UIPrefabDir + "ScrollBar";

        /// <summary>
        /// Itemの部分の上は画像に書かれてる装飾の
        /// マージン込で265
        /// </summary>
        public const float ScrollRowHeight = 265f;

        /// <summary>
        /// ScrollBarの高さ
        /// </summary>
        public const float ScrollBarHeight = 40f;

        /// <summary>
        /// ItemScrollをparentTransformの子として作成し、
        /// パラメータに応じて設定して返す
        /// </summary>
        public static T InstantiateItemScrollView<T>(Transform parentTransform, T scrollViewPrefab, ItemScrollViewParameters parameters) where T : ItemScrollView
        {
            var rootTransform = CreateRoot(parentTransform, parameters);

            // アイテム第一～三段の表示されるコンテナの作成
            CreateBase(rootTransform, parameters);

            // アイテムスクロールを作成
            var scrollView = CreateScrollView<T>(rootTransform, scrollViewPrefab, parameters);

            return scrollView;
        }

        /// <summary>
        /// Height is one 265-unit row per RowCount, plus the bar when enabled. For example,
        /// RowCount 3 with the bar on and scrollViewBottomY 63 gives height 3 × 265 + 40 = 835 and
        /// bottomY 63 − 40 = 23. The root therefore grows downward by the bar height while its top
        /// stays at 63 + 795 = 858.
        /// </summary>
        private static RectTransform CreateRoot(Transform parentTransform, ItemScrollViewParameters parameters)
        {
            // 親部分の大きさ、位置決定
            float width = parameters.width != 0 ? parameters.width : DefaultScreenSize.x;
            float height = parameters.RowCount * ScrollRowHeight;
            float bottomY = parameters.scrollViewBottomY;

            if (parameters.scrollBarEnabled)
            {
                height += ScrollBarHeight;
                bottomY -= ScrollBarHeight;
            }

            var rootTransform = CreateEmptyObject(width, height, parentTransform, "ScrollView");
            // Anchor and pivot at the parent's bottom-right corner, so anchoredPosition is an
            // offset from that corner and the root extends leftward by its width.
            rootTransform.anchorMin = new Vector2(1, 0);
            rootTransform.anchorMax = new Vector2(1, 0);
            rootTransform.pivot = new Vector2(1, 0);
            rootTransform.anchoredPosition = new Vector2(0, bottomY);

            return rootTransform;
        }

        private static void CreateBase(RectTransform rootTransform, ItemScrollViewParameters parameters)
        {
            // 親部分作成（背景と区切り線部分）
            var baseTransform = CreateEmptyObject(rootTransform, "Base");

            if (parameters.decorationEnabled)
            {
                Create<RectTransform>(DecorationLeftPrefabPath, baseTransform);
                Create<RectTransform>(DecorationRightPrefabPath, baseTransform);
            }

            Create<RectTransform>(ScrollBasePrefabPath, baseTransform);
            Create<RectTransform>(TopBarPrefabPath, baseTransform);
            Create<RectTransform>(BottomBarPrefabPath, baseTransform);
        }

        private static T CreateScrollView<T>(RectTransform rootTransform, T scrollViewPrefab, ItemScrollViewParameters parameters) where T : ItemScrollView
        {
            // ここから設定
            var scrollView = Create<T>(scrollViewPrefab.gameObject, rootTransform);
            // linedUpLimit takes RowCount, the same count that sized the root in CreateRoot.
            scrollView.linedUpLimit = parameters.RowCount;
            scrollView.directionToArrange = SavingScrollView.Axis.Horizontal;
            scrollView.itemWidth = 480f;
            scrollView.itemHeight = 221f; // 265 - 22 - 22
            scrollView.horizontalItemInterval = 90f;
            scrollView.verticalItemInterval = 46f;
            scrollView.leftMargin = 150f;
            scrollView.rightMargin = 150f;
            scrollView.topMargin = 0f;
            scrollView.bottomMargin = 0f;

            // GetOrAddComponent reuses a ScrollRect or Mask already on the prefab. Scrolling is
            // horizontal only.
            var scrollRect = scrollView.gameObject.GetOrAddComponent<ScrollRect>();
            scrollView.SetScrollRect(scrollRect);
            scrollRect.horizontal = true;
            scrollRect.vertical = false;

            var mask = scrollView.gameObject.GetOrAddComponent<Mask>();
            // The mask clips items to the view without drawing its own graphic.
            mask.showMaskGraphic = false;

            // スクロールバー設定
            if (parameters.scrollBarEnabled)
            {
                var scrollBar = Create<HorizontalScrollBar>(ScrollBarPrefabPath, rootTransform);
                scrollBar.SetScrollView(scrollView);
                var rectTransform = scrollBar.gameObject.GetComponent<RectTransform>();
                // The bar's height is forced to ScrollBarHeight, matching the space CreateRoot
                // added for it; its width stays as the prefab set it.
                rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, ScrollBarHeight);
            }

            return scrollView;
        }
    }
}
