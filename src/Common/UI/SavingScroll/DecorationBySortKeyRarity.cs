/*
 * Decoration for the rarity sort: it only turns on the thumbnail's star, leaving texts and band as
 * they were cleared before.
 */
using Belretec.Common.UI.PartsBuilder;
using Belretec.Network.API.Models;

namespace Belretec.Common.UI.SavingScroll
{
	public class DecorationBySortKeyRarity : DecorationBySortKey
	{
		public override void SetThumbnailDecoration(ThumbnailCardBuilder thumbnailCardBuilder, OwnedCardInfo ownedCardInfo)
		{
			thumbnailCardBuilder.SetStar(true);
		}
	}
}
