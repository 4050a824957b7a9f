/*
 * Five first-captain choices numbered 1 to 5; 0 is unnamed.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum FirstCaptain
	{
		Augustus = 1,
		Elizabeth,
		Napoleon,
		Togo,
		Shikotei
	}
}
