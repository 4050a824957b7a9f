/*
 * Runs a battle against a remote player by adding network sends and timeouts to the human turn
 * cycle. The poller gets the battle id before the base initialisation starts it. The local
 * operation is sent when the player finishes, and a dispatcher timeout hands the battle to the CPU
 * if the opponent stays silent. Time spent with the application in the background is summed per
 * turn, and too much of it ends the battle as a disconnect.
 */
using System;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.UI;
using Belretec.MatchMaking;
using Belretec.Network;
using UnityEngine;

namespace Belretec.Battle
{
	public class MultiplayerController : ControllerWithHuman
	{
		private const float BackgroundTimeThreshold = 10;

		[SerializeField]
		protected BattlePoller poller;

		public float timeoutThreshold = 10;
		public float loadingTimeoutThreshold = 60;

		private bool isOpponentReadyBattle;

		/// <summary>
		/// float.MaxValue stands for no recorded pause start.
		/// </summary>
		private float onBackgroundTime = float.MaxValue;
		private float totalBackgroundTimeInCurrentTurn;
		private bool checkingBackgroundTimeout;

		public MultiplayerController()
		{
		}

		public static MultiplayerController Create()
		{
			var prefab = Resources.Load<GameObject>("Prefabs/Battle/Controller/MultiplayerController");
			return UnityEngine.Object.Instantiate<GameObject>(prefab).GetComponent<MultiplayerController>();
		}

		protected override void InitCore(Singletons singletons)
		{
			// Must precede base.InitCore, which calls RunPollerDispatcher and so starts the
			// poller.
			poller.battleId = singletons.networkController.BattleId;
			base.InitCore(singletons);
		}

		public override void Begin()
		{
			StartCheckBackgroundTimeout();
			base.Begin();
		}

		public override void RunPollerDispatcher()
		{
			poller.Run();
			base.RunPollerDispatcher();
		}

		public override void RequestCloseLoading()
		{
			base.RequestCloseLoading();
			Singletons.networkController.ReadyForBattleSend();
			if(!this.isOpponentReadyBattle){
				// If the opponent never reports ready, the timeout marks it ready so loading can
				// close and records a switch; the CPU takes over once the player's first operation
				// is finished.
				this.dispatcher.StartTimeoutCount(loadingTimeoutThreshold, () => {
					this.isOpponentReadyBattle = true;
					SwitchToSingleCore(BattleApiEventType.ConflictByTimeOut);
				});

				var screen = Common.OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.LoadingScreen as MatchMakeWaitingScreen;
				if(screen != null){
					screen.ChangeToWaitingOpponent();
				}
			}
		}

		public override bool ReadyBattle()
		{
			this.isOpponentReadyBattle = true;
			this.dispatcher.StopWaitingTimeout();
			return base.ReadyBattle();
		}
		public override bool CanCloseLoading { get { return this.isOpponentReadyBattle; } }

		protected override void FinishSelfOperation()
		{
			var anim = new AnimationBlockLibrary.ParallelAnimationCollection();
			anim.Add(FinishSelfOperationCore());
			// Read after FinishSelfOperationCore has stopped the counter: a 10 s threshold with 25
			// ticks left gives a 35 timeout.
			float timeoutSec = timeoutThreshold + Singletons.battleGUI.battleTimer.TicksLeft;
			anim.Add((cb) => {
				// cb completes this branch of the parallel block, so AwaitOpponentOperation waits
				// for the send to call back.
				Singletons.networkController.PlayerOperationSend(currentTurn.selfOperation, currentTurn.previousHash, cb);
				dispatcher.StartTimeoutCount(timeoutSec, () => {
					if(CurrentControlState == ControlState.GameOver){
						return;
					}
					SwitchToSingleCore(BattleApiEventType.ConflictByTimeOut);
					AwakeSingleController();
				});
			});
			anim.Execute(AwaitOpponentOperation);
		}

		protected override void FinishOpponentOperation(int previousHash)
		{
			// Each received opponent operation resets the turn's background time and cancels the
			// opponent timeout.
			this.totalBackgroundTimeInCurrentTurn = 0f;
			dispatcher.StopWaitingTimeout();
			base.FinishOpponentOperation(previousHash);
		}

		protected override void SwitchToSingleCore(BattleApiEventType? reason)
		{
			poller.Stop();
			// A null reason skips the conflict report.
			if(reason != null){
				Singletons.networkController.ConflictSend((BattleApiEventType) reason, null);
			}
			base.SwitchToSingleCore(reason);
		}

		protected override void TerminateBattle(BattleResultType resultType)
		{
			poller.Stop();
			base.TerminateBattle(resultType);
		}

		/// <summary>
		/// 操作時間計測開始
		/// </summary>
		/// <param name="callback">操作終了時コールバック</param>
		public override void StartTimer(Action callback)
		{
			Singletons.battleGUI.battleTimer.StartCounter(TurnTime, true, callback);
		}

		private void OnApplicationPause(bool pauseStatus){
			if(pauseStatus){
				this.onBackgroundTime = Time.realtimeSinceStartup;
			}else{
				// Time away is summed over every pause in the turn: two 6 s pauses total 12 s,
				// past the 10 s threshold.
				this.totalBackgroundTimeInCurrentTurn += Time.realtimeSinceStartup - this.onBackgroundTime;
				if(this.checkingBackgroundTimeout && this.totalBackgroundTimeInCurrentTurn > BackgroundTimeThreshold){
					BackToTitleByBackgroundTimeout();
				}else{
					this.onBackgroundTime = float.MaxValue;
				}
			}
		}

		private void StartCheckBackgroundTimeout(){
			this.checkingBackgroundTimeout = true;
			totalBackgroundTimeInCurrentTurn = 0;
		}

		private void BackToTitleByBackgroundTimeout(){
			// A battle that has already ended is not terminated again.
			if(!GameHasEnded){
				Debug.Log("background time was long. back to title.");
				dispatcher.StopWaitingTimeout();
				TerminateBattle(BattleResultType.LoseByDisconnect);
				CommonDialog.OpenErrorDialog(ErrorCode.BattleSessionTimeout, gameObject.scene, () => {
					SceneTransitionManager.Instance.ForceReplaceScene(ScenePath.Title);
				});
			}
		}
	}
}
