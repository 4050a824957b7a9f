/*
 * Holds a row's client-side mission status in a variable that raises a change event;
 * MissionScrollItemBuilder sets it on each Init.
 */
using UnityEngine;
using Belretec.Common;
using Belretec.Common.Enum;

namespace Belretec.Mission
{
	public class MissionScrollItemStateHolder : MonoBehaviour
	{
		private VariableWithChangingEvent<MissionStatusTypeOnClient> state
			= new VariableWithChangingEvent<MissionStatusTypeOnClient>();

		public VariableWithChangingEvent<MissionStatusTypeOnClient> Status
		{
			get { return state; }
		}
	}
}
