/*
 * Holds the mission screen's filter selections as observable values and computes what the list
 * shows. Init snapshots the status ids from the mission cache, selects the Challenge tab and picks
 * the frequency tab. ComputeFilteredAndSortedMissionInfos reads the cache afresh on each call,
 * keeps the entries that pass both the status and the frequency filter, and orders them.
 */
using System.Collections.Generic;
using System.Linq;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo;
using UnityEngine;

namespace Belretec.Mission
{
    public class MissionUIVariables : MonoBehaviour
    {
        #region external world accessed variables

        /// <summary>
        /// One listener on Changing is the scroll view, which rebuilds on the next frame after a
        /// change.
        /// </summary>
        private VariableWithChangingEvent<SelectingMissionStatus> missionStatus = new VariableWithChangingEvent<SelectingMissionStatus>();
        public VariableWithChangingEvent<SelectingMissionStatus> MissionStatus { get { return missionStatus; } }

        private VariableWithChangingEvent<SelectingMissionFrequency> missionFrequency = new VariableWithChangingEvent<SelectingMissionFrequency>();
        public VariableWithChangingEvent<SelectingMissionFrequency> MissionFrequency { get { return missionFrequency; } }

        /// <summary>
        /// 初期ミッションのステータスIDリスト
        /// </summary>
        private List<long> beginningMissionStatusIds;
        /// <summary>
        /// Ids present in the cache when Init ran; later cache refreshes do not update this list.
        /// </summary>
        public List<long> BeginningMissionStatusIds { get { return beginningMissionStatusIds; } }

        #endregion external world accessed variables

        /// <summary>
        /// 日毎情報を受け取りに行く
        /// </summary>
        public void Init()
        {
            var optional = BaseCache<MissionStatusCache, StatusesResponseInfo>.Instance.SafeGetAll();
            if (optional.IsEmpty)
            {
                // Unlike ComputeFilteredAndSortedMissionInfos, an empty cache here throws instead
                // of falling back, so Init must run after the cache has loaded.
                throw new System.NullReferenceException("cannot get mission status cache from server");
            }
            var statusInfoList = optional.Get();

            beginningMissionStatusIds = statusInfoList.ConvertAll(info => info.id);


            // 初期値を埋める。
            missionStatus.SetValue(SelectingMissionStatus.Challenge);

            // This lazy query is evaluated again by each Any below, and completed statuses without
            // master data are dropped.
            var missions = statusInfoList.Where(info => info.StatusOnClient == MissionStatusTypeOnClient.Completed)
                .Select(info => info.MissionData)
                .Where(data => data.IsDefined)
                .Select(data => data.Get());
            // Frequency tab choice: Periodic if any completed mission is not Normal, otherwise
            // Once if any completed mission is Normal, otherwise Periodic. For example, completed
            // missions that are all Normal give Once, and no completed missions give Periodic.
            if (missions.Any(mission => mission.missionFrequencyType != MissionFrequencyTypeNumber.Normal))
            {
                missionFrequency.SetValue(SelectingMissionFrequency.Periodic);
            }
            else if (missions.Any(mission => mission.missionFrequencyType == MissionFrequencyTypeNumber.Normal))
            {
                missionFrequency.SetValue(SelectingMissionFrequency.Once);
            }
            else
            {
                missionFrequency.SetValue(SelectingMissionFrequency.Periodic);
            }
        }

        public IEnumerable<MissionStatusInfo> ComputeFilteredAndSortedMissionInfos()
        {
            var optional = BaseCache<MissionStatusCache, StatusesResponseInfo>.Instance.SafeGetAll();
            if (optional.IsEmpty) {
                Debug.LogError("cannot load mission cache");
                return Enumerable.Empty<MissionStatusInfo>();
            }

            var filtered = optional.Get().Where(Filter);
            // On the All tab, entries are ordered by sortingOrder only. On the other tabs they are
            // grouped by status first, Completed (10) before Challenge (20) before Received (30),
            // then ordered by sortingOrder.
            if (missionStatus.Value == SelectingMissionStatus.All)
            {
                return filtered
                    .OrderBy(info => GetMissionSortingOrder(info));
            }
            else
            {
                return filtered
                    .OrderBy(info => GetMissionStatusValue(info))
                    .ThenBy(info => GetMissionSortingOrder(info));
            }
        }

        private bool Filter(MissionStatusInfo info)
        {
            if (!MissionUIUtility.FilterByStatus(info, MissionStatus.Value)) {
                return false;
            }

            if (!MissionUIUtility.FilterByFrequency(info, MissionFrequency.Value)) {
                return false;
            }

            return true;
        }

        private int GetMissionStatusValue(MissionStatusInfo info)
        {
            switch (info.StatusOnClient)
            {
                case MissionStatusTypeOnClient.Completed:
                    return 10;
                case MissionStatusTypeOnClient.Challenge:
                    return 20;
                case MissionStatusTypeOnClient.Received:
                    return 30;
                default:
                    Debug.LogError("undefined mission status type: " + info.StatusOnClient);
                    // Unknown statuses sort after every known one.
                    return 999;
            }
        }

        private long GetMissionSortingOrder(MissionStatusInfo info)
        {
            // Missing master data yields the large constant plus missionId instead of a
            // sortingOrder, so such entries are ordered among themselves by missionId.
            return BaseStorage<MissionStorage, MissionData>.Instance.GetDataById(info.missionId)
                .Map(data => data.sortingOrder)
                .GetOrElse(0x3FFFFFFFFFFFFFFF + info.missionId);
        }
    }
}
