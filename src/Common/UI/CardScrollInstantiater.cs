/*
 * Builds a card scroll view in three stages. First comes a root that stretches over the parent.
 * Next is a "Base" child with the scroll background, top bar, optional title, bottom bar, optional
 * counter and side pillars. Last, the scroll view prefab is cloned under the scroll background.
 * The parameters object carries the options in and also gets the created bottom bar and counter
 * written back, so callers read those from it after InstantiateCardScrollView returns.
 * CreateScrollView adds scrolling and masking at runtime and can shrink the view to make room for
 * a scroll bar.
 */
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common.UI.SavingScroll;

namespace Belretec.Common.UI
{
	public class CardScrollInstantiater : PrefabInstantiater
	{
		private const string UIPrefabDir = "Prefabs/Card/ScrollView/";
		private const string ScrollViewDir = UIPrefabDir + "View/";
		private const string OwnedCardListScrollViewPrefabPath = ScrollViewDir + "OwnedCardListScrollView";
		private const string RepatrationScrollViewPrefabPath = ScrollViewDir + "RepatrationPaletteView";

		/// <summary>
		/// Parts live directly in the scroll-view folder, while whole views sit in its "View/"
		/// subfolder.
		/// </summary>
		private const string PartsDir = UIPrefabDir;
		private const string ScrollBasePrefabPath = PartsDir + "ScrollBase";
		private const string BottomBarPrefabPath = PartsDir + "ScrollBottomBar";
		private const string TopBarPrefabPath = PartsDir + "ScrollTopBar";
		private const string CounterPrefabPath = PartsDir + "ScrollCounter";
		private const string HorizontalScrollBarPrefabPath = PartsDir + "HorizontalScrollBar";
		private const string VerticalScrollBarPrefabPath = PartsDir + "VerticalScrollBar";
		private const string SortMenuButtonPrefabPath = PartsDir + "SortAndOrderButton";
		private const string SortMenuCallerPrefabPath = PartsDir + "SortMenuCaller";
		private const string FilterMenuButtonPrefabPath = PartsDir + "FilterMenuButton";
		private const string FilterMenuCallerPrefabPath = PartsDir + "FilterMenuCaller";
		private const string TitlePrefabPath = PartsDir + "ScrollViewTitle";

		/// <summary>
		/// The order is required, because each stage parents to the result of the one before. Note
		/// that the view is placed under the scroll base returned by CreateBase, not under the
		/// "Base" object.
		/// </summary>
		public static T InstantiateCardScrollView<T>(Transform parentTransform, T scrollViewPrefab, CardScrollViewParameters parameters) where T : CardScrollView
		{
			var rootTransform = CreateRoot(parentTransform, parameters);
			var scrollBase = CreateBase(rootTransform, parameters);
			var scrollView = CreateScrollView(scrollBase, scrollViewPrefab, parameters);
			return scrollView;
		}

		/// <summary>
		/// Anchors 0 to 1 with zero sizeDelta make the root fill its parent exactly. The pivot is
		/// at the bottom centre.
		/// </summary>
		private static RectTransform CreateRoot(Transform parentTransform, CardScrollViewParameters parameters)
		{
			var root = CreateEmptyObject(0, 0, parentTransform, "ScrollView");
			root.anchorMin = new Vector2(0f, 0f);
			root.anchorMax = new Vector2(1f, 1f);
			root.pivot = new Vector2(0.5f, 0);
			root.sizeDelta = Vector2.zero;
			return root;
		}

		private static RectTransform CreateBase(RectTransform rootTransform, CardScrollViewParameters parameters)
		{
			var baseObject = CreateEmptyObject(rootTransform, "Base");
			var scrollBase = ScrollBase(baseObject);
			var topBar = ScrollTopBar(baseObject);
			var title = CreateTitle(baseObject, parameters);
			// With a title, the scroll base loses the title's height. For example, a base of
			// height 800 and a title of height 60 leave 740.
			if (title != null)
			{
				var titleTransform = title.transform as RectTransform;
				var scrollBaseSize = scrollBase.sizeDelta;
				scrollBaseSize.y -= titleTransform.sizeDelta.y;
				scrollBase.sizeDelta = scrollBaseSize;
			}

			var bottomBar = ScrollBottomBar(baseObject);
			// Written back into the caller's parameters object; any earlier value there is
			// replaced.
			parameters.bottomBar = bottomBar;
			// When the counter is disabled nothing is created, and parameters.counter keeps
			// whatever it held.
			if (parameters.counterEnabled)
			{
				parameters.counter = Create<CardScrollCounter>(CounterPrefabPath, baseObject);
			}

			CreateShortPillar(baseObject, topBar, parameters);
			return scrollBase;
		}

		private static T CreateScrollView<T>(RectTransform rootTransform, T scrollViewPrefab, CardScrollViewParameters parameters) where T : CardScrollView
		{
			var scrollView = Create<T>(scrollViewPrefab.gameObject, rootTransform);
			// Set first, because isHorizontal below is read back from this field.
			scrollView.directionToArrange = parameters.directionToArrange;
			var scrollRect = scrollView.gameObject.AddComponent<ScrollRect>();
			scrollView.SetScrollRect(scrollRect);
			// Only Horizontal counts as horizontal; any other axis value enables vertical
			// scrolling.
			var isHorizontal = scrollView.directionToArrange == SavingScrollView.Axis.Horizontal;
			scrollRect.horizontal = isHorizontal;
			scrollRect.vertical = !isHorizontal;
			// The mask clips the content to the view's graphic; showMaskGraphic false hides that
			// graphic itself.
			var mask = scrollView.gameObject.AddComponent<Mask>();
			mask.showMaskGraphic = false;

			if (parameters.scrollBarEnabled)
			{
				// The view is shrunk on the cross axis by the bar's size, then its anchored
				// position is shifted by half of the shrunk size. For example, a view of height
				// 500 with a bar 40 high becomes 460 high.
				if (isHorizontal)
				{
					var scrollBar = Create<HorizontalScrollBar>(HorizontalScrollBarPrefabPath, rootTransform);
					scrollBar.SetScrollView(scrollView);
					var sizeDelta = scrollView.ViewRectTransform.sizeDelta;
					sizeDelta.y -= scrollBar.AreaRectTransform.rect.height;
					scrollView.ViewRectTransform.sizeDelta = sizeDelta;
					var pos = scrollView.ViewRectTransform.anchoredPosition;
					pos.y -= sizeDelta.y / 2;
					scrollView.ViewRectTransform.anchoredPosition = pos;
				}
				else
				{
					var scrollBar = Create<VerticalScrollBar>(VerticalScrollBarPrefabPath, rootTransform);
					scrollBar.SetScrollView(scrollView);
					var sizeDelta = scrollView.ViewRectTransform.sizeDelta;
					sizeDelta.x -= scrollBar.AreaRectTransform.rect.width;
					scrollView.ViewRectTransform.sizeDelta = sizeDelta;
					var pos = scrollView.ViewRectTransform.anchoredPosition;
					pos.x += sizeDelta.x / 2;
					scrollView.ViewRectTransform.anchoredPosition = pos;
				}
			}

			// Runs last, after the axis, scroll bar and view size are final.
			scrollView.ResetLineCount();
			return scrollView;
		}

		public static RectTransform ScrollBase(RectTransform parentTransform)
		{
			var result = Create<RectTransform>(ScrollBasePrefabPath, parentTransform);
			return result;
		}

		public static CardScrollTopBar ScrollTopBar(RectTransform parentTransform)
		{
			var result = Create<CardScrollTopBar>(TopBarPrefabPath, parentTransform);
			return result;
		}

		public static CardScrollBottomBar ScrollBottomBar(RectTransform parentTransform)
		{
			var result = Create<CardScrollBottomBar>(BottomBarPrefabPath, parentTransform);
			return result;
		}

		/// <summary>
		/// Each side is controlled by its own flag. Pillars are parented to the "Base" object,
		/// alongside the bars.
		/// </summary>
		private static void CreateShortPillar(RectTransform rootTransform, CardScrollTopBar topBar, CardScrollViewParameters parameters)
		{
			if (parameters.leftPillarEnabled)
			{
				var leftPillar = CommonUIInstantiater.LeftCardListPillar(rootTransform);
				AdjustPillar(leftPillar, topBar, RectTransform.Edge.Left);
			}

			if (parameters.rightPillarEnabled)
			{
				var rightPillar = CommonUIInstantiater.RightCardListPillar(rootTransform);
				AdjustPillar(rightPillar, topBar, RectTransform.Edge.Right);
			}
		}

		/// <summary>
		/// The pivot x is 0 for Left, 1 for Right and 0.5 for any other edge; the pivot y is always
		/// 0. With the pivot at the bottom, cutting the height keeps the bottom edge fixed and
		/// lowers the top. For example, 700 minus a top bar of 80 gives 620, so the pillar ends
		/// below the bar.
		/// </summary>
		private static void AdjustPillar(RectTransform pillar, CardScrollTopBar topBar, RectTransform.Edge edgePosition)
		{
			var pivot = new Vector2(0.5f, 0);
			if (edgePosition == RectTransform.Edge.Left)
			{
				pivot.x = 0;
			}
			else if (edgePosition == RectTransform.Edge.Right)
			{
				pivot.x = 1;
			}

			pillar.pivot = pivot;
			var topBarTransform = topBar.topBar;
			var sizeDelta = pillar.sizeDelta;
			sizeDelta.y -= topBarTransform.rect.height;
			pillar.sizeDelta = sizeDelta;
		}
		
		/// <summary>
		/// A null or empty title creates nothing and returns null, and CreateBase then leaves the
		/// scroll base height alone.
		/// </summary>
		private static CardScrollViewTitle CreateTitle(RectTransform parentTransform, CardScrollViewParameters parameters)
		{
			if (parameters.title.IsNullOrEmpty())
			{
				return null;
			}

			var result = Create<CardScrollViewTitle>(TitlePrefabPath, parentTransform);
			result.SetTitle(parameters.title);
			return result;
		}
	}
}
