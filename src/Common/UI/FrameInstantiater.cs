/*
 * Builds a popup window's border, an optional close button and a drop shadow out of Image objects
 * created as children of a given RectTransform. Each piece's size is its size in the artwork
 * scaled by the requested thickness over the artwork's own thickness. That thickness is held in
 * static fields that CreateFrame, CreateCloseButton and CreateWindowShadow set before building, so
 * the last value passed stays in effect. Edges are one pattern texture stretched to a length and
 * rotated per side. Corners are one texture anchored at each corner and mirrored with negative
 * scale.
 */
using UnityEngine;
using UnityEngine.UI;

using Belretec.Common.UI.Input;

namespace Belretec.Common.UI
{
	public class FrameInstantiater : PrefabInstantiater
	{
		#region Constants

		// フレームの太さ
		private const float DefaultFrameWeight = 23.0f;
		/// <summary>
		/// Thickness the frame artwork was drawn at. Dividing the requested thickness by it gives
		/// the scale for every frame piece: the default 23 gives 0.5.
		/// </summary>
		private const float OriginalFrameWeight = 46.0f;

		// 各フレームのサイズ
		private const float OriginalFrameBottomCornerWidth = 300.0f;
		/// <summary>
		/// Sizes at the artwork's original thickness. The static properties below scale them.
		/// </summary>
		private const float OriginalFrameBottomCornerHeight = 300.0f;
		private const float OriginalFrameTopCornerWidth = 300.0f;
		private const float OriginalFrameTopCornerHeight = 300.0f;
		private const float OriginalCloseFrameWidth = 316.0f;
		private const float OriginalCloseFrameHeight = 322.0f;
		private const float OriginalCloseButtonWidth = 160.0f;
		private const float OriginalCloseButtonHeight = 160.0f;

		// 各影のサイズ
		private const float DefaultShadowWeight = 50.0f;
		/// <summary>
		/// Shadow thickness in the artwork. The default of 50 gives a ratio of about 0.355.
		/// </summary>
		private const float OriginalShadowWeight = 141.0f;
		private const float OriginalShadowBottomCornerWidth = 400.0f;
		private const float OriginalShadowBottomCornerHeight = 400.0f;

		// クリック範囲
		private const float ExpandColliderWidth = 144.0f;
		/// <summary>
		/// Size of the transparent hit area added under the close button. Thickness does not scale
		/// it.
		/// </summary>
		private const float ExpandColliderHeight = ExpandColliderWidth;

		// フレームの軸点
		private const float FramePatternPivotX = 0.5f;
		/// <summary>
		/// The pattern's pivot is at the middle of its top edge, so an unrotated strip hangs
		/// downward from its anchor.
		/// </summary>
		private const float FramePatternPivotY = 1.0f;

		private const float FrameBottomCornerPivotX = 0.0f;
		private const float FrameBottomCornerPivotY = 0.0f;

		private const float FrameTopCornerPivotX = 0.065f;
		private const float FrameTopCornerPivotY = 0.85f;

		private const float CloseFramePivotX = 0.78f;
		private const float CloseFramePivotY = 0.76f;

		private const float CloseButtonPivotX = 0.88f;
		private const float CloseButtonPivotY = CloseButtonPivotX;

		//　影の軸点
		private const float ShadowPatternPivotX = 0.5f;
		private const float ShadowPatternPivotY = 1.0f;

		private const float ShadowCornerPivotX = 0.35f;
		private const float ShadowCornerPivotY = 0.645f;

		// テクスチャ
		private const string TexturesDir = "Textures/Common/PopupFrame/";

		private const string FramePatternPath      = TexturesDir + "FramePattern";
		private const string FrameTopCornerPath    = TexturesDir + "FrameTopCorner";
		private const string FrameBottomCornerPath = TexturesDir + "FrameBottomCorner";
		private const string CloseFramePath        = TexturesDir + "CloseFrame";
		private const string CloseButtonPath       = TexturesDir + "CloseButton";
		private const string ShadowPatternPath     = TexturesDir + "FrameShadowGradation";
		private const string ShadowCornerPath      = TexturesDir + "FrameShadowCorner";

		/// <summary>
		/// Stretch spans the whole parent on that axis (anchors 0 to 1). The other values pin both
		/// anchors to one point.
		/// </summary>
		protected enum HorizonalAnchor
		{
			Left,
			Middle,
			Right,
			Stretch
		}

		protected enum VerticalAnchor
		{
			Bottom,
			Middle,
			Top,
			Stretch
		}

		#endregion

		#region Fields

		// Frame

		private static float frameWeight = DefaultFrameWeight;

		/// <summary>
		/// Read again each time a size property is evaluated, so sizes follow whatever frameWeight
		/// was last stored.
		/// </summary>
		private static float FrameWeightRatio { get { return frameWeight / OriginalFrameWeight; } }

		private static float FrameBottomCornerWidth { get { return OriginalFrameBottomCornerWidth * FrameWeightRatio; } }
		private static float FrameBottomCornerHeight { get { return OriginalFrameBottomCornerHeight * FrameWeightRatio; } }

		private static float FrameTopCornerWidth { get { return OriginalFrameTopCornerWidth * FrameWeightRatio; } }
		private static float FrameTopCornerHeight { get { return OriginalFrameTopCornerHeight * FrameWeightRatio; } }
		
		private static float CloseFrameWidth { get { return OriginalCloseFrameWidth * FrameWeightRatio; } }
		private static float CloseFrameHeight { get { return OriginalCloseFrameHeight * FrameWeightRatio; } }

		/// <summary>
		/// The button gets an extra 1.12 factor on top of the thickness ratio. At the default
		/// thickness its side is 160 × 0.5 × 1.12 = 89.6.
		/// </summary>
		private static float CloseButtonWidth { get { return OriginalCloseButtonWidth * FrameWeightRatio * 1.12f; } }
		private static float CloseButtonHeight { get { return OriginalCloseButtonHeight * FrameWeightRatio * 1.12f; } }

		// Shadow

		private static float shadowWeight  = DefaultShadowWeight;

		private static readonly Color ShadowColor = new Color(255.0f, 255.0f, 255.0f, 1);

		/// <summary>
		/// At the default of 50, shadow corners are 400 × 50 / 141, about 141.8 units square.
		/// </summary>
		private static float ShadowWeightRatio { get { return shadowWeight / OriginalShadowWeight; } }

		private static float ShadowCornerWidth { get { return OriginalShadowBottomCornerWidth * ShadowWeightRatio * 1.00f; } }
		private static float ShadowCornerHeight { get { return OriginalShadowBottomCornerHeight * ShadowWeightRatio * 1.00f; } }

		#endregion

		#region Method

		/// <summary>
		/// Only the anchors are set; pivot, position and size stay as they were. For example,
		/// Right/Top puts both anchorMin and anchorMax at (1, 1).
		/// </summary>
		protected static void SetAnchor(RectTransform rt, HorizonalAnchor hAnchor, VerticalAnchor vAnchor)
		{
			var anchor = new Vector2(0.5f, 0.5f);

			switch(hAnchor)
			{
				case HorizonalAnchor.Left:
					anchor.x = 0.0f;
					break;
				case HorizonalAnchor.Middle:
					anchor.x = 0.5f;
					break;
				case HorizonalAnchor.Right:
					anchor.x = 1.0f;
					break;
				case HorizonalAnchor.Stretch:
					// Stretch keeps the 0.5 placeholder. The anchorMin and anchorMax lines below
					// replace it with 0 and 1.
					break;
			}
			switch(vAnchor)
			{
				case VerticalAnchor.Bottom:
					anchor.y = 0;
					break;
				case VerticalAnchor.Middle:
					anchor.y = 0.5f;
					break;
				case VerticalAnchor.Top:
					anchor.y = 1.0f;
					break;
				case VerticalAnchor.Stretch:
					break;
			}

			rt.anchorMin = new Vector2(hAnchor == HorizonalAnchor.Stretch ? 0 : anchor.x, vAnchor == VerticalAnchor.Stretch ? 0 : anchor.y);
			rt.anchorMax = new Vector2(hAnchor == HorizonalAnchor.Stretch ? 1 : anchor.x, vAnchor == VerticalAnchor.Stretch ? 1 : anchor.y);
		}

		/// <summary>
		/// Makes an empty child under the parent, named after the component type unless a name is
		/// given, and adds T to it.
		/// </summary>
		protected static T Create<T>(RectTransform parentTransform, string name = null) where T : MonoBehaviour
		{
			var baseObject = CreateEmptyObject(parentTransform, name ?? typeof(T).Name);

			return baseObject.gameObject.AddComponent<T>();
		}

		/// <summary>
		/// Callers set size and pivot on the returned RectTransform themselves.
		/// </summary>
		protected static RectTransform CreateImage(RectTransform parentTransform, string imagePath, string name = null)
		{
			var image = Create<Image>(parentTransform, name);
			image.LoadOrBlankFromResources(imagePath);

			return image.gameObject.GetOrAddComponent<RectTransform>();
		}

		private static RectTransform CreateFramePattern(RectTransform parentTransform, float length, string name)
		{
			var bottomCornerImageTransform = CreateImage(parentTransform, FramePatternPath, name);
			// Length runs along the strip and frameWeight is its thickness. CreateFrame rotates
			// the strip for the vertical sides.
			bottomCornerImageTransform.sizeDelta = new Vector2(length, frameWeight);
			bottomCornerImageTransform.pivot = new Vector2(FramePatternPivotX, FramePatternPivotY);

			return bottomCornerImageTransform;
		}

		private static RectTransform CreateFrameTopCorner(RectTransform parentTransform, string name)
		{
			var bottomCornerImageTransform = CreateImage(parentTransform, FrameTopCornerPath, name);
			bottomCornerImageTransform.sizeDelta = new Vector2(FrameTopCornerWidth, FrameTopCornerHeight);
			bottomCornerImageTransform.pivot = new Vector2(FrameTopCornerPivotX, FrameTopCornerPivotY);

			return bottomCornerImageTransform;
		}

		private static RectTransform CreateFrameBottomCorner(RectTransform parentTransform, string name)
		{
			var bottomCornerImageTransform = CreateImage(parentTransform, FrameBottomCornerPath, name);
			bottomCornerImageTransform.sizeDelta = new Vector2(FrameBottomCornerWidth, FrameBottomCornerHeight);
			bottomCornerImageTransform.pivot = new Vector2(FrameBottomCornerPivotX, FrameBottomCornerPivotY);

			return bottomCornerImageTransform;
		}

		private static RectTransform CreateCloseFrameImage(RectTransform parentTransform, string name)
		{
			var image = CreateImage(parentTransform, CloseFramePath, name);
			image.sizeDelta = new Vector2(CloseFrameWidth, CloseFrameHeight);
			image.pivot = new Vector2(CloseFramePivotX, CloseFramePivotY);

			return image;
		}

		private static RectTransform CreateCloseButtonImage(RectTransform parentTransform, string name)
		{
			var image = CreateImage(parentTransform, CloseButtonPath, name);
			image.sizeDelta = new Vector2(CloseButtonWidth, CloseButtonHeight);
			image.pivot = new Vector2(CloseButtonPivotX, CloseButtonPivotY);

			return image;
		}

		/// <summary>
		/// A fully transparent Image still receives raycasts, so this child adds an invisible
		/// clickable area centred on its parent.
		/// </summary>
		private static RectTransform CreateCollider(RectTransform parentTransform, string name, float width, float height)
		{
			var colliderTransform = CreateEmptyObject(parentTransform, name);
			SetAnchor(colliderTransform, HorizonalAnchor.Middle, VerticalAnchor.Middle);
			colliderTransform.sizeDelta = new Vector2(width, height);

			var image = colliderTransform.gameObject.AddComponent<Image>();
			image.color = Color.clear;

			return colliderTransform;
		}

		private static RectTransform CreateShadowImage(RectTransform parentTransform, float length, string name)
		{
			var image = CreateImage(parentTransform, ShadowPatternPath, name);
			image.sizeDelta = new Vector2(length, shadowWeight);
			image.pivot = new Vector2(ShadowPatternPivotX, ShadowPatternPivotY);
			image.gameObject.GetComponent<Image>().color = ShadowColor;

			return image;
		}

		private static RectTransform CreateShadowCornerImage(RectTransform parentTransform, string name)
		{
			var image = CreateImage(parentTransform, ShadowCornerPath, name);
			image.sizeDelta = new Vector2(ShadowCornerWidth, ShadowCornerHeight);
			image.pivot = new Vector2(ShadowCornerPivotX, ShadowCornerPivotY);
			image.gameObject.GetComponent<Image>().color = ShadowColor;

			return image;
		}

		/// <summary>
		/// The thickness is stored first because every size property below reads it. The parent's
		/// rect must already have its final size: edge lengths are computed once from it, and the
		/// edges keep point anchors, so they do not follow later resizes.
		/// </summary>
		public static void CreateFrame(RectTransform parentTransform, float frameWeight = DefaultFrameWeight)
		{
			// フレームの太さ
			FrameInstantiater.frameWeight = frameWeight;

			var parentWidth = parentTransform.rect.width;
			var parentHeight = parentTransform.rect.height;

			var frame = CreateEmptyObject(parentTransform, "Frame");

			// Edges are the parent's size minus part of the corner sizes. With a 600 × 400 parent
			// at default thickness, corners are 150, so horizontal = 600 − 100 = 500 and vertical
			// = 400 − (150 + 150) / 3 = 300.
			var horizonalLength = parentWidth - FrameTopCornerWidth * 2 / 3;
			var verticalLength = parentHeight - (FrameTopCornerHeight + FrameBottomCornerHeight) / 3;

			var top = CreateFramePattern(frame, horizonalLength, "Top");
			SetAnchor(top, HorizonalAnchor.Middle, VerticalAnchor.Top);

			var leftTop = CreateFramePattern(frame, verticalLength, "Left");
			SetAnchor(leftTop, HorizonalAnchor.Left, VerticalAnchor.Middle);
			// The rotations of 90 (left), 180 (bottom) and 270 (right) turn the top-style strip
			// around its pivot. Each strip's thickness then still extends inward from its own
			// side.
			leftTop.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));

			var bottom = CreateFramePattern(frame, horizonalLength, "Bottom");
			SetAnchor(bottom, HorizonalAnchor.Middle, VerticalAnchor.Bottom);
			bottom.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));

			var right = CreateFramePattern(frame, verticalLength, "Right");
			SetAnchor(right, HorizonalAnchor.Right, VerticalAnchor.Middle);
			right.localRotation = Quaternion.Euler(new Vector3(0, 0, 270));

			var leftTopCorner = CreateFrameTopCorner(frame, "LeftTop");
			SetAnchor(leftTopCorner, HorizonalAnchor.Left, VerticalAnchor.Top);

			var rightTopCorner = CreateFrameTopCorner(frame, "RightTop");
			SetAnchor(rightTopCorner, HorizonalAnchor.Right, VerticalAnchor.Top);
			// Negative x scale mirrors the left corner around its pivot. This flips both the
			// artwork and the 0.065 pivot offset to suit the right side.
			rightTopCorner.localScale = new Vector3(-1, 1, 1);

			var leftBottomCorner = CreateFrameBottomCorner(frame, "LeftBottom");
			SetAnchor(leftBottomCorner, HorizonalAnchor.Left, VerticalAnchor.Bottom);

			var rightButtonCorner = CreateFrameBottomCorner(frame, "RightBottom");
			SetAnchor(rightButtonCorner, HorizonalAnchor.Right, VerticalAnchor.Bottom);
			rightButtonCorner.localScale = new Vector3(-1, 1, 1);
		}

		/// <summary>
		/// Builds the frame, then the close button on the same parent, both with the same
		/// thickness.
		/// </summary>
		public static void CreateFrame(RectTransform parentTransform, System.Action onClose, float frameWeight = DefaultFrameWeight)
		{
			CreateFrame(parentTransform, frameWeight);
			CreateCloseButton(parentTransform, onClose, frameWeight);
		}

		/// <summary>
		/// The close frame is created before the button, so the button, as the later sibling, draws
		/// on top. The 144-unit transparent child enlarges the area that hits the button's object.
		/// </summary>
		private static void CreateCloseButton(RectTransform parentTransform, System.Action onClose, float frameWeight = DefaultFrameWeight)
		{
			// フレームの太さ
			FrameInstantiater.frameWeight = frameWeight;

			var closeFrame = CreateCloseFrameImage(parentTransform, "CloseFrame");
			SetAnchor(closeFrame, HorizonalAnchor.Right, VerticalAnchor.Top);

			var closeButton = CreateCloseButtonImage(parentTransform, "CloseButton");
			SetAnchor(closeButton, HorizonalAnchor.Right, VerticalAnchor.Top);

			CreateCollider(closeButton, "ExpandCollider", ExpandColliderWidth, ExpandColliderHeight);

			var cancelButton = closeButton.gameObject.AddComponent<CancelButtonEventTrigger>();
			// onClose is called inside a lambda, so a null onClose only fails when the button is
			// clicked.
			cancelButton.onClick.AddListener(() => { onClose(); });
		}

		/// <summary>
		/// Mirrors the CreateFrame layout with the shadow textures. The rotations here are 180 for
		/// top, 270 for left, none for bottom and 90 for right, so each gradient strip extends
		/// outward from the window edge instead of inward.
		/// </summary>
		public static void CreateWindowShadow(RectTransform parentTransform, float shadowWeight = DefaultShadowWeight)
		{
			// 影の太さ
			FrameInstantiater.shadowWeight = shadowWeight;

			var parentWidth = parentTransform.rect.width;
			var parentHeight = parentTransform.rect.height;

			var frame = CreateEmptyObject(parentTransform, "Shadow");

			// At the default shadow thickness the corners are about 141.8, so edges are about 184
			// shorter than the width (0.65 × 2 × 141.8). They are about 183 shorter than the
			// height (0.645 × 2 × 141.8).
			var horizonalLength = parentWidth - 0.65f * ShadowCornerWidth * 2;
			var verticalLength = parentHeight - ShadowCornerPivotY * ShadowCornerHeight * 2;

			var top = CreateShadowImage(frame, horizonalLength, "Top");
			SetAnchor(top, HorizonalAnchor.Middle, VerticalAnchor.Top);
			top.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));

			var left = CreateShadowImage(frame, verticalLength, "Left");
			SetAnchor(left, HorizonalAnchor.Left, VerticalAnchor.Middle);
			left.localRotation = Quaternion.Euler(new Vector3(0, 0, 270));

			var bottom = CreateShadowImage(frame, horizonalLength, "Bottom");
			SetAnchor(bottom, HorizonalAnchor.Middle, VerticalAnchor.Bottom);

			var right = CreateShadowImage(frame, verticalLength, "Right");
			SetAnchor(right, HorizonalAnchor.Right, VerticalAnchor.Middle);
			right.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));

			var lefTopCorner = CreateShadowCornerImage(frame, "LeftTop");
			SetAnchor(lefTopCorner, HorizonalAnchor.Left, VerticalAnchor.Top);
			
			var rightTopCorner = CreateShadowCornerImage(frame, "RightTop");
			SetAnchor(rightTopCorner, HorizonalAnchor.Right, VerticalAnchor.Top);
			rightTopCorner.localScale = new Vector3(-1, 1, 1);

			var leftBottomCorner = CreateShadowCornerImage(frame, "LeftBottom");
			SetAnchor(leftBottomCorner, HorizonalAnchor.Left, VerticalAnchor.Bottom);
			// A scale of −1 on y, or on both axes, flips the single corner texture for the bottom
			// corners: (1, −1) for bottom-left and (−1, −1) for bottom-right.
			leftBottomCorner.localScale = new Vector3(1, -1, 1);

			var rightBottomCorner = CreateShadowCornerImage(frame, "RightBottom");
			SetAnchor(rightBottomCorner, HorizonalAnchor.Right, VerticalAnchor.Bottom);
			rightBottomCorner.localScale = new Vector3(-1, -1, 1);
		}

		#endregion
	}
}
