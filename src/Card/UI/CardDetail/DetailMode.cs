/*
 * Card detail display modes; Unselected is -1, so History is 0 and Detail is 1.
 */
using UnityEngine;

namespace Belretec.Card.UI.CardDetail
{
	public enum DetailMode
	{
		Unselected = -1,
		History,
		Detail
	}
}
