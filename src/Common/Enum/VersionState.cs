/*
 * Version states from Develop at 1 to Deprecated at 4.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum VersionState
	{
		Develop = 1,
		Submitted,
		Released,
		Deprecated
	}
}
