/*
 * Keeps the mission list in step with the filters. Init hooks the status and frequency filters and
 * the cache-updated event, then builds the list once. After that, each change only raises
 * needUpdate, and Update rebuilds on the next frame, so several changes in one frame cost a single
 * rebuild.
 */
using System.Linq;
using Belretec.Common.UI.SavingScroll;
using Belretec.Home;
using UnityEngine;

namespace Belretec.Mission
{
    public class MissionUIScrollViewRoot : MonoBehaviour, IPlaneUIStarter
    {
        private const string EmptyScrollViewMessage = "該当するミッションはありません";

        private MissionUIVariables variables;

        [SerializeField]
        private MissionScrollView missionScrollView;

        [SerializeField]
        private RectTransform emptyScrollViewMessageParent;

        // Updateで更新する変数達
        private bool needUpdate = false;

        private bool isPrepared;

        public void Init(MissionUIVariables variables)
        {
            this.variables = variables;

            // Subscribed after MissionUIVariables.Init has already set the starting filters, so
            // those initial values do not cause a rebuild.
            variables.MissionStatus.Changing += OnSelectingMissionStatusChanging;
            variables.MissionFrequency.Changing += OnSelectingMissionFrequencyChanging;
            MissionUIRoot.Instance.MissionStatusCacheUpdated += OnMissionStatusCacheUpdated;

            missionScrollView.SetEmptyScrollViewMessage(emptyScrollViewMessageParent, EmptyScrollViewMessage);
            UpdateScrollView();
        }

        private void OnSelectingMissionFrequencyChanging(SelectingMissionFrequency newFrequency)
        {
            needUpdate = true;
        }

        private void OnSelectingMissionStatusChanging(SelectingMissionStatus newStatus)
        {
            needUpdate = true;
        }

        private void Update()
        {
            if (!needUpdate)
            {
                return;
            }

            // Cleared before rebuilding, so a change raised during the rebuild schedules another
            // one.
            needUpdate = false;
            UpdateScrollView();
        }

        private void UpdateScrollView()
        {
            var filteredIds = variables.ComputeFilteredAndSortedMissionInfos()
                .Select(info => info.id);
            // isPrepared becomes true when the first build finishes and this class never resets
            // it, so it stays true through later rebuilds.
            missionScrollView.Init(filteredIds, new ScrollViewInitParameter()
                .SetCallbackInitFinished(() => isPrepared = true));
        }

        public void OnMissionStatusCacheUpdated()
        {
            needUpdate = true;
        }

        public bool IsPrepared
        {
            get
            {
                return isPrepared;
            }
        }
    }
}
