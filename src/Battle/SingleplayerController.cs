/*
 * Plays the opponent's side with an AI brain set up for the opponent player at initialisation. At
 * each turn start the brain decides an operation, which is queued on a local poller under the
 * current turn's previous hash. ControllerWithHuman also creates this class when a battle falls
 * back to the CPU.
 */
using System;
using Belretec.Battle.AI;
using Belretec.Common;
using Belretec.Common.Enum;
using UnityEngine;

namespace Belretec.Battle
{
	public class SingleplayerController : ControllerWithHuman
	{
		[SerializeField]
		protected BattlePollerSingleplayer poller;
		[SerializeField]
		protected AIBrainRunner brain;
		[SerializeField]
		protected bool forceAISkip = false;

		public SingleplayerController()
		{
		}

		public static SingleplayerController Create(){
			var prefab = Resources.Load<GameObject>("Prefabs/Battle/Controller/SingleplayerController");
			return UnityEngine.Object.Instantiate<GameObject>(prefab).GetComponent<SingleplayerController>();
		}

		protected override void InitCore(Singletons singletons)
		{
			base.InitCore(singletons);
			AIBrainFactoryFactory.InitAIParameter(singletons.battleValues.aiParameterId, brain);
			brain.Init(singletons.players.OpponentPlayer);
		}

		protected override AnimationBlockLibrary.AnimationBlock BeginVoiceAnim()
		{
			Captain beginCaptain = null;
			foreach(var captain in Singletons.players.OpponentPlayer.camp.GetAllCaptains()) {
				// The opening voice comes from the opponent captain whose card id matches the
				// leader id in the single-player battle values; without a match the base voice is
				// used.
				if(captain.CardData.id == (Singletons.battleValues as BattleValuesSingle).OpponentLeaderCardId)
				{
					beginCaptain = captain;
					break;
				}
			}
			if(beginCaptain == null)
			{
				Debug.LogError("Opponent leader undefined!");
				return base.BeginVoiceAnim();
			}
			else
			{
				return beginCaptain.Unit.PlayVoice(Situation.BattleBoss, true);
			}
		}

		protected override void BeginTurn()
		{
			base.BeginTurn();
			// The AI decision starts after the base turn setup has started its animation.
			CalculateAndEnqueOperation();
		}

		/// <summary>
		/// CPU操作を作成してエンキュー
		/// </summary>
		public virtual void CalculateAndEnqueOperation()
		{
			// With forceAISkip the brain is not asked and a skip is always queued.
			if(!forceAISkip){
				brain.DecideOperation((PlayerOperation operation) => {
					if(!operation.IsSkip){
						poller.EnqueueOperation(operation, currentTurn.previousHash);
					}else{
						poller.EnqueSkip(currentTurn.previousHash);
					}
				});
			}else{
				poller.EnqueSkip(currentTurn.previousHash);
			}
		}

		private void OnApplicationPause(bool pauseStatus)
		{
			// Backgrounding pauses the battle except in the GameOver, None and IsBattleTest
			// states; returning does not unpause it.
			if(pauseStatus && CurrentControlState != ControlState.GameOver && CurrentControlState != ControlState.None && CurrentControlState != ControlState.IsBattleTest) {
				PauseStart();
			}
		}
	}
}
