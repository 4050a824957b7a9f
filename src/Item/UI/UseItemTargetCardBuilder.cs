/*
 * Previews one owned card before and after using experience items on it: looks the card up in the
 * owned-card cache, shows its art, and fills a before panel with current values and an after panel
 * whose experience is raised by per-item experience times quantity. It also works out
 * SurplusExperience, the experience past the max-level total. Start must run before Build, because
 * Build uses the card builder that Start creates.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Elrezo;
using Belretec.Card.UI;
using Belretec.Card.UI.CardDetail;
using Belretec.Card.UI.Parts.Parameter;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Network.API.Models;
using Belretec.Common.UI.PartsBuilder;

namespace Belretec.Item.UI
{
	public class UseItemTargetCardBuilder : CardDetailUIBehaviour
	{
		[SerializeField] private Text mainNameText;
		[SerializeField] private RectTransform cardPosition;
		[SerializeField] private CardParameterUI beforeParameterUI;
		[SerializeField] private CardParameterUI afterParameterUI;
		
		protected long? ownedCardId;
		protected long earnedExperiencePerItem;
		protected long useQuantity;
		
		private WholeCardBuilder cardBuilder;
		
		/// <summary>
		/// Zero unless even one item fewer would already reach max level; reset on each Build call.
		/// </summary>
		public long SurplusExperience { get; protected set; }


		public void Start()
		{
			cardBuilder = CardPartsInstantiater.WholeCard(cardPosition);
			cardBuilder.ShowNoBrowsable = false;
			Init();
		}
		
		public void Init()
		{
			AddListener();
		}
		
		protected virtual void AddListener()
		{}
		
		public void Build(long? selectedOwnedCardId, int itemType, int useQuantity)
		{
			this.ownedCardId = selectedOwnedCardId;
			this.earnedExperiencePerItem = ItemParameterConsts.GetExperience(itemType);
			this.useQuantity = useQuantity;
			this.SurplusExperience = 0;
			
			Debug.Assert( 1 <= useQuantity );
			
			Build();
		}
		
		protected void Build()
		{
			var listForDisplayOpt = ownedCardId.HasValue
				? 	OwnedCardsCache.Instance.SafeGetById(ownedCardId.Value)
				:	Option<OwnedCardInfo>.None();
			
			var cardDataOpt = listForDisplayOpt.IsDefined
				? listForDisplayOpt.Get().CardData
				: new None<CardData>();
			
			long? currentExp = null;
			long? rarity = null;
			long? maxLevel = null;
			long? limitBreak = null;
			long earnedExperience = this.earnedExperiencePerItem * this.useQuantity;
			
			if (listForDisplayOpt.IsDefined) {
				var data = listForDisplayOpt.Get();
				currentExp = data.exp;
				rarity = data.rarityPoint;
				maxLevel = data.MaxLevel;
				limitBreak = data.LimitBreak;
				
				var levelAfterAddOwner = ExperienceStorage.Instance.GetLevel(data.exp + earnedExperience);
				// Level with one item fewer; surplus is only set when this too reaches max level,
				// so the last item adds nothing toward levels.
				var levelAfterAddOwner_1 = ExperienceStorage.Instance.GetLevel(data.exp + this.earnedExperiencePerItem * (this.useQuantity - 1));
				// With exp 900, 100 per item, 3 items and a max-level total of 1000: if the levels
				// at both 1200 and 1100 reach max, surplus is 1200 - 1000 = 200; a negative result
				// is clamped to 0.
				if (maxLevel.Value <= levelAfterAddOwner && maxLevel.Value <= levelAfterAddOwner_1) {
					var exp = data.exp + earnedExperience
						- ExperienceStorage.Instance.SafeGetDataByLevel(maxLevel.Value).totalExperience;
					if (exp < 0) { exp = 0; }
					this.SurplusExperience = exp;
				}
			}
			
			if (cardDataOpt.IsEmpty) {
				// No card data, including when no card id was selected, shows the placeholder
				// card.
				cardBuilder.LoadNoBrowsableCard();
			} else {
				cardBuilder.Build(
					cardDataOpt.Get().id
					, listForDisplayOpt.Map(info => info.LimitBreak).GetOrElse(null));
			}
			
			if (mainNameText != null) { this.SetName(cardDataOpt, mainNameText, null); }
			
			if (beforeParameterUI != null) {
				beforeParameterUI.Set(
					cardDataOpt, currentExp, rarity, maxLevel, limitBreak);
			}
			
			if (afterParameterUI != null) {
				afterParameterUI.Set(
					cardDataOpt
					, currentExp, rarity
					, maxLevel, limitBreak
					, cardDataOpt
					, currentExp.HasValue ? currentExp + earnedExperience : (System.Nullable<long>)null
					, rarity
					, maxLevel, limitBreak);
			}
		}
	}
}
