/*
 * One card thumbnail in a battle log entry. Init must run first to wire the thumbnail, the touch
 * trigger and the frame. SetCard then draws the card, with a grey cover and grey frame if it was
 * not living, and keeps its id and experience so that a long press can open the card detail.
 */
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common.UI.SavingScroll;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Common.UI.Input.Single;
using Belretec.Card.UI.CardDetail;
using Belretec.Network.API.Models;

namespace Belretec.MyPage
{
	public class BattleLogCard : ScrollItemPartsResponder
	{
		private static readonly Color WinFrameColor = Color.white;
		private static readonly Color LoseFrameColor = Color.gray;

		private long cardId = 0;
		private int exp = 0;

		private ThumbnailCardBuilder thumbnail;
		private Image frameImage;

		public void Init(ThumbnailCardBuilder thumbnail, SingleTouchEventTrigger trigger, Image frameImage)
		{

			this.thumbnail = thumbnail;
			singleTouchEventTrigger = trigger;
			this.frameImage = frameImage;
		}

		public void SetCard(BattleHistoryCardInfo cardInfo)
		{
			cardId = cardInfo.cardId;
			exp = cardInfo.exp;
			thumbnail.SetThumbnailByCardId(cardId);
			thumbnail.SetLimitBreak(cardInfo.LimitBreak);
			thumbnail.SetGrayCover(!cardInfo.living);
			thumbnail.Build();
			frameImage.color = cardInfo.living ? WinFrameColor : LoseFrameColor;
		}

		protected override void OnLongPress()
		{
			// Only the card id and experience are copied into the detail argument; every other
			// field keeps its default.
			OwnedCardInfo ownedCardInfo = new OwnedCardInfo();
			ownedCardInfo.cardId = cardId;
			ownedCardInfo.exp = exp;
			CardDetailUI.OpenByOwnedCardInfo(ownedCardInfo, gameObject.scene, false);
		}
	}
}
