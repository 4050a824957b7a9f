/*
 * Decoration that writes a fixed head label and a per-card bottom text and colour onto a
 * thumbnail, then turns its bottom band on.
 */
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common.Storage;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Constants;
using Belretec.Network.API.Models;

namespace Belretec.Common.UI.SavingScroll
{
	public class DecorationBySortKeyBottomText : DecorationBySortKey
	{
		private string headText;
		private System.Func<OwnedCardInfo, string> bottomText;
		private System.Func<OwnedCardInfo, Color> bottomTextColor;

		public DecorationBySortKeyBottomText(
			string headText,
			System.Func<OwnedCardInfo, string> bottomText,
			System.Func<OwnedCardInfo, Color> bottomTextColor = null
		) {
			this.headText = headText;
			this.bottomText = bottomText;
			// Without a colour function, every card's bottom text uses the normal white text
			// colour.
			if (bottomTextColor != null) {
				this.bottomTextColor = bottomTextColor;
			}
			else {
				this.bottomTextColor = DefaultBottomTextColor;
			}
		}

		static readonly Color32 MaxLevelColor = new Color32(255, 136, 84, 255);

		Color DefaultBottomTextColor(OwnedCardInfo ownedCardInfo)
		{
			return TextColorConst.ColorDictinoary[TextColorEnum.NormalWhite].Color;
		}

		public override void SetThumbnailDecoration(
			ThumbnailCardBuilder thumbnailCardBuilder,
			OwnedCardInfo ownedCardInfo)
		{
			thumbnailCardBuilder.HeadText.text = headText;
			thumbnailCardBuilder.BottomText.text = bottomText(ownedCardInfo);
			// The colour is set on every call, so a reused thumbnail does not keep the previous
			// card's colour.
			thumbnailCardBuilder.BottomText.color = bottomTextColor(ownedCardInfo);

			thumbnailCardBuilder.SetBottomBandEnabled(true);
		}

		public static DecorationBySortKeyBottomText Level()
		{
		  // Level decoration: for example, level 50 of a max of 50 is drawn in MaxLevelColor,
		  // while level 49 of 50 is drawn in normal white.
		  return new DecorationBySortKeyBottomText(
				"LV",
				a => a.Level.ToString(),
				a => (a.Level >= a.MaxLevel)
					? (Color)MaxLevelColor
					: TextColorConst.ColorDictinoary[TextColorEnum.NormalWhite].Color
			);
		}
		
	}
}
