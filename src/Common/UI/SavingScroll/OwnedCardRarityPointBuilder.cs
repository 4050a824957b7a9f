using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.UI.SavingScroll
{
	public class OwnedCardRarityPointBuilder : MonoBehaviour
	{
		public Text pointText;
		public Image backgroundImage;

		public void Init(int rarityPoint)
		{
			// Zero or negative points hide the background and clear the text.
			var existsRarityPoint = rarityPoint > 0;
			if (existsRarityPoint) {
				pointText.text = "+" + rarityPoint;
			} else {
				pointText.text = "";
			}
			backgroundImage.enabled = existsRarityPoint;
		}
	}
}
