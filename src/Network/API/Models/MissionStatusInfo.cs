/*
 * Holds a mission's server status and per-requirement progress, and derives the state the client
 * shows. An under-challenge mission is shown as completed once every requirement of its
 * MissionData, looked up in MissionStorage by missionId, has a progress entry at or above its
 * quota.
 */
using System.Collections.Generic;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Elrezo;

namespace Belretec.Network.API.Models
{
    [InfoType("MissionStatusInfo")]
    public class MissionStatusInfo : InfoBase
    {
        // Extended variable
        public long id;
        public long missionId;
        public int status;
        public List<MissionProgressInfo> progress;

        public MissionStatusInfo()
        {
        }

        public MissionStatusInfo(long id, long missionId, int status, List<MissionProgressInfo> progress)
        {
            this.id = id;
            this.missionId = missionId;
            this.status = status;
            this.progress = progress;
        }

        public override string ToString()
        {
            return $"MissionStatusInfo ( " +
                $"id: {id}, " +
                $"missionId: {missionId}, " +
                $"status: {status}, " +
                $"progress: {progress}"+
                ")";
        }

        public bool IsReceived => status == (int)MissionStatusType.Received;

        /// <summary>
        /// Queried from MissionStorage on every access, not stored.
        /// </summary>
        public Option<MissionData> MissionData => MissionStorage.Instance.GetDataById(missionId);

        public MissionStatusTypeOnClient StatusOnClient
        {
            get
            {
                // Fail and any unrecognized code are logged as errors and fall back to Challenge,
                // so callers always get a usable value.
                switch ((MissionStatusType) status)
                {
                    // Completion is not a server state here; it is inferred locally from the
                    // progress counts.
                    case MissionStatusType.UnderChallenge:
                        if (IsCompleted())
                        {
                            return MissionStatusTypeOnClient.Completed;
                        }
                        else
                        {
                            return MissionStatusTypeOnClient.Challenge;
                        }
                    case MissionStatusType.Received:
                        return MissionStatusTypeOnClient.Received;
                    case MissionStatusType.Fail:
                    default:
                        UnityEngine.Debug.LogError($"Undefined mission status type: {status}");
                        return MissionStatusTypeOnClient.Challenge;
                }
            }
        }

        /// <summary>
        /// Returns false if the mission data is missing, if a requirement has no matching progress
        /// entry, or if a count is below its quota; a mission with no requirements counts as
        /// completed.
        /// </summary>
        private bool IsCompleted()
        {
            var missionData = MissionData;

            if (missionData.IsEmpty)
            {
                return false;
            }

            foreach (var requirement in missionData.Get().MissionRequireList)
            {
                // Only the first entry with the requirement's id is used, so a later duplicate
                // entry is ignored.
                var progressOption = progress.FirstOpt(p => p.missionRequireId == requirement.id);
                if (progressOption.IsEmpty)
                {
                    return false;
                }
                
                var progressInfo = progressOption.Get();
                // For example, count 3 against quota 5 is incomplete, while count 5 meets it.
                if (progressInfo.count < requirement.quota)
                {
                    return false;
                }
            }
            
            return true;
        }
    }
}
