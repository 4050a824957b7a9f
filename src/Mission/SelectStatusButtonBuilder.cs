/*
 * Makes one status tab follow the shared selection. The builder listens to the mission root's
 * status variable. When the new value matches this tab's serialized status, it shows the selected
 * sprite and disables its responder; otherwise it shows the unselected sprite and enables it.
 * OnDestroy unsubscribes while the root exists.
 */
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common.UI.Input;

namespace Belretec.Mission
{
	public class SelectStatusButtonBuilder : MonoBehaviour
	{
		[SerializeField]
		private Image targetImage = default;
		[SerializeField]
		private Sprite selectingButtonSprite = default;
		[SerializeField]
		private Sprite unselectingButtonSprite = default;
		[SerializeField]
		private SelectingMissionStatus selectingMissionStatus = default;

		private SelectStatusButtonResponder responder = default;

		public SelectingMissionStatus SelectingMissionStatus
		{
			get { return selectingMissionStatus; }
		}

		private void Start()
		{
			MissionUIRoot.Instance.Variables.MissionStatus.Changing += OnSelectingMissionStatusChanging;
			// The responder must be a component of this same GameObject.
			responder = gameObject.GetComponent<SelectStatusButtonResponder>();
		}

		private void OnDestroy()
		{
			if (MissionUIRoot.Instance != null)
			{
				MissionUIRoot.Instance.Variables.MissionStatus.Changing -= OnSelectingMissionStatusChanging;
			}
		}

		private void OnSelectingMissionStatusChanging(SelectingMissionStatus newStatus)
		{
			bool selecting = newStatus == SelectingMissionStatus;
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
