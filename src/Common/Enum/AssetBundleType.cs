/*
 * Asset bundle kinds; AssetBundle starts at 1, so Sqlite is 2 and 0 is unnamed.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum AssetBundleType
	{
		AssetBundle = 1,
		Sqlite
	}
}
