/*
 * Polls the battle REST API for one battle's events and hands each batch to the battle dispatcher.
 * Each batch is sorted by event id, and the response's maxId is stored so the next poll asks only
 * for events after it. On an API error the poller stops and shows a session-timeout dialog;
 * closing that dialog sends the player back to the title scene.
 */
using System.Collections.Generic;
using Belretec.Common.EventExecutor;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Battle
{
    public class BattlePoller : EventPoller<BattleDispatcher, BattleApiEventInfo>
    {
        #region Public Fields

        public long battleId;

        #endregion Public Fields

        #region Private Fields

        /// <summary>
        /// Starts at 0 for the first poll and is advanced to the response's maxId after each
        /// successful poll.
        /// </summary>
        private long sinceId = 0;

        #endregion Private Fields

        #region Protected Methods

        protected override Elrezo.Concurrent.Future<List<BattleApiEventInfo>> PollEvent()
        {
            var future = NetworkMaster.Instance.BattleRestManager.BattleApiEvents(this.battleId, this.sinceId);
            return future.Map<List<BattleApiEventInfo>>((BattleApiEventsResponseInfo res) =>
            {
                this.sinceId = res.maxId;
                var events = res.battleApiEventInfos;
                // Sorts ascending by id, so events that arrive as ids 9, 7, 8 are handed on as 7,
                // 8, 9.
                events.Sort((BattleApiEventInfo x, BattleApiEventInfo y) =>
                {
                    return (int)(x.id - y.id);
                });
                return events;
            });
        }

        protected override void OnAPIError(Elrezo.Concurrent.Result<List<BattleApiEventInfo>> result)
        {
            // Stops the poller before opening the dialog, so no further polling is started while
            // the error is on screen.
            this.Stop();
            Common.UI.CommonDialog.OpenErrorDialog(ErrorCode.BattleSessionTimeout, gameObject.scene, () =>
            {
                Common.OneSceneSingletonMonoBehaviour<Common.SceneTransitionManager>.Instance.ForceReplaceScene(Common.ScenePath.Title);
            });
        }

        #endregion Protected Methods
    }
}
