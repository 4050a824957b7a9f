/*
 * Click handler for a status tab. On click it passes the paired builder's status to the mission
 * root's current child; the builder is found on the same GameObject.
 */
using UnityEngine;
using Belretec.Common.UI.Input;

namespace Belretec.Mission
{
	public class SelectStatusButtonResponder : ButtonEventTrigger
	{
		private SelectStatusButtonBuilder builder = default;

		protected override void Start()
		{
			base.Start();
			builder = gameObject.GetComponent<SelectStatusButtonBuilder>();
			onClick.AddListener(SelectStatus);
		}

		private void SelectStatus()
		{
			MissionUIRoot.Instance.CurrentChild.ClickSelectStatusButton(builder.SelectingMissionStatus);
		}
	}
}
