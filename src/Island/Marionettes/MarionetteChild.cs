/*
 * Runs a marionette as a queue of child behaviours, with interrupters that can cut the current
 * child short. Init binds a child to its marionette and fixes its interrupter list. Each
 * LateUpdateChild then polls those interrupters in order; the first one that fires replaces the
 * marionette's queue and marks the child forcibly finished. A forcibly finished child reports
 * completion only once the pose is no longer aerial. The entering, exiting and falling children
 * play one pose each, ignore interrupters and forced finishing, and queue the next child when
 * their pose completes.
 */
using UnityEngine;
using Belretec.Card;
using Belretec.CharacterBody;
using Belretec.Island.Marionettes;
using System;
using Belretec.Common;
using Elrezo;
using System.Collections.Generic;
using System.Linq;

namespace Belretec.Island.Marionettes
{
	public abstract class MarionetteInterrupter : MarionetteParts
	{
		public MarionetteInterrupter(Marionette marionette)
			: base(marionette)
		{
		}
		public abstract bool Interrupt();
	}
	public class MarionetteInterrupterFalling : MarionetteInterrupter
	{
		public MarionetteInterrupterFalling(Marionette marionette)
			: base(marionette)
		{
		}

		public override bool Interrupt()
		{
			// A missing landing spot counts as existing, so the fall starts only when the spot's
			// owned tile is gone from the DisplayTileRepository.
			var landingSpotExists = Marionette.CurrentLandingSpot
			                                  .Map(spot => spot.ownedTileId)
			                                  .Map(ownedTileid => OneSceneSingletonMonoBehaviour<DisplayTileRepository>.Instance.Exists(ownedTileid))
			                                  .GetOrElse(true);
			if (landingSpotExists)
			{
				return false;
			}

			// The queue is emptied first so FallingToBottom is the only queued child; that child
			// then queues WaitingForFalling itself.
			MA.ClearQueue();
			MA.EnqueueChild<MarionetteChildFallingToBottom>();
			return true;
		}
	}
	public class MarionetteInterrupterInvisibleState : MarionetteInterrupter
	{
		public MarionetteInterrupterInvisibleState(Marionette marionette)
			: base(marionette)
		{
		}

		public override bool Interrupt()
		{
			if (!IslandStateFunctions.IsEditingState())
			{
				return false;
			}

			MA.ClearQueue();
			// Goes through the exiting jump and effect before turning invisible, whereas the
			// Direct variant below queues MarionetteChildInvisible straight away.
			MA.EnqueueChild<MarionetteChildExiting>();
			return true;
		}
	}
	public class MarionetteInterrupterInvisibleStateDirect : MarionetteInterrupter
	{
		public MarionetteInterrupterInvisibleStateDirect(Marionette marionette)
			: base(marionette)
		{
		}

		public override bool Interrupt()
		{
			if (!IslandStateFunctions.IsEditingState())
			{
				return false;
			}

			MA.ClearQueue();
			MA.EnqueueChild<MarionetteChildInvisible>();
			return true;
		}
	}
	public class MarionetteInterrupterLiftingTile : MarionetteInterrupter
	{
		public MarionetteInterrupterLiftingTile(Marionette marionette)
			: base(marionette)
		{
		}

		public override bool Interrupt()
		{
			if (!MA.Variables.IsCurrentPositionOnLiftedTile)
			{
				return false;
			}
			// The flag is reset before acting so one lifted-tile event fires this interrupter
			// once, not on every following frame.
			MA.Variables.ResetLiftedTileFlag();

			MA.ClearQueue();
			(new ActionOnLiftingTile()).Act(MA);
			return true;
		}
	}
	public class MarionetteInterrupterTappingSelf : MarionetteInterrupter
	{
		public MarionetteInterrupterTappingSelf(Marionette marionette)
			: base(marionette)
		{
		}

		public override bool Interrupt()
		{
			if (!MA.Variables.IsTapped)
			{
				return false;
			}
			// The tapped flag is cleared only here, so if an earlier interrupter fires first, the
			// tap stays pending rather than being dropped.
			MA.Variables.ResetTappedFlag();

			// TappedAction does not clear the queue for a valid action id, so clearing it here is
			// what makes the tap reaction replace the current plan.
			MA.ClearQueue();
			(new TappedAction()).Act(MA);
			return true;
		}
	}

	public abstract class MarionetteChild : MonoBehaviour
	{
		protected Marionette Marionette { get; private set; }
		protected IMarionetteAccessor MA { get { return Marionette; } }

		/// <summary>
		/// Once true, interrupters are no longer polled; it is set by the first interrupter that
		/// fires or by FinishImmediate.
		/// </summary>
		protected bool forciblyFinished = false;
		/// <summary>
		/// Null until Init, so calling LateUpdateChild before Init would throw when iterating it.
		/// </summary>
		private IEnumerable<MarionetteInterrupter> interrupters = null;

		public virtual bool IsVisible { get { return true; } }

		protected abstract void InitChildAdditionally();
		protected abstract bool LateUpdateChildAdditionally();
		protected abstract void FinishChildAdditionally();

		protected virtual IEnumerable<MarionetteInterrupter> GetInterrupters()
		{
			// Polled in this order and the first hit wins; while the island is in editing state, a
			// pending fall, lifted tile or tap is not handled by this child.
			return new MarionetteInterrupter[] {
				Marionette.InterrupterInvisibleState,
				Marionette.InterrupterFalling,
				Marionette.InterrupterLiftingTile,
				Marionette.InterrupterTappingSelf
			};
		}

		public void Init(Marionette marionette)
		{
			Marionette = marionette;
			interrupters = GetInterrupters();
			InitChildAdditionally();
		}
		/// <summary>
		/// True means done: either forcibly finished and not aerial, or the subclass's
		/// LateUpdateChildAdditionally reports completion.
		/// </summary>
		public bool LateUpdateChild()
		{
			if (!forciblyFinished)
			{
				CheckInterrupters();
			}
			if (CheckForciblyFinished())
			{
				return true;
			}
			return LateUpdateChildAdditionally();
		}
		void CheckInterrupters()
		{
			foreach (var i in interrupters)
			{
				if (!i.Interrupt())
				{
					continue;
				}
				forciblyFinished = true;
				break;
			}
		}
		protected virtual bool CheckForciblyFinished()
		{
			if (!forciblyFinished)
			{
				return false;
			}
			// An interrupted child keeps running its own update while the pose is aerial, so a
			// jump is not cut off mid-air.
			if (MA.Pose.IsAerial)
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Has effect only in children that keep the base CheckForciblyFinished; the entering,
		/// exiting and falling children override it to return false.
		/// </summary>
		public void FinishImmediate()
		{
			forciblyFinished = true;
		}
		public void FinishChild()
		{
			FinishChildAdditionally();
		}
	} // MarionetteChild
	public class MarionetteChildEntering : MarionetteChild
	{
		public override bool IsVisible { get { return true; } }

		bool isEntered = false;
		bool isFinished = false;
		float poseSetTime;

		/// <summary>
		/// The body stays hidden until the jump reaches its aerial phase; the time SetPose returns
		/// is compared with MA.Pose.SetTime before the aerial ratio is trusted.
		/// </summary>
		protected override void InitChildAdditionally()
		{
			HideBody();
			poseSetTime = MA.Pose.SetPose(CaptainUnitBody.Pose.JumpOnIsland, () => {
				isFinished = true;
				MA.ClearQueue();
				MA.EnqueueChild<MarionetteChildIdling>();
			});
		}

		void ShowBody()
		{
			MA.Body.InstantiatedBody.transform.localPosition = Vector3.zero;
		}
		void HideBody()
		{
			MA.Body.InstantiatedBody.transform.localPosition = IslandConstants.InvisiblePosition;
		}

		void StartEntering()
		{
			isEntered = true;
			ShowBody();
			CreateEnteringEffect();
		}

		void CreateEnteringEffect()
		{
			var effect = Instantiate(OneSceneSingletonMonoBehaviour<MarionetteAssets>.Instance.EnteringEffect);
			if (effect != null)
			{
				effect.transform.SetParent(Marionette.transform, false);
			}
		}

		/// <summary>
		/// No interrupters, so editing, falling or taps cannot cut the entrance short.
		/// </summary>
		protected override IEnumerable<MarionetteInterrupter> GetInterrupters()
		{
			return Enumerable.Empty<MarionetteInterrupter>();
		}

		protected override bool LateUpdateChildAdditionally()
		{
			// isEntered makes the reveal happen once; a missing aerial ratio counts as still
			// before the aerial phase.
			if (!isEntered && MA.Pose.SetTime >= poseSetTime)
			{
				if (MA.Pose.AerialRatio.Map(r => !r.IsBeforeAerial).GetOrElse(false))
				{
					StartEntering();
				}
			}
			return isFinished;
		}
		protected override bool CheckForciblyFinished()
		{
			return false;
		}
		protected override void FinishChildAdditionally()
		{
		}
	} // MarionetteChildEntering
	public class MarionetteChildExiting : MarionetteChild
	{
		bool isFinished = false;
		float poseSetTime;

		GameObject effect;

		protected override void InitChildAdditionally()
		{
			// TerminatePose is reached from this completion callback and also from
			// LateUpdateChildAdditionally once the aerial ratio reports the aerial phase is over.
			poseSetTime = MA.Pose.SetPose(CaptainUnitBody.Pose.JumpOnIsland, () => {
				TerminatePose();
			});
			CreateExitingEffect();
		}
		void TerminatePose()
		{
			isFinished = true;
			// Unlike entering, the queue is not cleared here, so the invisible child is appended
			// after anything already queued.
			MA.EnqueueChild<MarionetteChildInvisible>();
		}

		void CreateExitingEffect()
		{
			effect = Instantiate(OneSceneSingletonMonoBehaviour<MarionetteAssets>.Instance.ExitingEffect);
			if (effect != null)
			{
				effect.transform.SetParent(transform, false);
			}
		}

		protected override IEnumerable<MarionetteInterrupter> GetInterrupters()
		{
			return Enumerable.Empty<MarionetteInterrupter>();
		}

		protected override bool LateUpdateChildAdditionally()
		{
			if (MA.Pose.SetTime >= poseSetTime)
			{
				if (MA.Pose.AerialRatio.Map(r => r.IsAfterAerial).GetOrElse(false))
				{
					TerminatePose();
				}
			}
			return isFinished;
		}
		protected override bool CheckForciblyFinished()
		{
			return false;
		}

		protected override void FinishChildAdditionally()
		{
			if (effect != null)
			{
				// Detached with its world position kept, so the effect stops following this
				// child's transform once the child finishes.
				effect.transform.SetParent(null, true);
			}
		}
	} // MarionetteChildExiting
	public class MarionetteChildFallingToBottom : MarionetteChild
	{
		bool isFinished = false;
		protected override void InitChildAdditionally()
		{
			// The falling interrupter has already cleared the queue before queuing this child, so
			// WaitingForFalling is appended without clearing.
			MA.Pose.SetPose(CaptainUnitBody.Pose.FallToBottom, () => {
				isFinished = true;
				MA.EnqueueChild<MarionetteChildWaitingForFalling>();
			});
			MA.Voice.Talk(Common.Enum.Situation.EmotionSurprised, null);
		}

		protected override IEnumerable<MarionetteInterrupter> GetInterrupters()
		{
			return Enumerable.Empty<MarionetteInterrupter>();
		}

		protected override bool LateUpdateChildAdditionally()
		{
			return isFinished;
		}
		protected override bool CheckForciblyFinished()
		{
			return false;
		}
		protected override void FinishChildAdditionally()
		{
		}
	} // MarionetteChildFallingToBottom
	public class MarionetteChildFallingToGround : MarionetteChild
	{
		bool isFinished = false;
		protected override void InitChildAdditionally()
		{
			// Landing replaces whatever is queued with idling.
			MA.Pose.SetPose(CaptainUnitBody.Pose.FallToGround, () => {
				isFinished = true;
				MA.ClearQueue();
				MA.EnqueueChild<MarionetteChildIdling>();
			});
		}

		protected override IEnumerable<MarionetteInterrupter> GetInterrupters()
		{
			return Enumerable.Empty<MarionetteInterrupter>();
		}

		protected override bool LateUpdateChildAdditionally()
		{
			return isFinished;
		}
		protected override bool CheckForciblyFinished()
		{
			return false;
		}

		protected override void FinishChildAdditionally()
		{
		}
	} // MarionetteChildFallingToGround
} // namespace Belretec.Island.Marionettes
