/*
 * Sets the title text of a card scroll view and shows or hides its decoration object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.UI.SavingScroll
{
	public class CardScrollViewTitle : MonoBehaviour
	{
		[SerializeField]
		Text title;

		[SerializeField]
		GameObject decoration;

		public void SetTitle(string title)
		{
			this.title.text = title;
		}

		public void SetDecoration(bool isOn)
		{
			decoration.SetActive(isOn);
		}
	}
}
