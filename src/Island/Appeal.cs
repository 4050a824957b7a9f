/*
 * Defines the Appeal demeanor: card action ids 1 to 4 pick a waving, gazing or arms-folded pose,
 * each held for a random duration while turning toward the player. Execute records the appeal time
 * on the marionette's variables, then lets SimpleDemeanor queue the motion and the idling that
 * follows it.
 */
using Belretec.Card;
using Belretec.CharacterBody;
using System.Collections.Generic;
using Belretec.Common.Enum;
using Belretec.Island.Marionettes;
using Elrezo;
using UnityEngine;

namespace Belretec.Island
{
	public class Appeal : SimpleDemeanor
	{
		public override Demeanor Demeanor
		{
			get
			{
				return Demeanor.Appeal;
			}
		}

		/// <summary>
		/// Shared by every Appeal instance and built once, on first read; the GetDuration delegates
		/// stored in it stay bound to whichever instance built it.
		/// </summary>
		static Dictionary<int, SimpleDemeanorParameter> parameters;
		protected override Dictionary<int, SimpleDemeanorParameter> Parameters
		{
			get
			{
				if (parameters == null)
				{
					parameters = new Dictionary<int, SimpleDemeanorParameter>();
					// Ids 1 and 2 also play the EmotionQuestion voice; false in both setters means
					// neither the voice nor the turn is set to end the motion.
					parameters.Add(1, new SimpleDemeanorParameter(CaptainUnitBody.Pose.WaveHandLeft)
					                      	.SetDuration(GetDuration)
					                    	.SetVoiceSituation(Situation.EmotionQuestion, false)
											.SetTurnOperation(TurnOperation.Player, false));
					parameters.Add(2, new SimpleDemeanorParameter(CaptainUnitBody.Pose.WaveHandBig)
					                      	.SetDuration(GetDuration)
					                    	.SetVoiceSituation(Situation.EmotionQuestion, false)
											.SetTurnOperation(TurnOperation.Player, false));
					parameters.Add(3, new SimpleDemeanorParameter(CaptainUnitBody.Pose.Gaze)
					                      	.SetDuration(GetDuration)
											.SetTurnOperation(TurnOperation.Player, false));
					parameters.Add(4, new SimpleDemeanorParameter(CaptainUnitBody.Pose.ArmsFolded)
					                      	.SetDuration(GetDuration)
											.SetTurnOperation(TurnOperation.Player, false));
				}
				return parameters;
			}
		}

		protected override void Execute(Marionettes.IMarionetteAccessor marionetteAccessor, SimpleDemeanorParameter parameter)
		{
			marionetteAccessor.Variables.SetAppealTime();

			base.Execute(marionetteAccessor, parameter);
		}
	}
}
