/*
 * Platform kinds, with NoPlatform as the default 0 before iPhone and Android.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum PlatformKind
	{
		NoPlatform,
		iPhone,
		Android
	}
}
