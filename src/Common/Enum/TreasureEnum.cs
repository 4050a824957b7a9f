/*
 * Treasure kinds: Card, Island and Item at 3 to 5, and Gem, Gold and Ration at 10 to 12.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum TreasureEnum
	{
		Card = 3,
		Island,
		Item,
		Gem = 10,
		Gold,
		Ration
	}
}
