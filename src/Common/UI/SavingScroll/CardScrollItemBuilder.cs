/*
 * Builds a card thumbnail for a scroll item from a card id. The thumbnail builder is instantiated
 * under this item on first use and reused afterwards. Hide and ReleaseResources act on it only if
 * it already exists, so neither call creates a thumbnail.
 */
using Belretec.Common.UI.PartsBuilder;

namespace Belretec.Common.UI.SavingScroll
{
	public class CardScrollItemBuilder<TItem> : AutoMoveScrollItemBuilder<TItem> 
	where TItem : CardScrollItem 
	{
		ThumbnailCardBuilder __thumbnailCardBuilder;

		protected override void Init(long cardId)
		{
			BuildCardThumbnailByCardId(cardId);
		}

		protected override void Hide()
		{
			if (__thumbnailCardBuilder != null) {
				__thumbnailCardBuilder.Hide();
			}
		}

		public override void ReleaseResources()
		{
			ReleaseCardThumbnail();
		}

		protected ThumbnailCardBuilder ThumbnailCardBuilder {
			get {
				if (__thumbnailCardBuilder != null) {
					return __thumbnailCardBuilder;
				}
				
				// Instantiated as a child of this item's transform, at most once per builder.
				__thumbnailCardBuilder = ThumbnailCardAssets.Instance.InstantiateThumbnailCard(transform);
				return __thumbnailCardBuilder;
			}
		}

		protected void BuildCardThumbnailByCardId(long cardId)
		{
			ThumbnailCardBuilder.SetThumbnailByCardId(cardId);
			ThumbnailCardBuilder.Build();
		}

		void ReleaseCardThumbnail()
		{
			if (__thumbnailCardBuilder == null) {
				return;
			}
			__thumbnailCardBuilder.ReleaseResources();
		}

	}
}
