/*
 * Base class for thumbnail decorations chosen by sort key; the default decoration does nothing.
 */
using Belretec.Common.UI.SortAndFilter;
using Belretec.Network.API.Models;

namespace Belretec.Common.UI.SavingScroll
{
	public class DecorationBySortKey
	{
		public virtual void SetThumbnailDecoration(
			Belretec.Common.UI.PartsBuilder.ThumbnailCardBuilder thumbnailCardBuilder,
			OwnedCardInfo ownedCardInfo)
		{}
			
		/// <summary>
		/// Clears both texts, the bottom band and the star, so the next decoration applied starts
		/// from a blank thumbnail.
		/// </summary>
		public static void InitThumbnailDecoration(
			Belretec.Common.UI.PartsBuilder.ThumbnailCardBuilder thumbnailCardBuilder)
		{
			thumbnailCardBuilder.HeadText.text = string.Empty;
			thumbnailCardBuilder.BottomText.text = string.Empty;
			thumbnailCardBuilder.SetBottomBandEnabled(false);
			thumbnailCardBuilder.SetStar(false);
		}
	}
}
