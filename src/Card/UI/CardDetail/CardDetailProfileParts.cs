/*
 * Holds the ten Text components a card detail profile shows, birthday through character voice, so
 * they travel together as one value.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.CardDetail
{
	public struct CardDetailProfileParts
	{
		public Text birthdayText;

		public Text ageText;

		public Text heightText;

		public Text weightText;

		public Text schoolText;

		public Text specialtyText;

		public Text favoriteText;

		public Text unfavoriteText;

		public Text historyText;

		public Text characterVoiceText;
	}
}
