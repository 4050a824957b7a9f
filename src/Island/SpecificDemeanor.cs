/*
 * Maps a card's action id for a demeanor to a table entry and turns it into queued marionette
 * children. Act reads the id from CardId. If the id is zero or has no entry, Act clears the queue
 * and idles; otherwise it hands the entry to the subclass's Execute. TappedAction builds its table
 * from every TappedMotion value and queues tapping-self, moving and idling children.
 */
using System;
using Belretec.Card;
using UnityEngine;
using Belretec.Island.Marionettes;
using Belretec.CharacterBody;
using System.Collections.Generic;
using Belretec.Common.Enum;
using Elrezo;

namespace Belretec.Island
{
	public abstract class SpecificDemeanor<TPrameter> : IMarionetteDemeanor
	{
		const int EmptyMotion = 0; // MotionId = 0 を空モーションとする。

		public abstract Demeanor Demeanor { get; }
		protected abstract Dictionary<int, TPrameter> Parameters { get; }

		protected SpecificDemeanor()
		{
		}

		public void Act(IMarionetteAccessor marionetteAccessor)
		{
			var actionId = marionetteAccessor.CardId.GetAction(Demeanor);
			if (actionId == EmptyMotion)
			{
				DoEmptyMotion(marionetteAccessor);
				return;
			}

			TPrameter parameter;
			// A missing id is logged as an error and treated like the empty motion, so a bad card
			// value still leaves the marionette idling.
			if (!Parameters.TryGetValue(actionId, out parameter))
			{
				DoEmptyMotion(marionetteAccessor);
				Debug.LogError("undefined motion: " + Demeanor + " - " + actionId);
				return;
			}

			Execute(marionetteAccessor, parameter);
		}

		protected virtual void DoEmptyMotion(IMarionetteAccessor marionetteAccessor)
		{
			Debug.LogWarning("do empty motion: " + Demeanor);

			// Clearing here means an empty or unknown id also cancels anything queued before Act
			// was called.
			marionetteAccessor.ClearQueue();
			marionetteAccessor.EnqueueChild<MarionetteChildIdling>();
		}

		protected abstract void Execute(IMarionetteAccessor marionetteAccessor, TPrameter parameter);
	}

	public class TappedAction : SpecificDemeanor<TappedMotion>
	{
		public override Demeanor Demeanor { get { return Demeanor.TappedAction; } }

		static Dictionary<int, TappedMotion> parameters;
		protected override Dictionary<int, TappedMotion> Parameters
		{
			get
			{
				if (parameters == null)
				{
					parameters = new Dictionary<int, TappedMotion>();
					// Adds one entry per named member, keyed by its numeric value. Two members
					// sharing a value would make Add throw, and a member valued 0 is never reached
					// because Act handles id 0 first.
					foreach(TappedMotion tappedMotion in Enum.GetValues(typeof(TappedMotion)))
					{
						parameters.Add((int)tappedMotion, tappedMotion);
					}
				}
				return parameters;
			}
		}

		protected override void Execute(IMarionetteAccessor marionetteAccessor, TappedMotion tappedMotion)
		{
			switch (tappedMotion)
			{
				case TappedMotion.GazeAndDash: GazeAndDash(marionetteAccessor); break;
				case TappedMotion.GazeOnly: GazeOnly(marionetteAccessor); break;
				case TappedMotion.WaveHand: WaveHand(marionetteAccessor); break;
			}

			// Appended after every case, including a TappedMotion the switch does not list, so
			// every Execute ends by queuing idling.
			marionetteAccessor.EnqueueChild<MarionetteChildIdling>();
		}

		void GazeAndDash(IMarionetteAccessor marionetteAccessor)
		{
			GazeOnly(marionetteAccessor);
			// The run is added only when a random castle landing spot exists; otherwise the tap
			// reaction is just the gaze followed by idling.
			var destinationOption = MarionetteLandingSpotUtility.GetRandomCastleLandingSpot();
			if (!destinationOption.IsEmpty)
			{
				var destination = destinationOption.Get();
				marionetteAccessor.EnqueueChild<MarionetteChildMoving>(child => {
					child.SetDestination(destination);
					child.OverwriteMovingPattern(MovingPattern.Run);
					child.OverwriteJumpable(true);
				});
			}
		}

		void GazeOnly(IMarionetteAccessor marionetteAccessor)
		{
			// The first child turns toward the player and ends when the turn ends; the second
			// gazes while the IslandTapped voice plays and ends with the voice.
			marionetteAccessor.EnqueueChild<MarionetteChildTappingSelf>(child => {
				child.SetSimpleDemeanorParameter(new SimpleDemeanorParameter(CaptainUnitBody.Pose.Gaze)
				                                 	.SetTurnOperation(TurnOperation.Player, true));
			});
			marionetteAccessor.EnqueueChild<MarionetteChildTappingSelf>(child => {
				child.SetSimpleDemeanorParameter(new SimpleDemeanorParameter(CaptainUnitBody.Pose.Gaze)
				                                 	.SetTurnOperation(TurnOperation.Player, false)
				                                 	.SetVoiceSituation(Situation.IslandTapped, true));
			});
		}

		void WaveHand(IMarionetteAccessor marionetteAccessor)
		{
			var armTypeToPoseMap = new Dictionary<int, CaptainUnitBody.Pose>() {
				{ 2, CaptainUnitBody.Pose.WaveHandLeft },
				{ 1, CaptainUnitBody.Pose.WaveHandRight },
				{ 3, CaptainUnitBody.Pose.WaveHandBig }
			};
			// Reads the card's WaveHand action id, not the TappedAction one: 1 waves right, 2
			// left, 3 big. Any other id leaves pose at default(CaptainUnitBody.Pose).
			var actionId = marionetteAccessor.CardId.GetAction(Demeanor.WaveHand);
			CaptainUnitBody.Pose pose;
			armTypeToPoseMap.TryGetValue(actionId, out pose);

			marionetteAccessor.EnqueueChild<MarionetteChildTappingSelf>(child => {
				child.SetSimpleDemeanorParameter(new SimpleDemeanorParameter(pose)
				                                 	.SetTurnOperation(TurnOperation.Player, false)
				                                 	.SetVoiceSituation(Situation.IslandTapped, true));
			});
		}
	}
}
