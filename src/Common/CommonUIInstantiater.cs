/*
 * Static factory for shared screen UI: backgrounds, side pillars, title and subtitle bars, back
 * and home buttons, growth bars, the empty-list message and boost info. Most parts come in two
 * forms. One clones a fixed prefab path under UIPrefabDir through Create. A "UsingPrefab" variant
 * clones a component the caller supplies through CreateByComponent. Both forms then run the same
 * private setup helper, so the results are configured the same way. Card-list pillars and pillar
 * bars instead take their prefabs from the CardListPillarAssets singleton.
 */
using UnityEngine;
using UnityEngine.UI;
using Belretec.Card.UI;
using Belretec.Card.UI.BackButton;
using Belretec.Card.UI.HomeButton;
using Belretec.Card.UI.Title;
using Belretec.Common.UI;
using Belretec.Common.UI.PartsBuilder;

namespace Belretec.Common
{
	public class CommonUIInstantiater : PrefabInstantiater
	{
		/// <summary>
		/// Public, so other code can build paths in this folder; const concatenation is done at
		/// compile time.
		/// </summary>
		public const string UIPrefabDir = "Prefabs/Common/UI/";
		private const string BackgroundPrefabPath = UIPrefabDir + "TilePatternBackground";
		private const string FullScreenPillarPrefabPath = UIPrefabDir + "FullScreenPillar";
		private const string CardListPillarPrefabPath = UIPrefabDir + "CardListPillar";
		/// <summary>
		/// Applied as a horizontal anchored offset: +5.5 on the left pillar and -5.5 on the
		/// mirrored right pillar.
		/// </summary>
		private const float FullScreenPillarCorrectionX = 5.5f;
		private const string TitleBarPrefabPath = UIPrefabDir + "TitleBar";
		private const string SubTitlePrefabPath = UIPrefabDir + "SubTitle";
		private const string CloseButtonPrefabPath = UIPrefabDir + "CloseButton";
		private const string BackButtonPrefabPath = UIPrefabDir + "BackButton";
		private const string HomeButtonPrefabPath = UIPrefabDir + "HomeButton";
		private const string ExperienceBarPrefabPath = UIPrefabDir + "ExperienceBar";
		private const string RarityBarPrefabPath = UIPrefabDir + "RarityBar";
		private const string CircleBadgePrefabPath = UIPrefabDir + "CircleBadge";
		private const string PillarTopBarPrefabPath = UIPrefabDir + "PillarTopBar";
		private const string PillarBottomBarPrefabPath = UIPrefabDir + "PillarBottomBar";
		private const string EmptyScrollViewMessagePath = UIPrefabDir + "EmptyScrollViewMessage";
		private const string BoostInfoPrefabPath = UIPrefabDir + "BoostInfoUI";

		public static TilePatternBackground UIBackground(Transform parentTransform)
		{
			return Create<TilePatternBackground>(BackgroundPrefabPath, parentTransform);
		}

		public static TilePatternBackground UIBackgroundUsingPrefab(TilePatternBackground tilePatternBackgroundPrefab, Transform parentTransform)
		{
			return CreateByComponent<TilePatternBackground>(tilePatternBackgroundPrefab, parentTransform);
		}

		/// <summary>
		/// Clones the given background, then applies one fixed bright/dark colour pair and the
		/// Spotlight effect through SetUIBackgroundColor.
		/// </summary>
		public static TilePatternBackground CardUIBackgroundUsingPrefab(TilePatternBackground tilePatternBackgroundPrefab, Transform parentTransform)
		{
			var uiBackground = UIBackgroundUsingPrefab(tilePatternBackgroundPrefab, parentTransform);
			SetUIBackgroundColor(uiBackground, new Color32(175,123,80,255), new Color32(91,58,38,255), BackgroundEffectType.Spotlight);
			return uiBackground;
		}

		/// <summary>
		/// The colours are applied before the effect type. A null uiBackground throws
		/// NullReferenceException on the first call.
		/// </summary>
		public static void SetUIBackgroundColor(TilePatternBackground uiBackground, Color32 bright, Color32 dark, BackgroundEffectType effectType)
		{
			uiBackground.SetColorImmediately(bright, dark);
			uiBackground.SetEffectType(effectType);
		}

		/// <summary>
		/// Returns the pillar without anchors; LeftFullScreenPillar and RightFullScreenPillar apply
		/// the side-specific layout afterwards.
		/// </summary>
		private static RectTransform FullScreenPillar(Transform parentTransform)
		{
			return Create<RectTransform>(FullScreenPillarPrefabPath, parentTransform);
		}

		public static RectTransform LeftFullScreenPillar(Transform parentTransform)
		{
			var rectTransform = FullScreenPillar(parentTransform);
			SetLeftFullScreenPillarAnchor(rectTransform);
			return rectTransform;
		}

		public static RectTransform LeftFullScreenPillarUsingPrefab(RectTransform pillarPrefab, Transform parentTransform)
		{
			var rectTransform = CreateByComponent<RectTransform>(pillarPrefab, parentTransform);
			SetLeftFullScreenPillarAnchor(rectTransform);
			return rectTransform;
		}

		/// <summary>
		/// Anchors (0,0) to (0,1) pin the pillar to the parent's left edge and stretch it to full
		/// height. It is then nudged right by the correction value.
		/// </summary>
		private static void SetLeftFullScreenPillarAnchor(RectTransform rectTransform)
		{
			rectTransform.anchorMin = Vector2.zero;
			rectTransform.anchorMax = Vector2.up;
			rectTransform.anchoredPosition = new Vector2(FullScreenPillarCorrectionX, 0.0f);
		}

		public static RectTransform RightFullScreenPillar(Transform parentTransform)
		{
			var rectTransform = FullScreenPillar(parentTransform);
			SetRightFullScreenPillarAnchor(rectTransform);
			return rectTransform;
		}

		public static RectTransform RightFullScreenPillarUsingPrefab(RectTransform pillarPrefab, Transform parentTransform)
		{
			var rectTransform = CreateByComponent<RectTransform>(pillarPrefab, parentTransform);
			SetRightFullScreenPillarAnchor(rectTransform);
			return rectTransform;
		}

		/// <summary>
		/// Anchors (1,0) to (1,1) pin the pillar to the right edge. The -1 X scale mirrors the same
		/// prefab used on the left. The offset is negated to match.
		/// </summary>
		private static void SetRightFullScreenPillarAnchor(RectTransform rectTransform)
		{
			rectTransform.anchorMin = Vector2.right;
			rectTransform.anchorMax = Vector2.one;
			rectTransform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
			rectTransform.anchoredPosition = new Vector2(-FullScreenPillarCorrectionX, 0.0f);
		}

		/// <summary>
		/// No null check is made on CardListPillarAssets.Instance, so the singleton and its prefab
		/// must exist before any card-list pillar or pillar bar is built.
		/// </summary>
		private static RectTransform CardListPillar(Transform parentTransform)
		{
			return CreateByComponent<RectTransform>(CardListPillarAssets.Instance.CardListPillarPrefab, parentTransform);
		}

		/// <summary>
		/// Only the anchors are set here, with no flip or offset.
		/// CardScrollInstantiater.AdjustPillar later sets the pivot and shortens the height.
		/// </summary>
		public static RectTransform LeftCardListPillar(Transform parentTransform)
		{
			var rectTransform = CardListPillar(parentTransform);
			rectTransform.anchorMin = Vector2.zero;
			rectTransform.anchorMax = Vector2.up;
			return rectTransform;
		}

		public static RectTransform RightCardListPillar(Transform parentTransform)
		{
			var rectTransform = CardListPillar(parentTransform);
			rectTransform.anchorMin = Vector2.right;
			rectTransform.anchorMax = Vector2.one;
			return rectTransform;
		}

		/// <summary>
		/// Top and bottom bars keep whatever anchors their prefabs carry.
		/// </summary>
		public static RectTransform PillarTopBar(Transform parentTransform)
		{
			return CreateByComponent<RectTransform>(CardListPillarAssets.Instance.PillarTopBarPrefab, parentTransform);
		}

		public static RectTransform PillarBottomBar(Transform parentTransform)
		{
			return CreateByComponent<RectTransform>(CardListPillarAssets.Instance.PillarBottomBarPrefab, parentTransform);
		}

		public static TitleBarBuilder TitleBar(Transform parentTransform)
		{
			var titleBar = Create<TitleBarBuilder>(TitleBarPrefabPath, parentTransform);
			return titleBar;
		}

		public static TitleBarBuilder TitleBarUsingPrefab(TitleBarBuilder titleBarPrefab, Transform parentTransform)
		{
			var titleBar = CreateByComponent<TitleBarBuilder>(titleBarPrefab, parentTransform);
			return titleBar;
		}

		/// <summary>
		/// The subtitle is optional. Both title and subtitle are passed straight to InitByString on
		/// the new bar.
		/// </summary>
		public static TitleBarBuilder TitleBarByString(Transform parentTransform, string title, string subtitle = "")
		{
			var titleBar = Create<TitleBarBuilder>(TitleBarPrefabPath, parentTransform);
			titleBar.InitByString(title, subtitle);
			return titleBar;
		}

		/// <summary>
		/// Same as TitleBarByString, except that the title comes from an image path via
		/// InitByImagePath.
		/// </summary>
		public static TitleBarBuilder TitleBarByImagePath(Transform parentTransform, string imagePath, string subtitle = "")
		{
			var titleBar = Create<TitleBarBuilder>(TitleBarPrefabPath, parentTransform);
			titleBar.InitByImagePath(imagePath, subtitle);
			return titleBar;
		}

		public static SubTitleBuilder SubTitle(Transform parentTransform, string subTitleString)
		{
			var subTitle = Create<SubTitleBuilder>(SubTitlePrefabPath, parentTransform);
			SetSubTitle(subTitle, subTitleString);
			return subTitle;
		}

		public static SubTitleBuilder SubTitleUsingPrefab(SubTitleBuilder subTitlePrefab, Transform parentTransform, string subTitleString)
		{
			var subTitle = CreateByComponent<SubTitleBuilder>(subTitlePrefab, parentTransform);
			SetSubTitle(subTitle, subTitleString);
			return subTitle;
		}

		private static void SetSubTitle(SubTitleBuilder subTitle, string subTitleString)
		{
			subTitle.SetSubTitle(subTitleString);
		}

		/// <summary>
		/// The type is fully qualified because, inside this class, the simple name BackButton
		/// resolves to this method rather than to the type.
		/// </summary>
		public static Belretec.Card.UI.BackButton.BackButton BackButton(Transform parentTransform, IBackButtonOwner owner)
		{
			var backButton = Create<Belretec.Card.UI.BackButton.BackButton>(BackButtonPrefabPath, parentTransform);
			// The owner is bound through Init before the button is returned, so callers get a
			// ready button.
			SetBackButton(backButton, owner);
			return backButton;
		}

		public static Belretec.Card.UI.BackButton.BackButton BackButtonUsingPrefab(Belretec.Card.UI.BackButton.BackButton backButtonPrefab, Transform parentTransform, IBackButtonOwner owner)
		{
			var backButton = CreateByComponent<Belretec.Card.UI.BackButton.BackButton>(backButtonPrefab, parentTransform);
			SetBackButton(backButton, owner);
			return backButton;
		}

		private static void SetBackButton(Belretec.Card.UI.BackButton.BackButton backButton, IBackButtonOwner owner)
		{
			backButton.Init(owner);
		}

		/// <summary>
		/// Fully qualified for the same reason as BackButton; the owner is bound through Init.
		/// </summary>
		public static Belretec.Card.UI.HomeButton.HomeButton HomeButton(Transform parentTransform, IHomeButtonOwner owner)
		{
			var homeButton = Create<Belretec.Card.UI.HomeButton.HomeButton>(HomeButtonPrefabPath, parentTransform);
			SetHomeButton(homeButton, owner);
			return homeButton;
		}

		public static Belretec.Card.UI.HomeButton.HomeButton HomeButtonUsingPrefab(Belretec.Card.UI.HomeButton.HomeButton homeButtonPrefab, Transform parentTransform, IHomeButtonOwner owner)
		{
			var homeButton = CreateByComponent<Belretec.Card.UI.HomeButton.HomeButton>(homeButtonPrefab, parentTransform);
			SetHomeButton(homeButton, owner);
			return homeButton;
		}

		private static void SetHomeButton(Belretec.Card.UI.HomeButton.HomeButton homeButton, IHomeButtonOwner owner)
		{
			homeButton.Init(owner);
		}

		/// <summary>
		/// ExperienceBar and RarityBar return the same component type and differ only in the prefab
		/// path.
		/// </summary>
		public static GrowthParameterBar ExperienceBar(Transform parentTransform)
		{
			var result = Create<GrowthParameterBar>(ExperienceBarPrefabPath, parentTransform);
			return result;
		}

		public static GrowthParameterBar RarityBar(Transform parentTransform)
		{
			var result = Create<GrowthParameterBar>(RarityBarPrefabPath, parentTransform);
			return result;
		}

		/// <summary>
		/// Returns the Text component of the cloned prefab, so callers can set the message
		/// directly.
		/// </summary>
		public static Text EmptyScrollViewMessage(Transform parentTransform)
		{
			var result = Create<Text>(EmptyScrollViewMessagePath, parentTransform);
			return result;
		}

		/// <summary>
		/// Named like its type, so within this class the simple name BoostInfoUI refers to this
		/// method.
		/// </summary>
		public static BoostInfoUI BoostInfoUI(Transform parentTransform)
		{
			return Create<BoostInfoUI>(BoostInfoPrefabPath, parentTransform);
		}
	}
}
