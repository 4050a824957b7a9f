/*
 * Component holding a reference to a card scroll view's bottom bar.
 */
using UnityEngine;

namespace Belretec.Common.UI.SavingScroll
{
	public class CardScrollBottomBar : MonoBehaviour
	{
		public RectTransform bottomBar;
	}
}
