/*
 * Plays the turn-change banner. PerformChangeTurn chooses one of three layouts by comparing
 * turnCount with battleParameters.maxTurnCount: the turn number alone in the first half, the turn
 * number raised plus a remaining-turn count in the second half, and a last-turn banner with the
 * danger BGM from maxTurnCount on. Each layout activates only its own transforms and hands
 * callback to the animation block's Execute. PerformAllTurnEnd shows only the all-turn-end banner.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common;
using Belretec.Common.Sounds.CriWare;

namespace Belretec.Battle
{
	public class ChangeTurn : MonoBehaviour
	{

		[SerializeField]
		protected RectTransform turnTransform;
		[SerializeField]
		protected RectTransform remainedTurnTransform;
		[SerializeField]
		protected RectTransform lastTurnTransform;
		[SerializeField]
		protected RectTransform allTurnEndTransform;
		[SerializeField]
		protected Text turnCountText;
		[SerializeField]
		protected Text remainCountText;
		[SerializeField]
		protected BattleGUI battleGUI;

		[SerializeField]
		protected AnimatorHelper animator;

		[SerializeField]
		protected GameObject turnCount;

		public Singletons Singletons { get { return battleGUI.Singletons; } }
		
		private static readonly string ChangeTurnAnimName = "ChangeTurn";
		private static readonly string ChangeLastTurnAnimName = "ChangeLastTurn";
		private static readonly string AllTurnEndAnimName = "AllTurnEnd";

		/// <summary>
		/// Offset that lifts the turn number to make room for the remaining-turn count.
		/// </summary>
		private static readonly Vector3 TurnTransformPosition = new Vector3(0.0f, 35.0f, 0.0f);

		//最終ターンの1/2のターン数まではTurnTransform、1/2のターンから最終ターンまではremainedTurnTransform、最終ターンからはlastTurnTransform
		public void PerformChangeTurn(int turnCount, Action callback)
		{
			// Integer division: with maxTurnCount 10 the halfway mark is 5, so turns 1 to 4 take
			// this branch, 5 to 9 the next, and 10 and up the last.
			if (turnCount < this.Singletons.battleParameters.maxTurnCount / 2)
			{
				turnCountText.text = turnCount.ToString();
				turnTransform.gameObject.SetActive(true);
				turnTransform.localPosition = Vector3.zero;
				remainedTurnTransform.gameObject.SetActive(false);
				allTurnEndTransform.gameObject.SetActive(false);
				lastTurnTransform.gameObject.SetActive(false);
				animator.PlayAnimationWithTrigger(ChangeTurnAnimName).Execute(callback);
				
			}
			else if (turnCount < this.Singletons.battleParameters.maxTurnCount)
			{
				turnCountText.text = turnCount.ToString();
				turnTransform.gameObject.SetActive(true);
				turnTransform.localPosition = TurnTransformPosition;
				remainedTurnTransform.gameObject.SetActive(true);
				// Counts the current turn as remaining: turn 7 of 10 shows 4.
				remainCountText.text = (this.Singletons.battleParameters.maxTurnCount - turnCount + 1).ToString();
				allTurnEndTransform.gameObject.SetActive(false);
				lastTurnTransform.gameObject.SetActive(false);
				animator.PlayAnimationWithTrigger(ChangeTurnAnimName).Execute(callback);
			}
			else
			{
				turnTransform.gameObject.SetActive(false);
				remainedTurnTransform.gameObject.SetActive(false);
				lastTurnTransform.gameObject.SetActive(true);
				allTurnEndTransform.gameObject.SetActive(false);

				animator.PlayAnimationWithTrigger(ChangeLastTurnAnimName).Execute(callback);

				// BGMを危機用に変更
				SoundManager.Instance.ChangeBattleBGMToDanger();
			}
		}

		public void PerformAllTurnEnd(Action callback)
		{
			turnTransform.gameObject.SetActive(false);
			remainedTurnTransform.gameObject.SetActive(false);
			lastTurnTransform.gameObject.SetActive(false);
			allTurnEndTransform.gameObject.SetActive(true);
			animator.PlayAnimationWithTrigger(AllTurnEndAnimName).Execute(callback);

		}

		/// <summary>
		/// Show and Hide toggle only the turnCount object, not the banners.
		/// </summary>
		public void Show()
		{
			turnCount.SetActive(true);
		}

		public void Hide()
		{
			turnCount.SetActive(false);
		}

	}
}
