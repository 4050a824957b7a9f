/*
 * Drives the end-of-battle report sequence. Init maps the player's owned cards by color, keeps the
 * main result report, and queues each extra report twice: once as a preload action and once as a
 * show action. GameOver runs any turn-limit effect, then opens the main report, and hands
 * ShowResult, implemented by subclasses, the server exchange. A subclass sets isSync on success,
 * which releases WaitFotSync to run the preloads. Each OnGoingNext destroys the current report and
 * shows the next queued one; once the queue is empty, resultCallback runs and the controller
 * removes itself.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using Elrezo;
using Belretec.Battle.LogicalClone;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using Belretec.Network;
using Belretec.Network.API.Models;
using UnityEngine;

namespace Belretec.Battle
{
	public abstract class BattleResultController : MonoBehaviour, IReportHandler
	{
		public Singletons Singletons
		{
			get
			{
				return singletons;
			}
		}

		public BattleResultType BattleResultType { get; private set; }

		public void Init(Singletons singletons, BattleReports battleReports, List<DeckCardInfo> selfOwnedCards)
		{
			this.singletons = singletons;

			this.selfOwnedCards = new Dictionary<UnitColor, OwnedCardInfo>();
			foreach (DeckCardInfo card in selfOwnedCards)
			{
				// Add throws on two cards of the same color, so the deck may hold at most one card
				// per color.
				this.selfOwnedCards.Add((UnitColor)card.color, OwnedCardsCache.Instance.SafeGetById(card.ownedCardId).Value);
			}

			rootObject = new GameObject("Result");

			battleResultReport = battleReports.battleResultReport;

			foreach (var report in battleReports.reports)
			{
				AddReport(report);
			}
		}

		public void GameOver(BattleResultType resultType)
		{
			BattleResultType = resultType;

			if (Singletons.battleGUI != null)
			{
				Singletons.battleGUI.selfGUI.captainDetail.HideDetail();
				Singletons.battleGUI.opponentGui.captainDetail.HideDetail();
			}

			PlayResultEffect(BattleResultType, delegate
			{
				BattleResultReport enchyclopediaReport = ShowReport(battleResultReport) as BattleResultReport;
				enchyclopediaReport.Preload(this, this);
				enchyclopediaReport.Show();
				// WaitFotSync is handed over unstarted, and its preloads only run once isSync
				// becomes true.
				enchyclopediaReport.ResultAnimation(BattleResultType, selfOwnedCards, WaitFotSync()).Execute();
			});

			//新規獲得カードのエンチクロペディアとの比較対象用に現在のデータをバックアップ
			BattleResultRepository.Instance.newCardDetector.BackupEnchyclopedia();

			// ShowResult starts right after PlayResultEffect returns, without waiting for its
			// callback. Subclasses call the passed resultCallback on error, which skips the
			// reports. The resign flag is true only for LoseByResign.
			ShowResult(BattleResultType, BattleResultType == BattleResultType.LoseByResign, resultCallback);
		}

		private void PlayResultEffect(BattleResultType resultType, Action callback)
		{
			if ( Singletons.battleGUI != null && ( resultType == BattleResultType.WinByTurnCount || resultType == BattleResultType.LoseByTurnCount || resultType == BattleResultType.DrawByTurnCount ) )
			{
				Singletons.battleGUI.AllTurnEnd(callback);
				return;
			}
			callback.SafeCall();
		}

		protected abstract void ShowResult(BattleResultType resultType, bool sendResign, Action callback);

		protected IEnumerator WaitFotSync()
		{
			while (!isSync)
			{
				yield return null;
			}

			foreach (Action preloadAction in reportPreloadActionList)
			{
				preloadAction();
			}
		}

		protected void AddReport(ReportBehaviour report)
		{
			reportPreloadActionList.Add(delegate
			{
				report.gameObject.SetActive(true);
				report.Hide();
				report.Preload(this, this);
			});

			// Reports are shown in the order Init added them, and each one is opened only when
			// ConsumeNext dequeues it.
			reportActionStack.Enqueue(() => ShowReport(report));
		}

		protected IReportBehaviour ShowReport(ReportBehaviour report)
		{
			SingletonMonoBehaviour<CanvasStack>.GetInstance(this.gameObject.scene).OpenCanvas(report);

			return report;
		}

		public void OnGoingNext(IReportBehaviour report)
		{
			report.Destroy();
			ConsumeNext();
		}

		protected void ConsumeNext()
		{
			if (reportActionStack.Count > 0)
			{
				var pop = reportActionStack.Dequeue();
				var report = pop.Invoke();
				report.Show();
				return;
			}

			resultCallback();
			this.RemoveFromOwner();
		}

		protected void OnDestroy()
		{
			rootObject.RemoveFromOwner();
		}

		[SerializeField]
		private Singletons singletons;

		protected BattleResultReport battleResultReport;

		private List<System.Action> reportPreloadActionList = new List<System.Action>();

		private Queue<Func<IReportBehaviour>> reportActionStack = new Queue<Func<IReportBehaviour>>();

		/// <summary>
		/// This default does nothing; each subclass replaces it in Awake with where to go after the
		/// results.
		/// </summary>
		protected System.Action resultCallback = GlobalEvent.EmptyEvent;


		protected Dictionary<UnitColor, OwnedCardInfo> selfOwnedCards;


		private GameObject rootObject;

		/// <summary>
		/// Subclasses set this when the server exchange succeeds; WaitFotSync checks it once per
		/// frame.
		/// </summary>
		protected bool isSync;
	}
}
