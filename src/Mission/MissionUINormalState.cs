/*
 * Handles the mission screen in its interactive state. Filter buttons write the selected status or
 * frequency into the shared mission variables, and reward buttons claim one mission or every
 * completed one on the page. A claim puts the UI in Waiting and sends the ids to the server. On
 * success it refreshes the mission cache and shows the receipt dialog, returning to Normal when
 * that closes; on failure a dialog sends the player back to the title scene. UpdateByRoot
 * refreshes the list in a similar way once the daily update time has passed.
 */
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.UI;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.PresentBox;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Elrezo.Concurrent;
using UnityEngine;

namespace Belretec.Mission
{
    public class MissionUINormalState : MissionUIChildRoot
    {
        public override void ClickSelectStatusButton(SelectingMissionStatus status)
        {
            MissionUIRoot.Instance.Variables.MissionStatus.SetValue(status);
        }

        public override void ClickSelectFrequencyButton(SelectingMissionFrequency frequency)
        {
            MissionUIRoot.Instance.Variables.MissionFrequency.SetValue(frequency);
        }

        public override void ClickGetRewardButton(long missionStatusId)
        {
            var missionStatusIds = new List<long>();
            missionStatusIds.Add(missionStatusId);
            StartCoroutine(GetRewardsEnumerator(missionStatusIds));
        }

        public override void ClickGetRewardsOnPageButton()
        {
            // The query is deferred; GetRewardsEnumerator turns it into the id list sent to the
            // server and later passes it on again to compute the reward counts.
            StartCoroutine(GetRewardsEnumerator(
                MissionUIRoot
                    .Instance
                    .Variables
                    .ComputeFilteredAndSortedMissionInfos()
                    .Where(info => info.StatusOnClient == Common.Enum.MissionStatusTypeOnClient.Completed)
                    .Select(info => info.id)
            ));
        }

        private IEnumerator GetRewardsEnumerator(IEnumerable<long> missionStatusIds)
        {
            // Waiting is entered before the request and is left only from the receipt dialog's
            // close callback; on failure the scene is replaced instead.
            MissionUIRoot.Instance.ChangeState(MissionState.Waiting);

            yield return StartCoroutine(NetworkMaster.Instance.MissionManager.MissionRewardReceivesEnumerator(
                missionStatusIds.ToList(),
                result =>
                {
                    if (result.Success)
                    {
                        SucceedInComplition(missionStatusIds, result.Result.rewards);
                    }
                    else
                    {
                        FailInComplition();
                    }
                }
            ));
        }

        private void SucceedInComplition(IEnumerable<long> missionStatusIds, MissionRewardInfo missionRewardInfo)
        {
            var rewardCounts = ReceiptResultUICanvas.ComputeMissionRewardCounts(missionStatusIds);
            var rewardCountsWithoutPresent = ReceiptResultUICanvas.ComputeMissionRewardCountsWithoutPresent(missionRewardInfo);
            // Captured before the forced cache refresh, so the number of newly added missions can
            // be measured afterwards.
            var missionCountBefore = BaseCache<MissionStatusCache, StatusesResponseInfo>.Instance.Count;

            // The present-box note is added when any reward key from the claimed missions is
            // absent from the rewards received directly, or has a different count there. For
            // example, missions worth 3 of one item with 2 received directly give a mismatch and
            // the note appears; equal counts for every key leave the message empty.
            var nextAdditionalMessageIsNull = !rewardCounts.Any(pair =>
            {
                var receivedCount = 0;

                if (!rewardCountsWithoutPresent.TryGetValue(pair.Key, out receivedCount))
                {
                    return true;
                }

                return pair.Value != receivedCount;
            });

            var additionalMessage = (nextAdditionalMessageIsNull) ? string.Empty : "一部をプレゼントに送りました。";

            MissionUIRoot.Instance.UpdateMissionStatusCacheForcibly(() =>
            {
                var missionCount = BaseCache<MissionStatusCache, StatusesResponseInfo>.Instance.Count;

                // If the refreshed cache holds, say, 12 missions against 10 before, a line
                // reporting 2 added missions is appended.
                if (missionCount > missionCountBefore)
                {
                    additionalMessage = StringExtension.Fmt(
                        "{0}\n{1}件のミッションが追加されました。",
                        additionalMessage,
                        missionCount - missionCountBefore
                    );
                }

                ReceiptResultUICanvas.Open(rewardCounts, additionalMessage, gameObject.scene, () =>
                {
                    // The root may have been destroyed while the dialog was open, so the state is
                    // reset only if the root still exists.
                    if (MissionUIRoot.Instance != null)
                    {
                        MissionUIRoot.Instance.ChangeState(MissionState.Normal);
                    }
                });
            });
        }

        private void FailInComplition()
        {
            PopUp.OpenDialog("ミッション報酬の受け取りに失敗しました。\nタイトルに戻ります。", gameObject.scene, () =>
            {
                SceneTransitionManager.Instance.ForceReplaceScene(ScenePath.Title, null, null, null);
            });
        }

        public override void UpdateByRoot()
        {
            // Once the current time is past the daily update time, the list is held in Waiting and
            // a dialog announces the refresh. Only after the dialog closes is the cache refetched
            // and the state returned to Normal, and each callback checks the root in case the
            // screen was left meanwhile.
            if (TimeUtility.GetNow().After(MissionUIRoot.Instance.DailyUpdateTime))
            {
                MissionUIRoot.Instance.ChangeState(MissionState.Waiting);

                PopUp.OpenDialog(string.Format("{0}時になったのでミッション一覧を更新します。", 4), gameObject.scene, () =>
                {
                    if (MissionUIRoot.Instance == null)
                    {
                        return;
                    }

                    MissionUIRoot.Instance.UpdateMissionStatusCacheForcibly(() =>
                    {
                        if (MissionUIRoot.Instance == null)
                        {
                            return;
                        }

                        MissionUIRoot.Instance.ChangeState(MissionState.Normal);
                    });
                });
            }
        }
    }
}
