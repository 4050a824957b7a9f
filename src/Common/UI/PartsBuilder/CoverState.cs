/*
 * Cover states; Undefined is 0 and separate from None, so an unset cover is not None.
 */
using Belretec.Common.Enum;
using Belretec.Common.Localization;
using Belretec.Common.Storage;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.UI.PartsBuilder
{
	public enum CoverState
	{
		Undefined,
		None,
		Selecting,
		SelectingWithCircle
	}
}
