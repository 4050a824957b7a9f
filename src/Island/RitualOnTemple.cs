/*
 * Defines the RitualOnTemple demeanor: card action ids 1 to 3 pick a standing, one-knee or
 * both-knees prayer pose. Each pose turns toward TurnOperation.Center and is held for a random 3
 * to 5 seconds.
 */
using Belretec.Card;
using Belretec.CharacterBody;
using Belretec.Island.Marionettes;
using System.Collections.Generic;

namespace Belretec.Island
{
	public class RitualOnTemple : SimpleDemeanor
	{
		public override Demeanor Demeanor
		{
			get
			{
				return Demeanor.RitualOnTemple;
			}
		}

		static Dictionary<int, SimpleDemeanorParameter> parameters;
		protected override Dictionary<int, SimpleDemeanorParameter> Parameters
		{
			get
			{
				if (parameters == null)
				{
					parameters = new Dictionary<int, SimpleDemeanorParameter>();
					// Passing false keeps FinishWhenTurnEnd off for all three entries; the
					// duration delegate stays bound to the instance that first read Parameters.
					parameters.Add(1, new SimpleDemeanorParameter(CaptainUnitBody.Pose.PrayAsStand).SetDuration(GetDuration).SetTurnOperation(TurnOperation.Center, false));
					parameters.Add(2, new SimpleDemeanorParameter(CaptainUnitBody.Pose.PrayAsFallOnOneKnee).SetDuration(GetDuration).SetTurnOperation(TurnOperation.Center, false));
					parameters.Add(3, new SimpleDemeanorParameter(CaptainUnitBody.Pose.PrayAsFallOnBothKnees).SetDuration(GetDuration).SetTurnOperation(TurnOperation.Center, false));
				}
				return parameters;
			}
		}
	}
}
