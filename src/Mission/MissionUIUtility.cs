/*
 * Filter predicates shared by the mission list and the badges. Each maps a tab selection to a test
 * on one status entry, and both log and return false for an unknown selection.
 */
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo;
using UnityEngine;

namespace Belretec.Mission
{
    public static class MissionUIUtility
    {
        public static bool FilterByStatus(MissionStatusInfo info, SelectingMissionStatus status)
        {
            switch (status)
            {
                case SelectingMissionStatus.All:
                    return true;
                case SelectingMissionStatus.Challenge:
                    var statusValue = info.StatusOnClient;
                    // Completed entries also appear in the Challenge tab; only Received entries
                    // are kept apart.
                    return statusValue == MissionStatusTypeOnClient.Challenge || statusValue == MissionStatusTypeOnClient.Completed;
                case SelectingMissionStatus.Received:
                    return info.StatusOnClient == MissionStatusTypeOnClient.Received;
                default:
                    Debug.LogError("undefined selecting mission status");
                    return false;
            }
        }

        public static bool FilterByFrequency(MissionStatusInfo info, SelectingMissionFrequency frequency)
        {
            // Frequency comes from master data looked up by missionId, so a status whose mission
            // data is missing is excluded from both tabs.
            var optional = BaseStorage<MissionStorage, MissionData>.Instance.GetDataById(info.missionId);
            if (optional.IsEmpty)
            {
                Debug.Log("cannot find mission data: " + info.missionId);
                return false;
            }

            var missionData = optional.Get();

            switch (frequency)
            {
                case SelectingMissionFrequency.Once:
                    // Once and Periodic split on the Normal frequency type, so every mission that
                    // has data lands in exactly one of them.
                    return missionData.missionFrequencyType == MissionFrequencyTypeNumber.Normal;
                case SelectingMissionFrequency.Periodic:
                    return missionData.missionFrequencyType != MissionFrequencyTypeNumber.Normal;
                default:
                    Debug.LogError("undefined selecting mission frequency");
                    return false;
            }
        }
    }
}
