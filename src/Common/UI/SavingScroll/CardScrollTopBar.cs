/*
 * Component holding references to a card scroll view's top bar and top pattern.
 */
using UnityEngine;

namespace Belretec.Common.UI.SavingScroll
{
	public class CardScrollTopBar : MonoBehaviour
	{
		public RectTransform topBar;
		public RectTransform topPattern;
	}
}
