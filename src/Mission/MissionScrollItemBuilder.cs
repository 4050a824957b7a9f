/*
 * Fills one mission row of a scrolling list from cached mission status and stored mission
 * definitions. Init takes a status id and looks up the status in MissionStatusCache and the
 * definition in MissionStorage. It then sets the state holder, the new badge, reward visibility,
 * text, progress, the countdown and the reward thumbnails, and finally hands the scroll item to
 * the row's buttons. Reward builders are created on first use and kept per slot, so rebuilding a
 * reused row only refreshes them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.SavingScroll;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Common.UI.Input;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Common.Enum;
using Belretec.Constants;
using Belretec.Treasure;
using Belretec.Network.API.Models;
using Elrezo;

namespace Belretec.Mission
{
	public class MissionScrollItemBuilder : AutoMoveScrollItemBuilder<MissionScrollItem>
	{
		[SerializeField]
		private Text titleText = default;
		[SerializeField]
		private Image dailyImage = default;
		[SerializeField]
		private Text explanationText = default;
		[SerializeField]
		private Text progressText = default;
		[SerializeField]
		private Gauge progressGauge = default;
		[SerializeField]
		private MissionTimeCounter timeCounter = default;
		[SerializeField]
		private RectTransform[] rewardParentRectTransforms = default;
		[SerializeField]
		private Image newNotificationImage = default;
		[SerializeField]
		private ThumbnailRewardBuilder rewardPrefab = default;
		[SerializeField]
		private GameObject rewardObject = default;
		[SerializeField]
		private GameObject receivedRewardObject = default;
		[SerializeField]
		private ScrollItemPartsButton[] buttons = default;

		/// <summary>
		/// Resolved once when the class is first used; the hexadecimal colour string goes into the
		/// rich-text color tags of the progress line.
		/// </summary>
		private static readonly string HighlitingTextColor = TextColorConst.ColorDictinoary[TextColorEnum.HighlightingBlackBack].Hexadecimal;

		/// <summary>
		/// One builder per reward slot, parallel to rewardParentRectTransforms; each entry stays
		/// null until SetReward first fills that slot.
		/// </summary>
		private ThumbnailRewardBuilder[] rewardComponents = default;
		[SerializeField]
		private MissionScrollItemStateHolder stateHolder = default;
		/// <summary>
		/// The slot count is fixed by the serialized parents, and rewards beyond it are not shown.
		/// </summary>
		private int RewardMaxCount => rewardParentRectTransforms.Length;

		protected void Awake()
		{
			// Sized to match the slot count, since SetReward indexes this array by slot position.
			rewardComponents = new ThumbnailRewardBuilder[rewardParentRectTransforms.Length];
		}

		/// <summary>
		/// Status id shown by the last Init; it is -1 until the first Init, so the first Init with
		/// any other id rebuilds the text.
		/// </summary>
		private long displayedId = -1;

		protected override void Init(long missionStatusId)
		{
			// When the status is missing, the row keeps whatever it showed before and no further
			// parts are updated.
			Option<MissionStatusInfo> statusInfoOption = MissionStatusCache.Instance.SafeGetById(missionStatusId);
			if (statusInfoOption.IsEmpty)
			{
				Debug.LogError("cannot load mission status info: " + missionStatusId);
				return;
			}
			MissionStatusInfo statusInfo = statusInfoOption.Get();
			// The client-side status is recorded in the state holder on every Init, even when the
			// id is unchanged.
			stateHolder.Status.SetValue(statusInfo.StatusOnClient);
			SetNewNotification(statusInfo);
			SetRewardObjectsActive(statusInfo);
			// Same status id as last time: skip the title, explanation and frequency image
			// rebuild.
			bool sameId = (displayedId == missionStatusId);
			displayedId = missionStatusId;
			long missionId = statusInfo.missionId;
			Option<MissionData> dataOption = MissionStorage.Instance.GetDataById(missionId);
			if (dataOption.IsEmpty)
			{
				Debug.LogError("cannot find mission data: " + missionId);
				return;
			}
			MissionData missionData = dataOption.Get();
			if (!sameId)
			{
				SetMissionDataText(missionData);
				SetFrequencyTypeImage(missionData.missionFrequencyType);
			}
			// Progress, countdown, rewards and buttons are refreshed on every Init, since the
			// status can change while the definition text stays the same.
			SetProgress(missionData, statusInfo);
			SetTimeCounter(missionData, statusInfo);
			SetRewards(missionData, statusInfo);
			SetButtons();
		}

		private void SetFrequencyTypeImage(int missionFrequencyType)
		{
			// The daily marker is shown only for daily missions; weekly, monthly and other types
			// hide it.
			dailyImage.enabled = (missionFrequencyType == MissionFrequencyTypeNumber.Daily);
		}

		private void SetNewNotification(MissionStatusInfo missionStatusInfo)
		{
			// The badge is hidden when this item's Id was among the status ids recorded at the
			// start of the mission screen, or when the reward has been received; the check uses
			// the base Id property rather than the id passed to Init.
			newNotificationImage.enabled = !(
				MissionUIRoot.Instance.Variables.BeginningMissionStatusIds.Contains(Id) ||
				missionStatusInfo.StatusOnClient == MissionStatusTypeOnClient.Received
			);
		}

		private void SetMissionDataText(MissionData missionData)
		{
			UIUtility.SetOmittedText(titleText, missionData.title);
			UIUtility.SetOmittedText(explanationText, missionData.explanation);
		}

		private void SetProgress(MissionData missionData, MissionStatusInfo missionStatusInfo)
		{
			int currentProgress = GetCurrentProgress(missionData, missionStatusInfo);
			int maxProgress = GetMaxProgress(missionData);
			// Both numbers use the #,0 format, so digit groups are separated and zero shows as 0;
			// for example, 1234 of 5000 renders as 1,234 and 5,000 inside highlighted color tags
			// under a culture that uses commas.
			progressText.text = string.Format(
				"達成度: <color={0}>{1:#,0}</color> / <color={0}>{2:#,0}</color>",
				HighlitingTextColor,
				currentProgress,
				maxProgress
			);
			// The gauge gets the same clamped sum and total as the text, so both always agree.
			progressGauge.SetCurrent(currentProgress, maxProgress);
		}

		/// <summary>
		/// For each requirement, adds its count capped at its quota, and requirements with no
		/// progress entry add nothing. With quotas 5 and 3 and counts 7 and 1 the result is 5 + 1 =
		/// 6, so over-completing one requirement cannot cover an unfinished one.
		/// </summary>
		private int GetCurrentProgress(MissionData missionData, MissionStatusInfo missionStatusInfo)
		{
			List<MissionProgressInfo> progressList = missionStatusInfo.progress;
			int progress = 0;
			missionData.MissionRequireList.ForEach(requireData =>
			{
				// Only the first progress entry with a matching requirement id is used.
				MissionProgressInfo info = progressList.Find(i => i.missionRequireId == requireData.id);
				if (info != null)
				{
					progress += Mathf.Min(info.count, requireData.quota);
				}
			});
			return progress;
		}

		/// <summary>
		/// Total of all quotas, the ceiling for GetCurrentProgress; quotas 5 and 3 give 8, and a
		/// mission with no requirements gives 0.
		/// </summary>
		private int GetMaxProgress(MissionData missionData)
		{
			int maxProgress = 0;
			missionData.MissionRequireList.ForEach(data =>
			{
				maxProgress += data.quota;
			});
			return maxProgress;
		}

		private void SetRewardObjectsActive(MissionStatusInfo missionStatusInfo)
		{
			// Exactly one of the two reward areas is active: the reward list before receipt, the
			// received marker after.
			bool received = missionStatusInfo.IsReceived;
			rewardObject.SetActive(!received);
			receivedRewardObject.SetActive(received);
		}

		private void SetRewards(MissionData missionData, MissionStatusInfo missionStatusInfo)
		{
			// Received rows skip the thumbnails entirely, since SetRewardObjectsActive has already
			// hidden their reward area.
			if (missionStatusInfo.IsReceived) { return; }
			// All slots are switched on first, so a slot hidden by an earlier build can be reused.
			for (int i = 0; i < RewardMaxCount; i++)
			{
				rewardParentRectTransforms[i].gameObject.SetActive(true);
			}
			int index = 0;
			missionData.MissionRewardInterfaceList.ForEach(reward =>
			{
				index = SetReward(reward, index);
			});
			// index now equals the number of filled slots, and the rest are hidden. With 3 slots
			// and 2 rewards, slot 2 is hidden; with 4 rewards, index stays at 3 and nothing is
			// hidden.
			for (int i = index; i < RewardMaxCount; i++)
			{
				rewardParentRectTransforms[i].gameObject.SetActive(false);
			}
		}

		private int SetReward(IQuantifiableTreasureIconOwner reward, int index)
		{
			// Rewards past the last slot are logged and dropped; returning the unchanged index
			// means every later reward is dropped too.
			if (index >= RewardMaxCount)
			{
				Debug.LogWarning("reward count is over than " + rewardComponents.Length);
				return index;
			}
			// A builder is instantiated once per slot and parented with its local layout kept
			// (false), then reused on later builds.
			if (rewardComponents[index] == null)
			{
				ThumbnailRewardBuilder builder = Instantiate(rewardPrefab);
				builder.transform.SetParent(rewardParentRectTransforms[index], false);
				rewardComponents[index] = builder;
			}
			rewardComponents[index].Build(reward);
			// Returning the next slot lets the caller carry the position through ForEach.
			return index + 1;
		}

		private void SetTimeCounter(MissionData missionData, MissionStatusInfo missionStatusInfo)
		{
			timeCounter.SetMissionData(missionData, missionStatusInfo);
		}

		private void SetButtons()
		{
			foreach (ScrollItemPartsButton button in buttons)
			{
				// Each button receives the scroll item this row is currently bound to.
				button.SetScrollItem(scrollItem);
			}
		}

		protected override void Hide()
		{
			// nothing to do
		}
	}
}
