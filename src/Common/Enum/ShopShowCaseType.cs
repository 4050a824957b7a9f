/*
 * Shop showcase kinds, with Invisible as the default 0, then Recommend through Other.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum ShopShowCaseType
	{
		Invisible,
		Recommend,
		Gem,
		Gold,
		Boost,
		Other
	}
}
