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
			// Zero or negative points hide the background; the text is then left as it was.
			var existsRarityPoint = rarityPoint > 0;
			if (existsRarityPoint) {
				pointText.text = "+" + rarityPoint;
			}
			backgroundImage.enabled = existsRarityPoint;
		}
	}
}
