/*
 * Defines the Training demeanor: card action id 1 plays the Attack pose. Unlike the other simple
 * demeanors it sets no duration delegate, and it sets no turn or voice.
 */
using System.Collections.Generic;
using Belretec.Card;
using Belretec.CharacterBody;

namespace Belretec.Island
{
	public class Training : SimpleDemeanor
	{
		public override Demeanor Demeanor
		{
			get
			{
				return Demeanor.Training;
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
					parameters.Add(1, new SimpleDemeanorParameter(CaptainUnitBody.Pose.Attack));
				}
				return parameters;
			}
		}
	}
}
