/*
 * Tile kinds: Castle is 1 and Other is 2.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum TileType
	{
		Castle = 1,
		Other
	}
}
