/*
 * Enum with a single member, None, which is also its default value.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum Feelings
	{
		None
	}
}
