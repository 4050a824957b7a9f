/*
 * Drives the turn cycle of a battle in which the local player is human. It plays the opening
 * animations, then waits for the local player's operation under a timer. It then waits for the
 * opponent's operation through the dispatcher, checks it, replays it on the board and performs the
 * turn. CurrentControlState gates each stage, and the GameOver checks keep late animation
 * callbacks from moving an ended battle on. When the opponent's operation fails a check or a
 * switch is requested, SwitchToSingleCore and AwakeSingleController hand the battle to a newly
 * created SingleplayerController and destroy this controller's game object.
 */
using System;
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Battle
{
	public abstract class ControllerWithHuman : Controller, IBattleDispatcherListener
	{
		// UI文言データ
		private const string WaitingOpponentMessage = "相手の決定を待っています";

		[SerializeField]
		protected BattleDispatcher dispatcher;

		/// <summary>
		/// Static, so the indicator message captured on the first ShowIndicator call is shared by
		/// every controller of this kind, including the CPU controller that takes over, and
		/// HideIndicator can restore it.
		/// </summary>
		private static string defaultIndicatorMessage;

		/// <summary>
		/// Set by SwitchToSingleCore and read by AwaitOpponentOperation, so a switch recorded
		/// before the opponent wait takes effect once the local player finishes their operation.
		/// </summary>
		protected bool needSwitchToSingle;
		[SerializeField]
		protected float opponentOperationBaseSwapTime;
		[SerializeField]
		protected float opponentOperationMaxTotalTime;
		/// <summary>
		/// Handle from the processing indicator while the opponent wait shows it, and null
		/// otherwise, which lets HideIndicator run from several paths.
		/// </summary>
		protected ProcessingInfo waitingOpponentInfo;
		/// <summary>
		/// Makes AwakeSingleController run at most once, since several paths can request the
		/// handover.
		/// </summary>
		protected bool awakedSingleController;

		// デバッグテキストを直に触らないように一度まとめときます。
		public Text DebugText { get { return Singletons.battleGUI.debugText; } }
		public void WriteToDebugText(string text) { DebugText.text += text + "\n"; }

		protected override void InitCore(Singletons singletons)
		{
			base.InitCore(singletons);
			// The listener is set before RunPollerDispatcher starts the dispatcher, so it is in
			// place for the first dispatched message.
			dispatcher.listener = this;

			RunPollerDispatcher();
		}

		public override void Begin()
		{
			// A battle that has already ended is not restarted.
			if(CurrentControlState == ControlState.GameOver) return;
			this.CurrentControlState = ControlState.Beginning;
			Singletons.battleGUI.timeMeasure.SetTotalTimeOn(true);
			AnimationBlockLibrary.AnimationBlock beginVoice, soldierFadeIn;
			BeforeBattleTriggeredPassiveSkill.BeforeBattleTriggeredPassiveSkillResponse beforeBattleTriggeredPassiveSkillResponse;

			// BeginCore supplies the opening voice, the soldier fade-in and the pre-battle passive
			// skill response, which BeginAnim combines with the UI reset below.
			BeginCore(out beginVoice, out soldierFadeIn, out beforeBattleTriggeredPassiveSkillResponse);
			var beginAnimCollection = new AnimationBlockLibrary.ParallelAnimationCollection();
			beginAnimCollection.Add(() => Singletons.field.HighlightSelfAreaOff());
			beginAnimCollection.Add(() => Singletons.field.SetCollider(true));
			beginAnimCollection.Add(() => SetResignVisible(false));
			beginAnimCollection.Add(() => Singletons.battleGUI.decideButton.Hide());
			beginAnimCollection.Add(Singletons.pushPowerCounter.Hide());
			beginAnimCollection.Add(() => {
				// didBeginTurn で SetMaxTurnCount が呼べない都合でここにいます
				Singletons.battleGUI.turnCounter.SetMaxTurnCount(Singletons.battleParameters.maxTurnCount);
				Singletons.battleGUI.turnCounter.Hide();
			});

			var anim = BeginAnim(beginAnimCollection, beginVoice, soldierFadeIn, beforeBattleTriggeredPassiveSkillResponse);
			anim.Execute(
				() => {
					// Resign stays hidden through the opening and is shown only once it completes,
					// just before the first turn.
					SetResignVisible(true);
					this.BeginFirstTurn();
				});
		}

		public virtual void RunPollerDispatcher()
		{
			dispatcher.Run();
		}

		public virtual bool ReadyBattle()
		{
			Debug.Log("Received ReadyBattle");
			return true;
		}

		#region Turn
		protected override void BeginTurn()
		{
			BeginTurnCore();
			var anim = BeginTurnAnim();
			// Input opens only after the turn-begin animation has finished.
			anim.Execute(() => AwaitSelfOperation());
		}

		// DecideButton を押すまでの待機です
		protected void AwaitSelfOperation()
		{
			// A fresh operation each turn keeps the local player's inputs from carrying over.
			this.currentTurn.selfOperation = new PlayerOperation();
			var awaitSelfAnim = new AnimationBlockLibrary.SequentialAnimationCollection();
			// Only the first turn wraps the turn title in the Fight introduction; later turns show
			// the title alone.
			if (this.TurnCount == 1)
			{
				var turnTitle = new AnimationBlockLibrary.SingleAnimation((cb) => Singletons.battleGUI.ChangeTurn(TurnCount, cb));
				awaitSelfAnim.Add(Singletons.battleGUI.introduction.Fight(turnTitle));
			}
			else
			{
				awaitSelfAnim.Add(
					new AnimationBlockLibrary.SingleAnimation((cb) => Singletons.battleGUI.ChangeTurn(TurnCount, cb))
				);
			}
			// After the title, the camera switch, operation-begin notice, highlighting and a
			// captain voice start together.
			var switchCameraAndTurnTitleAnim = new AnimationBlockLibrary.ParallelAnimationCollection();
			awaitSelfAnim.Add(switchCameraAndTurnTitleAnim);
			switchCameraAndTurnTitleAnim.Add(Singletons.battleCamera.SwitchToInteractable());
			switchCameraAndTurnTitleAnim.Add(Singletons.battleGUI.operationNotificator.PerformOperationBegin);
			switchCameraAndTurnTitleAnim.Add(InteractableHighlightAnim());
			switchCameraAndTurnTitleAnim.Add(PerformOperationBeginVoice());

			// AwaitSelfOperationCore is what opens input, so nothing is operable until this whole
			// sequence ends.
			awaitSelfAnim.Execute(AwaitSelfOperationCore);
		}

		private AnimationBlockLibrary.AnimationBlock InteractableHighlightAnim()
		{
			return new AnimationBlockLibrary.SingleAnimation(() =>
			{
				Singletons.field.HighlightSelfArea();
				Singletons.field.HighlightSelfSoldier();
			});
		}
		private AnimationBlockLibrary.AnimationBlock InteractableHighlightOffAnim()
		{
			return new AnimationBlockLibrary.SingleAnimation(() =>
			{
				Singletons.field.HighlightSelfAreaOff();
				Singletons.field.HighlightSelfSoldierOff();
			});
		}

		private AnimationBlockLibrary.AnimationBlock PerformOperationBeginVoice()
		{
			// Every alive captain gets weight 1, so the draw is uniform: with three alive captains
			// each has a one-in-three chance of voicing the turn start.
			var dictionary = new Dictionary<Captain, float>();
			foreach(var captain in Singletons.players.SelfPlayer.camp.GetAllAliveCaptains()){
				dictionary.Add(captain, 1);
			}
			var picked = WeightedRandomDrawer<Captain>.Draw(dictionary, UnityEngine.Random.Range);
			return picked.Unit.PlayVoice(Situation.BattleTurnStart, false);
		}

		private AnimationBlockLibrary.AnimationBlock PerformOperationStopVoice()
		{
			// Same uniform draw as PerformOperationBeginVoice, but for the turn-end voice with the
			// other PlayVoice flag.
			var dictionary = new Dictionary<Captain, float>();
			foreach(var captain in Singletons.players.SelfPlayer.camp.GetAllAliveCaptains()){
				dictionary.Add(captain, 1);
			}
			var picked = WeightedRandomDrawer<Captain>.Draw(dictionary, UnityEngine.Random.Range);
			return picked.Unit.PlayVoice(Situation.BattleTurnEnd, true);
		}


		// オペレーションの入力を受け付けます
		protected virtual void AwaitSelfOperationCore()
		{
			// An animation callback can arrive after the battle ended; this keeps input from
			// reopening then.
			if(CurrentControlState == ControlState.GameOver){
				return;
			}

			this.CurrentControlState = ControlState.WaitingForSelfOperation;
			Singletons.field.SetCollider(false);
			Singletons.battleGUI.doNotTouch.ForceHide();
			// Every unit on the board becomes interactable, but only the local player's captains
			// show the skill touch effect.
			foreach(var square in this.Field.AllSquares){
				var unit = square.unit;
				if(unit != null){
					unit.Interactable = true;
					var cu = unit as CaptainUnit;
					if(cu != null && cu.Owner == Singletons.players.SelfPlayer){
						cu.ShowSkillTouchEffect();
					}
				}
			}

			// Without the decide button, the timer running out is what ends the operation.
			if(Singletons.battleValues.decideButtonEnabled){
				Singletons.battleGUI.decideButton.Show();
				Singletons.battleGUI.decideButton.Enable();
			}

			// Expiry calls RequestSelfOperation, so it passes the same state check as any other
			// request.
			StartTimer(RequestSelfOperation);
		}

		// オペレーションが決まりました
		public override void RequestSelfOperation()
		{
			// Once FinishSelfOperationCore moves the state on, a second request, such as the timer
			// after the player already decided, is logged and ignored.
			if(this.CurrentControlState != ControlState.WaitingForSelfOperation){
				Debug.LogError("Can't request an operation now!");
				return;
			}
			FinishSelfOperation();
		}

		// オペレーションを受け付けられなくして待機状態へ移行
		protected virtual void FinishSelfOperation()
		{
			// FinishSelfOperationCore changes state and stops the UI at once; the opponent wait
			// starts only after its returned animation.
			var anim = FinishSelfOperationCore();
			anim.Execute(AwaitOpponentOperation);
		}

		protected AnimationBlockLibrary.AnimationBlock FinishSelfOperationCore()
		{
			if(CurrentControlState == ControlState.GameOver){
				// An empty animation instead of null still lets callers Execute their
				// continuation.
				return AnimationBlockLibrary.AnimationBlock.EmptyAnimation;
			}
			this.CurrentControlState = ControlState.FinishingSelfOperation;
			Singletons.battleGUI.decideButton.Hide();
			// Stopping the counter keeps the timer from calling RequestSelfOperation again.
			Singletons.battleGUI.battleTimer.ForceStopCounter();
			return FinishSelfOperationBeforeAnim();
		}

		protected AnimationBlockLibrary.AnimationBlock FinishSelfOperationBeforeAnim()
		{
			var anim = new AnimationBlockLibrary.ParallelAnimationCollection();
			anim.Add(Singletons.battleGUI.operationNotificator.PerformOperationStop);
			anim.Add(Singletons.battleCamera.SwitchToEffect());
			anim.Add(PerformOperationStopVoice());
			anim.Add(InteractableHighlightOffAnim());
			anim.Add(() => Singletons.field.SetCollider(true));
			// Ends any move still in progress on each unit and makes it non-interactable; a local
			// captain reserved to use a skill keeps its touch effect.
			anim.Add(new AnimationBlockLibrary.SingleAnimation(() => {
				foreach(var square in this.Field.AllSquares){
					var unit = square.unit;
					if(unit != null){
					unit.OperationMoveEndCore(null, true);
					unit.Interactable = false;
					var cu = unit as CaptainUnit;
					if(cu != null && cu.Owner == Singletons.players.SelfPlayer && !cu.ReservedToUseSkill){
						cu.HideSkillTouchEffect();
					}
				}
				}

			}));
			return anim;
		}
		// 対戦相手からのオペレーションを待ち受ける状態に移行
		protected void AwaitOpponentOperation()
		{
			// A switch recorded while the local player was operating is carried out here instead
			// of waiting for the opponent.
			if (needSwitchToSingle == true)
			{
				AwakeSingleController();
			}
			else
			{
				var anim = AwaitOpponentOperationAnim();
				anim.Execute(() => {
					if(CurrentControlState == ControlState.GameOver){
						return;
					}
					// The state becomes WaitingForOpponentOperation only after the animation, and
					// RequestOpponentOperation rejects anything arriving earlier.
					this.CurrentControlState = ControlState.WaitingForOpponentOperation;
					ShowIndicator();
				});
			}
		}
		/// <summary>
		/// Subclasses can play something before the opponent wait; the base plays nothing.
		/// </summary>
		protected virtual AnimationBlockLibrary.AnimationBlock AwaitOpponentOperationAnim()
		{
			return AnimationBlockLibrary.AnimationBlock.EmptyAnimation;
		}
		public bool RequestOpponentOperation(PlayerOperation operation, int previousHash)
		{
			// Outside the opponent wait the operation is not stored and false is returned, so the
			// caller learns it was rejected.
			if(this.CurrentControlState != ControlState.WaitingForOpponentOperation) return false;
			this.currentTurn.opponentOperation = operation;
			FinishOpponentOperation(previousHash);
			return true;
		}
		public bool RequestOpponentSkipOperation(int previousHash){
			// A skip goes through the same checks as any operation, as the shared SkipOperation
			// value.
			return RequestOpponentOperation(PlayerOperation.SkipOperation, previousHash);
		}

		// 対戦相手からのオペレーション入手
		protected virtual void FinishOpponentOperation(int previousHash)
		{
			// 不正な値かどうか確認する
			if(VerifyValidOperation(Singletons.players.OpponentPlayer, this.currentTurn.opponentOperation)){
				// Validity is checked before the hash, so a malformed operation is reported as a
				// bad move even if its hash also mismatches.
				if(VerifyPreviousOperationHash(previousHash)){
					var anim = FinishOpponentOperationCore();
					// オペレーションを盤面に反映して、計算開始
					anim.Execute(PerformTurn);
				}else{
					// hashがあってない場合はCPUに切り替える
					Debug.LogWarning(string.Format("BadPreviousOperationHash {0} detected, switching to CPU!", previousHash));
					OnBadPreviousOperationHash();
				}
			}else{
				// operationがおかしい場合はCPUに切り替える
				Debug.LogWarning("BadOperation detected, switching to CPU!");
				OnBadOperation();
			}
		}

		protected AnimationBlockLibrary.AnimationBlock FinishOpponentOperationCore()
		{
			if(CurrentControlState == ControlState.GameOver){
				return AnimationBlockLibrary.AnimationBlock.EmptyAnimation;
			}
			this.CurrentControlState = ControlState.FinishingOpponentOperation;

			var anim = new AnimationBlockLibrary.SequentialAnimationCollection();
			anim.Add(FinishOpponentOperationBeforeAnim());
			// Swaps from every move operation are counted first so one replay speed is chosen for
			// the whole operation.
			if(!this.currentTurn.opponentOperation.IsSkip){
				// 相手はスキップしなかったので、盤上に適用する
				int count = 0;
				foreach(var v in this.currentTurn.opponentOperation.operations){
					var move = v as PlayerOperation.OperationMove;
					if(move != null){
						count += move.swaps.Count;
					}
				}
				float swapTime;
				// With a base of 0.1 s, a maximum of 2 s and 40 swaps, 4 s is too long, so each
				// swap gets 2 / 40 = 0.05 s; with no swaps the base time is kept.
				if(count * opponentOperationBaseSwapTime > opponentOperationMaxTotalTime){
					swapTime = opponentOperationMaxTotalTime / count;
				}else{
					swapTime = opponentOperationBaseSwapTime;
				}
				// A swap shorter than one frame at the target frame rate is applied instantly
				// instead: at 60 fps the cutoff is about 0.0167 s.
				bool instant = swapTime < 1f / Application.targetFrameRate;
				// Number of instant swaps applied between frame waits, spreading all swaps over
				// opponentOperationMaxTotalTime: 300 swaps at 60 fps and 2 s give ceil(300 / 120)
				// = 3.
				int framesPerSwap = Mathf.CeilToInt(count / (Application.targetFrameRate * opponentOperationMaxTotalTime));
				foreach(var op in this.currentTurn.opponentOperation.operations){
					var move = op as PlayerOperation.OperationMove;
					if(move != null){
						if(!instant){
							foreach(var swap in move.swaps){
								anim.Add(Unit.Swap(Field, swap.selected, swap.target, swapTime, false));
							}
						}else{
							// Counts swaps since the last frame wait; on reaching framesPerSwap a
							// wait is inserted and the count restarts, and each move ends with one
							// more wait.
							int canSwap = 0;
							foreach(var swap in move.swaps){
								if(canSwap == framesPerSwap){
									canSwap = 0;
									anim.Add(this.WaitForNextFrame());
								}
								anim.Add(Unit.SwapInstant(Field, swap.selected, swap.target, false));
								canSwap++;
							}
							anim.Add(this.WaitForNextFrame());
						}
						if(Singletons.battleAnalyzer != null){
							// The analyzer is told whether the unit on the last swap's target
							// square is a captain.
							Singletons.battleAnalyzer.RegisterOperationMove(Singletons.players.OpponentPlayer, move, Singletons.field.GetNormalSquare(move.swaps.Last().target).unit.IsCaptainUnit);
						}
					}else{
						var skillOp = op as PlayerOperation.OperationSkill;
						if(skillOp != null){
							var color = skillOp.color;
							// A skill operation primes the opponent's captain of that color
							// instead of moving units.
							anim.Add(Singletons.players.OpponentPlayer.camp.GetCaptain(color).PrimeSkill());
						}
					}
				}
			}else{
				// 相手がスキップしたので盤面をいじらない
			}
			return anim;
		}
		protected AnimationBlockLibrary.AnimationBlock FinishOpponentOperationBeforeAnim()
		{
			var anim = new AnimationBlockLibrary.SequentialAnimationCollection();
			// Hiding the indicator is the first step of the replay, so it is gone before any swap
			// plays.
			anim.Add(() => {
				HideIndicator();
				this.waitingOpponentInfo = null;
			});
			return anim;
		}
		protected void ShowIndicator()
		{
			// Only the first call saves the message, so later calls, which find the waiting text
			// set, cannot overwrite the saved default with it.
			if(defaultIndicatorMessage == null){
				defaultIndicatorMessage = ProcessingIndicatorController.Instance.Message;
			}

			ProcessingIndicatorController.Instance.Message = WaitingOpponentMessage;
			this.waitingOpponentInfo = ProcessingIndicatorController.Instance.StartProcessing();
		}

		protected void HideIndicator()
		{
			// With no indicator running only the message is restored.
			if(waitingOpponentInfo != null){
				ProcessingIndicatorController.Instance.FinishProcessing(this.waitingOpponentInfo);
				this.waitingOpponentInfo = null;
			}
			ProcessingIndicatorController.Instance.Message = defaultIndicatorMessage;
		}
		#endregion

		#region PerformTurn
		protected override void PerformTurn()
		{
			if(CurrentControlState == ControlState.GameOver) return;
			this.CurrentControlState = ControlState.PerformingTurn;
			// Turn time is measured only while the turn's animation runs.
			Singletons.battleGUI.timeMeasure.SetTurnTimeOn(true);

			var anim = PerformTurnCore();
			anim.Execute(() => {
				Singletons.battleGUI.timeMeasure.SetTurnTimeOn(false);
				PerformTurnCallback();
			});
		}
		#endregion

		protected void OnBadOperation()
		{
			testVerifyValidOperation = false;
			// The bad move is reported as ConflictByBadMove and the CPU takes over at once.
			SwitchToSingleCore(BattleApiEventType.ConflictByBadMove);
			AwakeSingleController();
		}
		protected void OnBadPreviousOperationHash()
		{
			testVerifyPreviousOperationHash = false;
			// A hash miss is reported as ConflictByHashMiss and the CPU takes over at once.
			SwitchToSingleCore(BattleApiEventType.ConflictByHashMiss);
			AwakeSingleController();
		}

		public bool SwitchToSingle(BattleApiEventType? reason)
		{
			// Allowed only while waiting for the opponent, returning false otherwise; reason may
			// be null.
			if(this.CurrentControlState != ControlState.WaitingForOpponentOperation) return false;
			SwitchToSingleCore(reason);
			AwakeSingleController();
			return true;
		}

		protected virtual void SwitchToSingleCore(BattleApiEventType? reason)
		{
			if(Singletons.battleAnalyzer != null){
				Singletons.battleAnalyzer.RegisterSwitchToCpu();
			}
			// Only records the switch; AwakeSingleController performs it, either at once or from
			// AwaitOpponentOperation.
			needSwitchToSingle = true;
		}
		protected void AwakeSingleController()
		{
			if(CurrentControlState == ControlState.GameOver){
				return;
			}
			// A second handover attempt only logs a warning.
			if(awakedSingleController){
				Debug.LogWarning("already awaked single controller");
				return;
			}
			awakedSingleController = true;

			this.dispatcher.Stop();

			// CPUのコントローラーを用意して引き継ぐ
			var cpuController = SingleplayerController.Create();
			// The CPU controller is registered before InitCore and receives this controller's
			// scene backup, talk result, fields and state, so it carries on with the same turn.
			Singletons.controller = cpuController;
			cpuController.InitCore(Singletons);
			cpuController.sceneBackup = sceneBackup;
			cpuController.TalkSearchResult = TalkSearchResult;
			cpuController.CopyFields(this);
			cpuController.CurrentControlState = this.CurrentControlState;
			HideIndicator();
			Singletons.battleGUI.battleMessage.ShowMessage("対戦相手が<color=#FE9D53FF>CPU</color>に切り替わりました", 4).Execute();
			// It then computes its own operation for the current turn and enters the opponent
			// wait.
			cpuController.RunPollerDispatcher();
			cpuController.CalculateAndEnqueOperation();
			cpuController.AwaitOpponentOperation();


			// Unity destroys the object at the end of the frame, so the rest of this call still
			// runs.
			Destroy(this.gameObject);
		}

		protected override void PerformGameOver(BattleResultType resultType)
		{
			TerminateBattle(resultType);
			Singletons.battleResultController.GameOver(resultType);
		}
		protected virtual void TerminateBattle(BattleResultType resultType)
		{
			if(this.Singletons.battleAnalyzer != null){
				this.Singletons.battleAnalyzer.FinishBattle(resultType);
				this.Singletons.networkController.SendAnalytics(this.Singletons.battleAnalyzer.Battle, null);
			}

			// GameOver is set first so every GameOver guard drops pending animation callbacks.
			this.CurrentControlState = ControlState.GameOver;
			dispatcher.Stop();
			// PauseEnd restores Time.timeScale to 1, so a battle ending while paused does not stay
			// frozen.
			PauseEnd();
			Singletons.battleGUI.timeMeasure.SetTotalTimeOn(false);
			
			Singletons.battleGUI.battleTimer.ForceStopCounter();
			Singletons.battleGUI.resignButton.ForceClosePopup();
			Singletons.battleGUI.decideButton.Hide();
			SetResignVisible(false);
			HideIndicator();
		}

		/// <summary>
		/// 操作時間計測開始
		/// </summary>
		/// <param name="callback">操作終了時コールバック</param>
		public virtual void StartTimer(Action callback)
		{
			// Counts down TurnTime and calls callback on expiry; this class passes false as the
			// second argument, MultiplayerController passes true.
			Singletons.battleGUI.battleTimer.StartCounter(TurnTime, false, callback);
		}
		public virtual void SetResignVisible(bool visible)
		{
			Singletons.battleGUI.resignButton.gameObject.SetActive(visible);
		}

		/// <summary>
		/// Time.timeScale 0 halts time-scaled updates until PauseEnd sets it back to 1, and the
		/// resign button is enabled on the pause screen.
		/// </summary>
		public override void PauseStart()
		{
			//タイマー停止
			Time.timeScale = 0;
			Singletons.battleGUI.pauseScreen.SetActive(true);
			Singletons.battleGUI.resignButton.ForceClosePopup();
			Singletons.battleGUI.resignButton.EnableResignButton();
		}

		public override void PauseEnd()
		{
			Time.timeScale = 1;
			Singletons.battleGUI.pauseScreen.SetActive(false);
		}

		// IBattleDispatcherListener
		bool IBattleDispatcherListener.ResignOpponent(){
			// Forwards the dispatcher's resign message to the inherited ResignOpponent.
			return ResignOpponent();
		}
	}
}
