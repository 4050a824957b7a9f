/*
 * Shop product API kinds: BuyItem is 1 and AddExtendMaxOwnedCard is 2.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum ShopProductApiType
	{
		BuyItem = 1,
		AddExtendMaxOwnedCard
	}
}
