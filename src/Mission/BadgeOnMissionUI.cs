/*
 * Shows a count badge on a menu button. It waits until the mission scroll view is prepared, then
 * spawns a hidden badge and sets its count to the number of cached mission statuses that pass the
 * subclass Filter. It recounts each time MissionUIRoot raises MissionStatusCacheUpdated after a
 * forced refresh.
 */
using System.Collections;
using System.Collections.Generic;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Home.UI.HomeEntrance;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using UnityEngine;

namespace Belretec.Mission
{
    // HomeEntranceMenuの各ボタンに使われることを想定
    public abstract class BadgeOnMissionUI : MonoBehaviour
    {
        [SerializeField] private Badge badgePrefab;
        protected Badge badge;

        protected abstract bool Filter(MissionStatusInfo missionStatusInfo);

        /// <summary>
        /// Polls each frame, so neither the badge nor the event subscription exists until the
        /// scroll view reports it is prepared.
        /// </summary>
        private IEnumerator Start()
        {
            while (!MissionUIRoot.Instance.IsPrepared) yield return null;

            badge = Instantiate(badgePrefab);
            // Passing false keeps the prefab's local layout under the button instead of preserving
            // its world position.
            badge.transform.SetParent(transform, false);
            badge.Builder.Hide();

            UpdateNotification();
            MissionUIRoot.Instance.MissionStatusCacheUpdated += OnMissionStatusCacheUpdated;
        }

        private void OnDestroy()
        {
            if (MissionUIRoot.Instance != null)
            {
                MissionUIRoot.Instance.MissionStatusCacheUpdated -= OnMissionStatusCacheUpdated;
            }
        }

        private void OnMissionStatusCacheUpdated()
        {
            UpdateNotification();
        }

        private void UpdateNotification()
        {
            var optional = BaseCache<MissionStatusCache, StatusesResponseInfo>.Instance.SafeGetAll();
            if (optional.IsEmpty)
            {
                // An empty cache throws here, so the count is left unset in that case.
                throw new System.NullReferenceException("cannot get mission status cache from server");
            }
            var statusInfoList = optional.Get();

            var count = statusInfoList.FindAll(Filter).Count;
            badge.Builder.SetCount(count);
        }
    }
}
