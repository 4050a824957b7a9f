/*
 * Drives a button that claims every completed mission in the list currently shown. It is enabled
 * only while the filtered and sorted mission list holds at least one Completed entry, and a click
 * is forwarded to the mission UI's current child state. Three events only raise a flag: the
 * mission cache refresh and the status and frequency filter changes. The next Update then
 * recomputes the button state once. Handlers are attached in Start and detached in OnDestroy.
 */
using System.Linq;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI.Input;
using Belretec.Constants;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using UnityEngine;

namespace Belretec.Mission
{
    public class GetRewardsOnPageButton : ButtonEventTrigger
    {
        protected override ISoundPlayable[] EnabledButtonSEPaths
        {
            get { return new ISoundPlayable[] { Constants.SoundConst.OKSEPath }; }
        }

        protected override void Start()
        {
            base.Start();
            onClick.AddListener(GetRewardsOnPage);
            AddEventHandlers();
        }

        /// <summary>
        /// Starts false, so the button state is not computed until one of the subscribed events
        /// fires.
        /// </summary>
        private bool needUpdate = false;

        private void Update()
        {
            if (!needUpdate)
            {
                return;
            }

            // Cleared before the recompute, so a burst of events within one frame costs a single
            // list computation.
            needUpdate = false;
            SetButtonState();
        }

        private void SetButtonState()
        {
            var missionInfos = MissionUIRoot.Instance.Variables.ComputeFilteredAndSortedMissionInfos();

            if (missionInfos.Any(info => info.StatusOnClient == MissionStatusTypeOnClient.Completed))
            {
                SetEnabledState();
            }
            else
            {
                SetDisabledState();
            }
        }

        #region イベントハンドラに関する実装

        /// <summary>
        /// If the root or its variables are missing, an error is logged and no handler is attached,
        /// so the button state is never recomputed.
        /// </summary>
        private void AddEventHandlers()
        {
            if (MissionUIRoot.Instance == null)
            {
                Debug.LogError("cannot access mission UI root");
                return;
            }

            var variables = MissionUIRoot.Instance.Variables;

            if (variables == null)
            {
                Debug.LogError("cannot access mission UI variables");
                return;
            }

            MissionUIRoot.Instance.MissionStatusCacheUpdated += OnMissionStatusCacheUpdated;
            variables.MissionStatus.Changing += OnMissionStatusChanging;
            variables.MissionFrequency.Changing += OnMissionFrequencyChanging;
        }

        protected override void OnDestroy()
        {
            RemoveEventHandlers();
            base.OnDestroy();
        }

        /// <summary>
        /// Unlike AddEventHandlers, this returns silently when the root or its variables are
        /// missing, so destruction after the root has gone raises no errors.
        /// </summary>
        private void RemoveEventHandlers()
        {
            if (MissionUIRoot.Instance == null)
            {
                return;
            }

            var variables = MissionUIRoot.Instance.Variables;

            if (variables == null)
            {
                return;
            }

            MissionUIRoot.Instance.MissionStatusCacheUpdated -= OnMissionStatusCacheUpdated;
            variables.MissionStatus.Changing -= OnMissionStatusChanging;
            variables.MissionFrequency.Changing -= OnMissionFrequencyChanging;
        }

        private void OnMissionStatusChanging(SelectingMissionStatus status)
        {
            needUpdate = true;
        }

        private void OnMissionFrequencyChanging(SelectingMissionFrequency frequency)
        {
            needUpdate = true;
        }

        private void OnMissionStatusCacheUpdated()
        {
            needUpdate = true;
        }

        #endregion

        /// <summary>
        /// Child states that do not override ClickGetRewardsOnPageButton ignore this click.
        /// </summary>
        private void GetRewardsOnPage()
        {
            MissionUIRoot.Instance.CurrentChild.ClickGetRewardsOnPageButton();
        }
    }
}
