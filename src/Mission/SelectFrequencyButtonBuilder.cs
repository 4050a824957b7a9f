/*
 * Makes one frequency tab follow the shared selection. The builder listens to the mission root's
 * frequency variable. When the new value matches this tab's serialized frequency, it shows the
 * selected sprite and disables its own responder; otherwise it shows the unselected sprite and
 * enables the responder. OnDestroy removes the listener while the root still exists.
 */
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common.UI.Input;

namespace Belretec.Mission
{
	public class SelectFrequencyButtonBuilder : MonoBehaviour
	{
		[SerializeField]
		private Image targetImage = default;
		[SerializeField]
		private Sprite selectingButtonSprite = default;
		[SerializeField]
		private Sprite unselectingButtonSprite = default;
		[SerializeField]
		private SelectingMissionFrequency selectingMissionFrequency = default;

		private SelectFrequencyButtonResponder responder = default;

		public SelectingMissionFrequency SelectingMissionFrequency
		{
			get { return selectingMissionFrequency; }
		}

		private void Start()
		{
			MissionUIRoot.Instance.Variables.MissionFrequency.Changing += OnSelectingMissionFrequencyChanging;
			// The responder must sit on the same GameObject, because the handler uses it on every
			// change.
			responder = gameObject.GetComponent<SelectFrequencyButtonResponder>();
		}

		private void OnDestroy()
		{
			if (MissionUIRoot.Instance != null)
			{
				MissionUIRoot.Instance.Variables.MissionFrequency.Changing -= OnSelectingMissionFrequencyChanging;
			}
		}

		private void OnSelectingMissionFrequencyChanging(SelectingMissionFrequency newFrequency)
		{
			bool selecting = newFrequency == SelectingMissionFrequency;
			if (selecting)
			{
				targetImage.sprite = selectingButtonSprite;
				responder.SetDisabledState();
			}
			else
			{
				targetImage.sprite = unselectingButtonSprite;
				responder.SetEnabledState();
			}
		}
	}
}
