/*
 * Item-use variant of the item builder that adds count labels for the owned and chosen quantities.
 */
using Belretec.Common.Enum;
using Belretec.Common.UI.PartsBuilder;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Item.UI
{
	public class UseItemBuilder : ItemBuilder
	{
		[SerializeField] private Text ownedQuantity;
		[SerializeField] private Text useQuantity;
		
		public override void Build(ItemType type)
		{
			base.Build(type);
			if (ownedQuantity != null) { ownedQuantity.text += ItemMessages.ItemCountSuffix; }
		}
		
		public void UpdateUseQuantity(int quantity)
		{
			if (useQuantity != null) {
				// #,0 adds thousands separators, so 1234 shows as "1,234" before the count suffix;
				// a missing label is skipped.
				useQuantity.text = "<color={0}>{1:#,0}</color>{2}"
					.Fmt("#E07C11FF",
					     quantity,
					     ItemMessages.ItemCountSuffix);
			}
		}
	}
}
