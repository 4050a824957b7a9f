/*
 * Graphic tip categories, with All at 0 ahead of Battle, Unit and World.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum GraphicTipsType
	{
		All,
		Battle,
		Unit,
		World
	}
}
