/*
 * Runs the repatration screen, where the user puts owned cards on a bench and sells them. Start
 * refreshes the owned-card and deck caches in sequence, builds the palette scroll view and the
 * decorated plate, and waits for the scroll view to finish before CompletePreparation.
 * ConfirmRepatrate totals the sale prices and opens the confirmation popup, and on OK, Repatrate
 * sends the sell request. On success the result popup opens, the bench is cleared and InitUI
 * rebuilds the screen.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Belretec.Network;
using Belretec.Card.UI.Selection;
using Belretec.Common;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Common.Cache;
using Belretec.Home;
using Belretec.Common.UI;
using UnityEngine;
using Belretec.Common.Storage.Local;
using UnityEngine.SceneManagement;

namespace Belretec.Card.UI.Repatration
{
	/// <summary>
	/// State roots receive palette clicks, and Normal, the only state added in SetChildRoot,
	/// forwards them to the select manager.
	/// </summary>
	public abstract class RepatrationChildRoot : CardUIPrefabChildRoot
	{
		public abstract void ClickPaletteItem(long ownedCardId);
	}

	public class RepatrationNormalState : RepatrationChildRoot
	{
		public override void ClickPaletteItem(long ownedCardId)
		{
			RepatrationRoot.Instance.selectionManager.SelectPaletteItem(ownedCardId);
		}
	}

	public class RepatrationState
	{
		public const int Normal			= 1;
	}

	public class RepatrationRoot : SelectUIPrefabRoot<RepatrationRoot, RepatrationChildRoot, PaletteView, RepatrationSelectManager>, IHomeSingletonMonoBehaviour
	{
		[SerializeField]
		private RectTransform titleParentTransform;
		[SerializeField]
		private RectTransform paletteParentTransform;
		[SerializeField]
		private RectTransform plateParentTransform;
		[SerializeField]
		private GameObject popup;
		[SerializeField]
		private SelectionCollector collector;

		/// <summary>
		/// Taken from the scroll parameters after the scroll view is built; it can stay null, so
		/// InitUI checks it first.
		/// </summary>
		CardScrollCounter cardScrollCounter;

		public static readonly Color DisabledButtonColor	= Color.gray;
		public static readonly Color EnabledButtonColor		= Color.white;

		public static RepatrationRoot Instance
		{
			get
			{
				// Resolved through the one-scene singleton getter on each access.
				return OneSceneSingletonMonoBehaviourInstanceGetter<RepatrationRoot>.GetInstance();
			}
		}

		public override int DefaultState
		{
			get
			{
				return RepatrationState.Normal;
			}
		}

		public override UIUsingSortAndFilter UIId
		{
			get
			{
				return UIUsingSortAndFilter.Repatration;
			}
		}

		IEnumerator Start()
		{
			yield return StartCoroutine(
				NetworkMaster.Instance.MultiManager.WrappedSequentialCR(
					OwnedCardsCache.Instance.UpdateCacheRequest(),
					DecksCache.Instance.UpdateCacheRequest()
				)
			);
			InstantiateUI();
			// InitUI reports completion through a callback, so the coroutine polls this flag once
			// per frame.
			bool isInitFinished = false;
			InitUI(onInitFinished: () => isInitFinished = true);
			while (!isInitFinished)
			{
				yield return null;
			}
			CompletePreparation();
		}

		void InitUI(System.Action onInitFinished = null)
		{
			// onInitFinished is fired from the scroll view update, while the state, bench and
			// counter update without waiting for it.
			UpdateMainScrollView(onInitFinished);
			ChangeState(RepatrationState.Normal);
			selectionManager.UpdateBench();

			if (cardScrollCounter != null)
			{
				cardScrollCounter.UpdateCounter();
			}
		}

		void InstantiateUI()
		{
			InstantiatePaletteScrollView();
			MarblePlate marblePlate = MarblePlateInstantiater.CreatePlate(plateParentTransform).SetHalfGrayColor();
			CornerDecorationInstantiater
				.CreateDecoration(marblePlate.CornerDecorationParent)
				.SetDecoration(CornerDecoration.Corner.TopLeft,		CornerDecoration.Pattern.SmallGrass)
				.SetDecoration(CornerDecoration.Corner.TopRight,	CornerDecoration.Pattern.Normal)
				.SetDecoration(CornerDecoration.Corner.BottomLeft,	CornerDecoration.Pattern.Normal)
				.SetDecoration(CornerDecoration.Corner.BottomRight,	CornerDecoration.Pattern.SmallGrass)
				.SetHalfGrayColor();
		}

		void InstantiatePaletteScrollView()
		{
			// Set before the scroll view is built; with 10 slots, CanAddPaletteToBench refuses an
			// eleventh card.
			selectionManager.BenchCount = 10;
			var _parameters = new CardScrollViewParameters
			{
				sortAndFilterButtonParent	= titleParentTransform,
			};
			InstantiateMainScrollView(_parameters, paletteParentTransform);
			// The counter is read back from the parameters object after the scroll view is
			// created.
			cardScrollCounter = _parameters.counter;
		}

		protected override void SetChildRoot()
		{
			childDictionary.Add(RepatrationState.Normal,		gameObject.AddComponent<RepatrationNormalState>());
		}

		/// <summary>
		/// 売却確認の為のポップアップを表示
		/// </summary>
		public void ConfirmRepatrate(List<long> repatrateCardList)
		{
			// ポップアップ表示前にスクロール中だったら止める
			mainScrollView.ScrollRect.StopMovement();

			// Cards missing from the cache are left out of both the list and the total, and a card
			// without rarity data is listed but adds no gold. For example, two cards with sale
			// prices 100 and 300 give 400.
			int expectedSellGold = 0;
			List<OwnedCardInfo> ownedCardList = new List<OwnedCardInfo>();
			foreach (long id in repatrateCardList)
			{
				var ownedCardOption = OwnedCardsCache.Instance.SafeGetById(id);
				if (ownedCardOption.IsEmpty)
				{
					continue;
				}

				var ownedCard = ownedCardOption.Get();
				ownedCardList.Add(ownedCard);

				var rarityData = ownedCard.RarityData;
				if (rarityData.IsDefined)
				{
					expectedSellGold += rarityData.Get().salePrice;
				}
			}

			// The same list and total are captured for Repatrate, so the result popup shows the
			// values that were confirmed.
			RepatrationPopupUI.Open(
				cards:	ownedCardList,
				maxMaterials:	collector.Count,
				expectedSellGold:	expectedSellGold,
				prefab:	popup, 
				scene:	gameObject.scene,
				onOk:	() => Repatrate(ownedCardList, expectedSellGold)
			);
		}

		bool ContainsHighRareCard(List<long> ownedCardList)
		{
			for (int i = 0; i < ownedCardList.Count; i++)
			{
				var cardInfoOption = OwnedCardsCache.Instance.GetById(ownedCardList[i]);
				if (cardInfoOption.IsEmpty)
				{
					Debug.LogWarning("not found owned card id " + ownedCardList[i]);
					continue;
				}

				var cardData = cardInfoOption.Get().CardData;
				if (cardData.IsEmpty)
				{
					Debug.LogWarning("not found card id " + cardInfoOption.Get().cardId);
					continue;
				}

				if (cardData.Get().rarityId >= 3)
				{
					return true;
				}
			}

			return false;
		}

		void Repatrate(List<OwnedCardInfo> ownedCardList, int expectedSellGold)
		{
			// The ids sent come from the bench, while ownedCardList and expectedSellGold are only
			// passed on for the result popup.
			StartCoroutine(NetworkMaster.Instance.UserCardManager.SellEnumerator(
				selectionManager.GetDefinedBenchCardIdList(),
				(result)=>	RepatrateCallback(result, ownedCardList, expectedSellGold))
			);
		}

		void RepatrateCallback(Elrezo.Concurrent.Result<SellResponseInfo> result, List<OwnedCardInfo> ownedCardList, int expectedSellGold)
		{
			// On error the result popup does not open, and the bench and UI are left as they are.
			if (result.HasError)
			{
				return;
			}

			RepatrationResultPopupUI.Open(
				ownedCardList:	ownedCardList,
				gold:			expectedSellGold,
				scene:			gameObject.scene,
				onOk:			null
			);

			CompleteRepatrate();
		}

		void CompleteRepatrate()
		{
			// The bench is cleared without an update because InitUI calls UpdateBench itself.
			selectionManager.ClearBenchWithoutUpdate();
			InitUI(onInitFinished: null);
		}
	}
}
