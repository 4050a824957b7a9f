/*
 * Keeps the ration shown by a user status UI up to date. Once the UI builder has started, each
 * frame in which the cache reports that the ration display needs updating runs the current update
 * action with immediate false, and OnApplicationPause runs it with immediate true. The action
 * defaults to writing the cached ration into the UI builder, and another component can replace it
 * through OverwriteAction.
 */
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using System;
using UnityEngine;

namespace Belretec.Common.UI.UserStatus
{
    public class UserStatusUIUpdater : MonoBehaviour
    {
        [SerializeField] private UserStatusUI userStatusUI = default;

        public Action<bool> UpdateAction { get; protected set; }

        public Action<bool> DefaultUpdateAction { get; protected set; }

        private void Awake()
        {
            UpdateAction = DefaultUpdate;
            // DefaultUpdateAction keeps the default reachable after OverwriteAction has replaced
            // UpdateAction.
            DefaultUpdateAction = DefaultUpdate;
        }

        private void DefaultUpdate(bool immediate)
        {
            userStatusUI.UIBuilder
                .SetCurrentRation(UserStatusCache.Instance.GetTreausreByEnum(TreasureEnum.Ration), immediate);
        }

        public void OverwriteAction(Action<bool> updateAction)
        {
            UpdateAction = updateAction;
        }

        private void Update()
        {
            // Nothing is pushed to the builder until it has started.
            if (!userStatusUI.UIBuilder.IsStarted) { return; }

            if (UserStatusCache.ShouldUpdateRationDisplay())
            {
                UpdateAction.SafeCall(false);
            }
        }

        public void OnApplicationPause()
        {
            UpdateAction.SafeCall(true);
        }
    }
}
