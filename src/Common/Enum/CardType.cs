/*
 * Card kinds numbered from Normal at 1 to Craft at 4; 0 is unnamed.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum CardType
	{
		Normal = 1,
		Feed,
		Elite,
		Craft
	}
}
