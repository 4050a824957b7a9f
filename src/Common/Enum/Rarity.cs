/*
 * Rarity grades from Normal at 1 up to Legend at 5.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum Rarity
	{
		Normal = 1,
		Rare,
		Super,
		Ultra,
		Legend
	}
}
