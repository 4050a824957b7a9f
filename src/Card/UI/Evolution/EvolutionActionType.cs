/*
 * Evolution action kinds; Unavailable is 0, so an unset value reads as Unavailable.
 */
using Belretec.Common;
using Belretec.Common.Localization;
using Belretec.Common.Storage;
using UnityEngine;
using UnityEngine.UI;



namespace Belretec.Card.UI.Evolution
{
	public enum EvolutionActionType
	{
		Unavailable,
		Evolution,
		LimitBreak
	}
}
