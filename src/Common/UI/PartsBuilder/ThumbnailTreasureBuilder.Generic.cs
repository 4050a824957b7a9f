/*
 * Draws one treasure thumbnail. Cards are shown by a card-thumbnail child that is created on first
 * use, and the three icon images are hidden. The other listed types load an icon sprite by path in
 * the background. After either branch the frame and background are tinted and the icon material is
 * set, or everything is greyed. The grey flag is only read during Build, so ShowAsGray must be
 * called before Build to take effect. Treasure types not listed in the switch skip both branches
 * and only get the colouring.
 */
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.UI;
using Belretec.Network.API;
using Belretec.Network.API.Models.Responses;
using AssetFileLoaders;
using Belretec.Treasure;
using Elrezo;

namespace Belretec.Common.UI.PartsBuilder {
	public class ThumbnailTreasureBuilder<T> : BuilderBase<T> where T : ITreasureIconOwner
	{
		[SerializeField]
		Image iconBackground;
		[SerializeField]
		Image iconImage;
		[SerializeField]
		Image frameImage;
		[SerializeField]
		Material grayScaleMaterial;

		/// <summary>
		/// Path of the most recent icon request, used both to skip reloading the same icon and to
		/// drop callbacks from older requests.
		/// </summary>
		string loadedIconPath = string.Empty;
		bool showAsGray;

		/// <summary>
		/// Created once on the first card and reused afterwards; it is only moved in sibling order,
		/// never destroyed.
		/// </summary>
		ThumbnailCardBuilder thumbnailCardBuilder = null;

		override public void Build(T treasureIconOwner)
		{
			switch(treasureIconOwner.TreasureType) {
			case (int)TreasureEnum.Card:
				SetCard(treasureIconOwner);
				break;
			case (int)TreasureEnum.Island:
			case (int)TreasureEnum.Item:
			case (int)TreasureEnum.Gem:
			case (int)TreasureEnum.Gold:
			case (int)TreasureEnum.Ration:
				SetTreasureIcon(treasureIconOwner);
				break;
			}

			BuildByTreasure (treasureIconOwner);
		}

		public void ShowAsGray(bool showGray) {
			showAsGray = showGray;
		}

		void SetCard(ITreasureIconOwner treasure) {
			if (thumbnailCardBuilder == null) {
				thumbnailCardBuilder = ThumbnailCardAssets.Instance.InstantiateThumbnailCard(this.transform);
			}

			thumbnailCardBuilder.SetThumbnailByCardId (treasure.TreasureCardId);
			// For cards, grey is shown through the card builder's own cover rather than the tint
			// below.
			thumbnailCardBuilder.SetGrayCover (showAsGray);
			thumbnailCardBuilder.Build ();
			// Moves the card to the end of the sibling order so it draws on top of the icon
			// images.
			thumbnailCardBuilder.transform.SetAsLastSibling ();

			iconImage.gameObject.SetActive (false);
			iconBackground.gameObject.SetActive (false);
			frameImage.gameObject.SetActive (false);
		}

		void SetTreasureIcon(ITreasureIconOwner treausre) {
			if (thumbnailCardBuilder != null) {
				// Moves a card left from an earlier card build to the front of the sibling order,
				// so the icon images draw over it.
				thumbnailCardBuilder.transform.SetAsFirstSibling ();
			}

			iconBackground.gameObject.SetActive (true);
			frameImage.gameObject.SetActive (true);

			string iconPath = TreasureUtility.GetThumbnaiTreasureImagePath (treausre);

			// The same path was already requested, so the sprite assigned earlier is shown again
			// without a new load.
			if (loadedIconPath == iconPath) {
				iconImage.gameObject.SetActive (true);

				return;
			}

			loadedIconPath = iconPath;
			// The icon stays hidden until the new sprite arrives, so the previous sprite never
			// shows under the new treasure.
			iconImage.gameObject.SetActive (false);

			CoroutineRunner.Instance.SafeStartCoroutine (
				AssetDownloadManager.Instance.LoadAsync<Sprite> (
					iconPath,
					(Option<Sprite> spriteOption) => {
						// Ignores stale loads: request A, then B, then A finishes; loadedIconPath
						// is now B, so A's sprite is dropped.
						if (spriteOption.IsDefined && loadedIconPath == iconPath) {
							iconImage.sprite = spriteOption.Get ();
							iconImage.gameObject.SetActive (true);
						}
					}), null);
		}

		void BuildByTreasure(T treasureIconOwner) {
			// In grey mode the frame and background get a flat grey and the icon gets the
			// grayscale material. Otherwise ApplyColor supplies the main colour for the frame and
			// the sub colour for the background, and the material is cleared.
			if (showAsGray) {
				if (frameImage != null) {
					frameImage.color = Color.gray;
				}
				if (iconBackground != null) {
					iconBackground.color = Color.gray;
				}
				iconImage.material = grayScaleMaterial;
			} else {
				TreasureUtility.ApplyColor (treasureIconOwner, (Color mainColor, Color subColor) => {
					if (frameImage != null) {
						frameImage.color = mainColor;
					}
					if (iconBackground != null) {
						iconBackground.color = subColor;
					}
				});

				iconImage.material = null;
			}
		}
	}
}
