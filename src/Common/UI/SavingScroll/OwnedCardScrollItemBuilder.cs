/*
 * Builds the thumbnail for an owned card in a scroll item, decorated according to the item's sort
 * key, and keeps it current with the owned-card cache. Init draws the card and subscribes to the
 * cache's update event. An update for this card only sets a flag, and the next Update call
 * rebuilds the thumbnail. Decorations are static objects shared across builders and looked up by
 * sort key, with the level decoration as the fallback. ReleaseResources frees the thumbnail and
 * unsubscribes.
 */
using System.Collections.Generic;
using UnityEngine;
using Elrezo;
using Belretec.Card;
using Belretec.Card.UI.CardDetail;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Common.UI.SortAndFilter;
using Belretec.Constants;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Common.UI.SavingScroll
{
	public class OwnedCardScrollItemBuilder<TItem> : CardScrollItemBuilder<TItem>
	where TItem : OwnedCardScrollItem
	{
		/// <summary>
		/// These fields are static, so one dictionary and one default are shared by every builder
		/// of the same closed generic type; both are built lazily on first lookup.
		/// </summary>
		static Dictionary<SortKeyEnum, DecorationBySortKey> __decorationDictinoary;
		static DecorationBySortKey __defaultDecoration;

		/// <summary>
		/// Guards the cache subscription, so repeated Init calls add the handler only once.
		/// </summary>
		bool registerd;
		bool doUpdate;

		protected override void Init(long ownedCardId)
		{
			// The decoration follows scrollItem.SortKeyId, which OwnedCardScrollStorekeeper copies
			// from the view before the item is initialised.
			BuildThumbnailCardByOwnedCardId(ownedCardId, scrollItem.SortKeyId);
			RegisterOwnedCardCacheUpdated();
		}

		public override void ReleaseResources()
		{
			base.ReleaseResources();
			UnregisterOwnedCardCacheUpdated();
		}

		protected void BuildThumbnailCardByOwnedCardId(long ownedCardId, SortKeyEnum sortKeyId)
		{
			var ownedCardInfoOption = OwnedCardsCache.Instance.SafeGetById(ownedCardId);
			// A card missing from the cache is only logged; the thumbnail keeps whatever it showed
			// before.
			if (ownedCardInfoOption.IsEmpty) { 
				Debug.Log(CardErrorMessage.CannotFindOwnedCardInfo(ownedCardId));
				return;
			}

			var ownedCardInfo = ownedCardInfoOption.Get();
			// Resetting first matters when the sort key changes, for example from rarity to level;
			// without it, the star set by the rarity decoration would stay on.
			DecorationBySortKey.InitThumbnailDecoration(ThumbnailCardBuilder);
			var decoration = GetDecorationBySortKey(scrollItem.SortKeyId);
			decoration.SetThumbnailDecoration(ThumbnailCardBuilder, ownedCardInfo);
			
			ThumbnailCardBuilder.SetThumbnailByOwnedCardInfo(ownedCardInfo);
			ThumbnailCardBuilder.Build();
		}

		static Dictionary<SortKeyEnum, DecorationBySortKey> __DecorationDictinoary {
			get {
				if (__decorationDictinoary != null) {
					return __decorationDictinoary;
				}

				// ここのSortKeyIdは、Initで設定されたものと同じものを使わないといけないので注意
				var dic = new Dictionary<SortKeyEnum, DecorationBySortKey>();
				// Add throws on a duplicate key, so each sort key may appear only once in this
				// table.
				dic.Add(SortKeyEnum.OwnedCardInfoAttack, new DecorationBySortKeyBottomText(
					"ATK",
					a => a.Attack.ToString()
				));
				dic.Add(SortKeyEnum.OwnedCardInfoHP, new DecorationBySortKeyBottomText(
					"HP",
					a => a.HP.ToString()
				));
				dic.Add(SortKeyEnum.OwnedCardInfoLevel, DecorationBySortKeyBottomText.Level());
				dic.Add(SortKeyEnum.OwnedCardInfoSpeed, new DecorationBySortKeyBottomText(
					"SPD",
					a => a.Speed.ToString()
				));
				// Cards with no card data or no main skill show an empty bottom text.
				dic.Add(SortKeyEnum.OwnedCardInfoSkillCost, new DecorationBySortKeyBottomText(
					"S-Cost",
					a => a.CardData
						.FlatMap(c => c.MainSkillData)
						.Map(mainSkill => mainSkill.cost.ToString())
						.GetOrElse(string.Empty))
				);
				dic.Add(SortKeyEnum.OwnedCardInfoRarity, new DecorationBySortKeyRarity());
				__decorationDictinoary = dic;
				return __decorationDictinoary;
			}
		}

		static DecorationBySortKey DefaultDecoration {
			get {
				if (__defaultDecoration != null) {
					return __defaultDecoration;
				}
				__defaultDecoration = DecorationBySortKeyBottomText.Level();
				return __defaultDecoration;
			}
		}

		static DecorationBySortKey GetDecorationBySortKey(SortKeyEnum sortKeyId)
		{
			DecorationBySortKey decoration;
			// Keys without an entry fall back to the level decoration.
			var result = __DecorationDictinoary.TryGetValue(sortKeyId, out decoration);
			if (result) {
				return decoration;
			}
			else {
				return DefaultDecoration;
			}
		}

		protected void RegisterOwnedCardCacheUpdated()
		{
			if (!registerd) {
				OwnedCardsCache.Instance.UpdatedHandler += OnUpdatedHandler;
				registerd = true;
			}
		}

		protected void UnregisterOwnedCardCacheUpdated()
		{
			if (registerd) {
				// Unsubscribes only when subscribed, so a second release leaves the event
				// untouched.
				OwnedCardsCache.Instance.UpdatedHandler -= OnUpdatedHandler;
				registerd = false;
			}
		}

		protected void OnUpdatedHandler(long ownedCardId)
		{
			// An update for this card marks a pending redraw; updates for other cards leave it as is.
			if (ownedCardId == this.Id) {
				doUpdate = true;
			}
		}

		public void Update()
		{
			// Redraws happen here rather than in the event handler, at most once per call however
			// many updates arrived.
			if (doUpdate) {
				OnUpdated();
				doUpdate = false;
			}
		}

		protected virtual void OnUpdated()
		{
			// Rebuilding goes through Init, which also re-reads the item's sort key and re-checks
			// the subscription flag.
			Init(this.Id);
		}


		/// <summary>
		/// Pairs a head label with a function that gives a card's bottom text.
		/// </summary>
		public class BottomTexts
		{
			public BottomTexts(string headText, System.Func<OwnedCardInfo, string> bottomText)
			{
				this.HeadText = headText;
				this.BottomText = bottomText;
			}

			public string HeadText { get; private set; }
			public System.Func<OwnedCardInfo, string> BottomText { get; private set; }
		}
	}
}
