/*
 * Holds the options for single-pose demeanors and the base class that plays them.
 * SimpleDemeanorParameter is filled through chained setters that each return the same object.
 * SimpleDemeanor.Execute appends a specific-motion child that carries the parameter, then an
 * idling child flagged as following a specific motion.
 */
using System;
using Belretec.CharacterBody;
using Belretec.Island.Marionettes;
using Belretec.Common.Enum;
using UnityEngine;

namespace Belretec.Island
{
	public class SimpleDemeanorParameter
	{
		/// <summary>
		/// Options that are never set keep their defaults: no duration delegate, no voice
		/// situation, no additional action, and TurnOperation.None.
		/// </summary>
		public SimpleDemeanorParameter(CaptainUnitBody.Pose pose)
		{
			Pose = pose;
			TurnOperation = TurnOperation.None;
		}

		public CaptainUnitBody.Pose Pose { get; private set; }
		public Func<float?> Duration { get; private set; }
		public Situation? VoiceSituation { get; private set; }
		public bool FinishWhenVoiceEnd { get; private set; }
		public TurnOperation TurnOperation { get; private set; }
		public bool FinishWhenTurnEnd { get; private set; }
		public Action<MarionetteChildSpecificMotion> AdditionalAction { get; private set; }

		public SimpleDemeanorParameter SetDuration(Func<float?> duration)
		{
			Duration = duration;
			return this;
		}

		public SimpleDemeanorParameter SetTurnOperation(TurnOperation turnOperation, bool finishWhenTurnEnd)
		{
			TurnOperation = turnOperation;
			FinishWhenTurnEnd = finishWhenTurnEnd;
			return this;
		}

		public SimpleDemeanorParameter SetVoiceSituation(Situation situation, bool finishWhenVoiceEnd)
		{
			VoiceSituation = situation;
			FinishWhenVoiceEnd = finishWhenVoiceEnd;
			return this;
		}
		public SimpleDemeanorParameter SetAdditionalAction(Action<MarionetteChildSpecificMotion> additionalAction)
		{
			AdditionalAction = additionalAction;
			return this;
		}
	}

	public abstract class SimpleDemeanor : SpecificDemeanor<SimpleDemeanorParameter>
	{
		protected SimpleDemeanor()
		{
		}

		protected override void Execute(Marionettes.IMarionetteAccessor marionetteAccessor, SimpleDemeanorParameter parameter)
		{
			// Neither call clears the queue; both children are appended behind whatever is already
			// queued.
			marionetteAccessor.EnqueueChild<MarionetteChildSpecificMotion>(child => {
				child.SetSimpleDemeanorParameter(parameter);
			});
			marionetteAccessor.EnqueueChild<MarionetteChildIdling>(child => {
				child.SetSpecificMotionDoneFlag();
			});
		}

		protected float? GetDuration()
		{
			// Unity's float Range includes both ends, so with the defaults the result lies between
			// 3.0 and 5.0, for example 4.2 seconds. Subclasses can move the bounds by overriding
			// the two properties below.
			return UnityEngine.Random.Range(MinimumDurationSeconds, MaximumDurationSeconds);
		}

		protected virtual float MinimumDurationSeconds { get { return 3.0f; } }
		protected virtual float MaximumDurationSeconds { get { return 5.0f; } }
	}
}
