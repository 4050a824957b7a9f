/*
 * Pointer event phases from PointerDown at 0 to PointerExit at 4.
 */
using System;

namespace Belretec.Common.UI.Input.Single
{
	public enum PointerEventState
	{
		PointerDown,
		Drag,
		PointerUp,
		PointerEnter,
		PointerExit
	}
}
