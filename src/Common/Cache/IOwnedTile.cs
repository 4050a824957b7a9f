/*
 * Read-only view of an owned tile: optional tile data, its last pick time and a carry-over value.
 */
using System;
using Belretec.Common.Storage;
using Elrezo;

namespace Belretec.Common.Cache
{
	public interface IOwnedTile
	{
		Option<TileData> TileData { get; }

		DateTime LastPick { get; }

		long CarryOver { get; }
	}
}
