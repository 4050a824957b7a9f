/*
 * Counts for the badge only missions in Completed status whose master data frequency matches the
 * Once or Periodic tab chosen in the inspector; missions without master data are never counted.
 */
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Home.UI.HomeEntrance;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using UnityEngine;

namespace Belretec.Mission
{
    // HomeEntranceMenuの各ボタンに使われることを想定
    public class BadgeOnMissionUIByFrequency : BadgeOnMissionUI
    {
        [SerializeField] private SelectingMissionFrequency selectingMissionFrequency;

        protected override bool Filter(MissionStatusInfo missionStatusInfo)
        {
            return missionStatusInfo.StatusOnClient == MissionStatusTypeOnClient.Completed
                && MissionUIUtility.FilterByFrequency(missionStatusInfo, selectingMissionFrequency);
        }
    }
}
