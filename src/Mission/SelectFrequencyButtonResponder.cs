/*
 * Click handler for a frequency tab. On click it passes the paired builder's frequency to the
 * mission root's current child; the builder and this responder find each other on the same
 * GameObject.
 */
using UnityEngine;
using Belretec.Common.UI.Input;

namespace Belretec.Mission
{
	public class SelectFrequencyButtonResponder : ButtonEventTrigger
	{
		private SelectFrequencyButtonBuilder builder = default;

		protected override void Start()
		{
			base.Start();
			builder = gameObject.GetComponent<SelectFrequencyButtonBuilder>();
			onClick.AddListener(SelectFrequency);
		}

		private void SelectFrequency()
		{
			MissionUIRoot.Instance.CurrentChild.ClickSelectFrequencyButton(builder.SelectingMissionFrequency);
		}
	}
}
