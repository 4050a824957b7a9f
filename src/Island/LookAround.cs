/*
 * Defines the LookAround demeanor with one entry: card action id 1 plays the LookAround pose for a
 * random 3 to 5 seconds, with TurnOperation left at None and no voice.
 */
using Belretec.Card;
using Belretec.CharacterBody;
using System.Collections.Generic;

namespace Belretec.Island
{
	public class LookAround : SimpleDemeanor
	{
		public override Demeanor Demeanor
		{
			get
			{
				return Demeanor.LookAround;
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
					parameters.Add(1, new SimpleDemeanorParameter(CaptainUnitBody.Pose.LookAround).
					                   	SetDuration(GetDuration));
				}
				return parameters;
			}
		}
	}
}
