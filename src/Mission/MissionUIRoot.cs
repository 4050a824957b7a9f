/*
 * Drives the mission screen. Start leaves DailyUpdateTime at DateTime.MaxValue and refreshes the
 * user, card, tile and item caches in sequence, then the mission status cache. Only after that
 * does it compute the next daily reset, build the frame decorations, and initialize
 * MissionUIVariables and then the scroll view that reads them. Update ticks the current child
 * state once Start has finished. Later refreshes go through UpdateMissionStatusCacheForcibly,
 * which raises MissionStatusCacheUpdated and recomputes the reset time.
 */
using System;
using System.Collections;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.UI;
using Belretec.Common.UI.SavingScroll;
using Belretec.Home;
using Belretec.Network;
using Belretec.Network.API.Models.Responses;
using UnityEngine;

namespace Belretec.Mission
{
    /// <summary>
    /// ミッションUIの管理
    /// </summary>
    public class MissionUIRoot : UIPrefabRoot<MissionUIRoot, MissionUIChildRoot>, IHomeSingletonMonoBehaviour
    {
        public delegate void MissionStatusCacheUpdatedEventHandler();

        /// <summary>
        /// Raised only from UpdateMissionStatusCacheForcibly, after the forced refresh completes;
        /// the first load in Start does not raise it.
        /// </summary>
        public event MissionStatusCacheUpdatedEventHandler MissionStatusCacheUpdated;

        [SerializeField]
        private RectTransform frameTransform;

        [SerializeField]
        private RectTransform buttonsMarblePlateTransform;

        [SerializeField]
        private RectTransform bottomMarblePlateTransform;

        [SerializeField]
        private MissionUIVariables variables = null;

        [SerializeField]
        private MissionUIScrollViewRoot scrollViewRoot = null;

        private bool isStarted = false;

        public static MissionUIRoot Instance
        {
            get
            {
                return OneSceneSingletonMonoBehaviourInstanceGetter<MissionUIRoot>.GetInstance();
            }
        }

        /// <summary>
        /// Stateの初期化時点でのデフォルト値
        /// </summary>
        public override int DefaultState { get { return MissionState.Normal; } }

        /// <summary>
        /// Holds DateTime.MaxValue until the mission cache has loaded in Start, then the next reset
        /// from GetDailyMissionLimitTime.
        /// </summary>
        public DateTime DailyUpdateTime { get; private set; }

        public MissionUIVariables Variables
        {
            get
            {
                return variables;
            }
        }

        public bool IsPrepared
        {
            get
            {
                return scrollViewRoot.IsPrepared;
            }
        }

        private IEnumerator Start()
        {
            DailyUpdateTime = DateTime.MaxValue;

            yield return StartCoroutine(NetworkMaster.Instance.MultiManager.WrappedSequentialCR(
                BaseCache<UserStatusCache, UserStatusResponseInfo>.Instance.UpdateCacheRequest(),
                BaseCache<OwnedCardsCache, OwnedCardsResponseInfo>.Instance.UpdateCacheRequest(),
                BaseCache<OwnedTilesCache, OwnedTilesResponseInfo>.Instance.UpdateCacheRequest(),
                BaseCache<OwnedItemsCache, OwnedItemsResponseInfo>.Instance.UpdateCacheRequest()
            ));
            var isMissionPrepared = false;
            // The flag is set only inside the completion callback, and the loop below keeps
            // waiting until that callback has run.
            yield return StartCoroutine(BaseCache<MissionStatusCache, StatusesResponseInfo>.Instance.UpdateCache(_ =>
            {
                isMissionPrepared = true;
            }));
            while (!isMissionPrepared) yield return null;

            SetDailyUpdateTime();

            InstantiateUI();

            // Order matters: Variables.Init reads the mission cache loaded above and sets the
            // starting filters, and the scroll view then subscribes to those filters and builds
            // from them.
            variables.Init();
            scrollViewRoot.Init(variables);

            isStarted = true;
        }

        private void Update()
        {
            // Skips ticking until Start has loaded the caches and built the UI.
            if (!isStarted)
            {
                return;
            }

            // 表示中のchildを更新（主に残り時間）
            CurrentChild.UpdateByRoot();
        }

        private void SetDailyUpdateTime()
        {
            DailyUpdateTime = GetDailyMissionLimitTime(TimeUtility.GetNow());
        }

        public void UpdateMissionStatusCacheForcibly(Action callback)
        {
            // Listeners run first, then the reset time is recomputed, then the caller's callback
            // runs, so the callback sees both the new cache and the new DailyUpdateTime.
            StartCoroutine(BaseCache<MissionStatusCache, StatusesResponseInfo>.Instance.ForceUpdateCache(_ =>
            {
                if (MissionStatusCacheUpdated != null)
                {
                    MissionStatusCacheUpdated();
                }
                SetDailyUpdateTime();

                DelegateExtensions.SafeCall(callback);
            }));
        }

        private void InstantiateUI()
        {
            CommonUIInstantiater.PillarTopBar(frameTransform);

            CommonUIInstantiater.LeftCardListPillar(frameTransform);

            CommonUIInstantiater.RightCardListPillar(frameTransform);

            // The upper plate keeps its top corners decorated and hides the bottom ones; the lower
            // plate below mirrors this.
            var spItemPlate = MarblePlateInstantiater.CreatePlate(buttonsMarblePlateTransform);
            CornerDecorationInstantiater.CreateDecoration(spItemPlate.CornerDecorationParent)
                .SetDecoration(CornerDecoration.Corner.TopLeft, CornerDecoration.Pattern.Normal)
                .SetDecoration(CornerDecoration.Corner.TopRight, CornerDecoration.Pattern.Normal)
                .HideDecoration(CornerDecoration.Corner.BottomLeft)
                .HideDecoration(CornerDecoration.Corner.BottomRight);

            var spItemBottomPlate = MarblePlateInstantiater.CreatePlate(bottomMarblePlateTransform);
            CornerDecorationInstantiater.CreateDecoration(spItemBottomPlate.CornerDecorationParent)
                .SetDecoration(CornerDecoration.Corner.BottomLeft, CornerDecoration.Pattern.Normal)
                .SetDecoration(CornerDecoration.Corner.BottomRight, CornerDecoration.Pattern.Normal)
                .HideDecoration(CornerDecoration.Corner.TopLeft)
                .HideDecoration(CornerDecoration.Corner.TopRight);
        }

        /// <summary>
        /// 状態に対応したUI要素達を取得する
        /// </summary>
        protected override void SetChildRoot()
        {
            // Both states are added as components on this GameObject and keyed by MissionState;
            // Dictionary.Add throws if the same key is registered twice.
            childDictionary.Add(MissionState.Normal, gameObject.AddComponent<MissionUINormalState>());
            childDictionary.Add(MissionState.Waiting, gameObject.AddComponent<MissionUIWaitingState>());
        }

        /// <summary>
        /// Returns the next 04:00 strictly after the start of the current hour, with minutes and
        /// seconds dropped first. For example, 02:30 gives 04:00 the same day. 04:10 gives 04:00
        /// the next day (0 + 24 hours). 23:15 becomes 23:00 plus 5 hours, which is 04:00 the next
        /// day.
        /// </summary>
        public static DateTime GetDailyMissionLimitTime(DateTime now)
        {
            var today = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0);
            return today.AddHours(4 - now.Hour + (4 > now.Hour ? 0 : 24));
        }
    }
}
