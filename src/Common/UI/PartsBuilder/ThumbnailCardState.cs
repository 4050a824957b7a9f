/*
 * Plain values for one card thumbnail: image path, bands, rarity and max rarity, weapon, star,
 * limit break, gray cover, lock, cover state and deck color.
 */
using Belretec.Common.Enum;

namespace Belretec.Common.UI.PartsBuilder
{
	public struct ThumbnailCardState
	{
		public string cardThumbnailPath;

		public bool topBand;

		public bool bottomBand;

		public long rarityId;

		public long maxRarityId;

		public long weaponId;

		public bool star;

		public long limitBreak;

		public bool grayCover;

		public bool locked;

		public CoverState cover;

		/// <summary>
		/// A default struct leaves this at 0, which is UnitColor.Red, not None.
		/// </summary>
		public UnitColor deckColor;
	}
}
