/*
 * Talk area visibility: Show is 0 and Hide is 1.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum TalkAreaState
	{
		Show,
		Hide
	}
}
