/*
 * Keeps the device's push registration in sync with the game server and rebuilds local
 * notifications each time the app is paused. Init attaches OnSendRegistrationId to the
 * UTNotifications manager, initializes it, reparents this object under it, then refreshes the
 * owned-tile and user-status caches before cancelling every pending notification. When the plugin
 * reports a registration id, it is stored in deviceTokenInfo and sent by RegisterDeviceToken,
 * which skips a token that was already accepted. On pause, UpdateNotification clears the schedule
 * and rebuilds it from the cached ration and tile state, gated by LocalSetting flags. The two
 * settings methods read or write the server-side SettingInfo through UserManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Network.API.Models.Responses;
using Belretec.Settings;
using Belretec.Island;
using Elrezo.Concurrent;
using UnityEngine;
using UTNotifications;
using Belretec.Common;

namespace Belretec.Common.Notifications
{
    public class NotificationManager : IndependentSingletonMonoBehaviour<NotificationManager>, IAutoCreate
    {
        /// <summary>
        /// Title shared by every notification scheduled in this class.
        /// </summary>
        private static readonly string NotificationTitle = "パズエン";

        /// <summary>
        /// Profile name passed to every ScheduleNotification call here.
        /// </summary>
        private static readonly string Profile_Default = "profile_default";

        /// <summary>
        /// Created in Awake; OnSendRegistrationId fills its token and device type before each
        /// RegisterDeviceToken call.
        /// </summary>
        private DeviceTokenInfo deviceTokenInfo;
        /// <summary>
        /// Reused by SetEnableOperatorNotification, which overwrites userId and
        /// operatorNotification on each call before sending it.
        /// </summary>
        private SettingInfo     settingInfo;

        /// <summary>
        /// Static, so the last token the server accepted is shared across instances for the life of
        /// the process. It starts empty, so the first non-empty token reported is always sent.
        /// </summary>
        private static string RegisteredToken = string.Empty;

        /// <summary>
        /// Both models are created here rather than in Init, so they already exist if the plugin
        /// raises a registration callback right after initialization.
        /// </summary>
        private void Awake()
        {
            deviceTokenInfo = new DeviceTokenInfo();
            settingInfo     = new SettingInfo();
        }

        public void Init()
        {
            // The handler is attached before Initialize so it is already in place whenever the
            // plugin reports a registration id.
            UTNotifications.Manager.Instance.OnSendRegistrationId += OnSendRegistrationId;

            var isInited = UTNotifications.Manager.Instance.Initialize(false, 10000, true);
            Debug.Log("Initialize:" + isInited);
            // Moves this object under the plugin's manager object in the hierarchy.
            gameObject.SetParent(UTNotifications.Manager.Instance.gameObject);

            // Cache refresh and notification cleanup run as a coroutine so Init returns
            // immediately.
            StartCoroutine(InitAsync());
        }

        private IEnumerator InitAsync()
        {
            // The two cache requests run one after the other, and the coroutine resumes only once
            // both have finished.
            yield return StartCoroutine(NetworkMaster.Instance.MultiManager.WrappedSequentialCR(
                OwnedTilesCache.Instance.UpdateCacheRequest(),
                UserStatusCache.Instance.UpdateCacheRequest()
            ));

            // Clears notifications left over from an earlier session; fresh ones are scheduled
            // only when the app is next paused.
            UTNotifications.Manager.Instance.CancelAllNotifications();
        }

        // プッシュ通知用のデバイストークンを送る
        private void OnSendRegistrationId(string providerName, string registrationId)
        {
            Debug.Log("providerName:" + providerName);
            Debug.Log("RegistrationId:" + registrationId);
            // Device type is set to 2 whatever providerName is reported.
            this.deviceTokenInfo.token      = registrationId;
            //OSを指定  1:Apple 2:Google
            this.deviceTokenInfo.deviceType = 2;
            // RegisterDeviceToken compares this token with the last accepted one, so a repeated
            // callback with the same id sends nothing.
            RegisterDeviceToken();
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            // Only the transition into pause schedules notifications; resuming leaves the existing
            // schedule alone.
            if (pauseStatus)
            {
                UpdateNotification();
            }
        }

        /// <summary>
        /// LocalNotificationを登録し直す
        /// </summary>
        private void UpdateNotification()
        {
            // Everything is cancelled first so that disabling a setting also removes its old
            // notification. Each register method reuses a fixed id, so a re-registration replaces
            // the earlier one.
            UTNotifications.Manager.Instance.CancelAllNotifications();

            if (LocalSetting.NotifyRationFull )
            {
                RegisterRationFull();
            }

            if (LocalSetting.NotifyAllTileFull)
            {
                RegisterAllOwnedTileFull();
            }
        }

        // SettingInfoを最新の情報にアップデートする
        public void GetSettingInfo(Action<SettingInfo> onRetrieved)
        {
            // The result is handed only to onRetrieved; the settingInfo field is not touched here.
            var getSettingFuture = NetworkMaster.Instance.UserManager.GetSetting();

            StartCoroutine(getSettingFuture.CoComplete(result =>
            {
                if (result.Success)
                {
                    Debug.Log("GetSettingInfo Success");
                    // On failure onRetrieved is never called, so callers must not wait on it for
                    // completion.
                    onRetrieved.SafeCall(result.Result.setting);
                }
                else
                {
                    Debug.Log("GetSettingInfo Failed");
                }
            }));
        }

        public void SetEnableOperatorNotification(bool enable, Action onFinished)
        {
            // userId comes from the current login data, so this must run after login has finished.
            settingInfo.userId               = NetworkMaster.Instance.LoginData.UserId;
            settingInfo.operatorNotification = enable;

            var setSettingFuture = NetworkMaster.Instance.UserManager.UpdateSetting(settingInfo);
            StartCoroutine(setSettingFuture.CoComplete(result =>
            {
                if (result.Success)
                {
                    Debug.Log("UpdateSetting Success");
                }
                else
                {
                    Debug.Log("UpdateSetting Failed");
                }
                // onFinished runs after both success and failure, so callers cannot tell the
                // outcome from it.
                onFinished.SafeCall();
            }));
        }


        #region 各LocalNotificationをRegisterするメソッド

        private void RegisterRationFull()
        {
            // Reads the ration from the user-status cache, so the scheduled time is only as fresh
            // as the last cache update.
            var currentRation = UserStatusCache.Instance.GetTreausreByEnum(TreasureEnum.Ration);
            var maxRation     = 10000;

            // A full or overfull store schedules nothing.
            if (maxRation <= currentRation)
            {
                return;
            }

            // 食料庫が満タンになるまでの秒数: 空から満タンまで28800秒
            long remainTime = (maxRation - currentRation) * 28800L / maxRation;

            // Fixed id, so rescheduling replaces any pending ration notification.
            var    notificationId   = 100;
            string notificationText = "食料庫が満タンになりました";
            var    magicUnixTime    = TimeUtility.GetNow().AddSeconds(remainTime);

            Debug.Log($"Register RationFull Notification: {notificationId} {magicUnixTime}");

            UTNotifications.Manager.Instance.ScheduleNotification(
                magicUnixTime,
                NotificationTitle,
                notificationText,
                notificationId,
                null,
                Profile_Default
            );
        }

        /// <summary>
        /// Tiles whose time to full is zero are skipped. The remaining times are folded with
        /// Mathf.Min into latestFinishTimeS, which starts at 0, and nothing is scheduled unless
        /// that result is positive.
        /// </summary>
        private void RegisterOwnedTileFull()
        {
            var notificationId    = 200;
            var currentTime       = TimeUtility.GetNow();
            var latestFinishTimeS = 0;

            var ownedTiles = OwnedTilesCache.Instance.SafeGetAll();
            foreach (var t in ownedTiles)
            {
                var finishTimeS = IslandUtility.GetSecondsToProduceFromCurrentToMax(t, currentTime);
                if (finishTimeS == 0)
                {
                    //変動なし
                    continue;
                }
                latestFinishTimeS = Mathf.Min(finishTimeS, latestFinishTimeS);
            }

            if (latestFinishTimeS <= 0)
            {
                return;
            }

            var magicUnixTime = currentTime.AddSeconds(latestFinishTimeS);

            Debug.Log($"Register AllOwnedTimeFull Notification: {100} {magicUnixTime}");
            var notificationText = "すべての島で貯蔵量が満タンになりました。";
            UTNotifications.Manager.Instance.ScheduleNotification(
                magicUnixTime,
                NotificationTitle,
                notificationText,
                notificationId,
                null,
                Profile_Default
            );
        }

        /// <summary>
        /// Schedules one notice for the moment the slowest owned tile reaches its maximum, since
        /// that is when every tile is full. Example: tiles needing 600, 1800 and 0 seconds give a
        /// maximum of 1800, so it fires in 30 minutes.
        /// </summary>
        private void RegisterAllOwnedTileFull()
        {
            var notificationId    = 210;
            var currentTime       = TimeUtility.GetNow();
            var maxFinishTimeS         = 0;

            // An empty tile list leaves maxFinishTimeS at 0, so the early return below skips
            // scheduling.
            var ownedTiles       = OwnedTilesCache.Instance.SafeGetAll();
            
            foreach (var t in ownedTiles)
            {
                var finishTimeS = IslandUtility.GetSecondsToProduceFromCurrentToMax(t,currentTime);

                maxFinishTimeS = Mathf.Max(finishTimeS, maxFinishTimeS);
            }

            // Zero means every tile is already full or there are no tiles, so there is nothing to
            // announce.
            if (maxFinishTimeS <= 0)
            {
                return;
            }
            
            var magicUnixTime = currentTime.AddSeconds(maxFinishTimeS);
            Debug.Log($"Register AllOwnedTimeFull Notification: {100} {magicUnixTime}");
            var notificationText = "すべての島で貯蔵量が満タンになりました。";
            UTNotifications.Manager.Instance.ScheduleNotification(
                magicUnixTime,
                NotificationTitle,
                notificationText,
                notificationId,
                null,
                Profile_Default
            );
        }

        /// <summary>
        /// Schedules one notice per boost that is still running, timed to its end. Nothing in this
        /// class calls it.
        /// </summary>
        private void RegisterBoostItemFinishedNotification()
        {
            var userStatusInfo = UserStatusCache.Instance.Get();
            // Without cached user status there are no boosts to read, so it warns and schedules
            // nothing.
            if (userStatusInfo.IsEmpty)
            {
                Debug.LogWarning("Can not get UserStatusInfo");
                return;
            }

            var uinfo = userStatusInfo.Get();
            var boosts = uinfo.userStatusInfo.boosts;

            // Ids start at 300 and increase only for boosts that are actually scheduled. Example:
            // three boosts with the first already ended get ids 300 and 301.
            var notificationIdCounter = 300;

            foreach (var boost in boosts)
            {
                // ブースト終了前なら通知を行う
                if (!boost.end.After(TimeUtility.GetNow()))
                {
                    continue;
                }

                // Type 1 selects the experience wording, type 2 the gold wording, and any other id
                // the food wording.
                string field = boost.boostTypeId == 1 ? "獲得経験値" :
                               boost.boostTypeId == 2
                                   ? "獲得ゴールド"
                                   : "獲得食料";
                string boosterType = "{0}アップの期間が終了しました".Fmt(field);
                string text        = boosterType;
                Debug.Log("Register BoostItemFinished Notification: " + notificationIdCounter + " " + boost.end);
                UTNotifications.Manager.Instance.ScheduleNotification(
                    boost.end, 
                    NotificationTitle, 
                    text, 
                    notificationIdCounter++,
                    null, 
                    Profile_Default
                );
            }
        }

        private void Test()
        {
            // Uses the overload that takes a delay in seconds, with id 1, which none of the other
            // notifications here use.
            UTNotifications.Manager.Instance.ScheduleNotification(
                10,
                NotificationTitle,
                "設定してから10秒後に表示される通知", 
                1,
                null,
                Profile_Default
            );
        }

        /// <summary>
        /// Sends deviceTokenInfo to the server unless that exact token was already accepted.
        /// </summary>
        private void RegisterDeviceToken()
        {
            // 前回送ったトークンと同じときは送らない
            if (RegisteredToken == deviceTokenInfo.token)
            {
                Debug.Log("Already registered this token: " + deviceTokenInfo.token);
                return;
            }

            // The request carries the shared deviceTokenInfo object, not a copy of the token.
            var updateTokenFuture = NetworkMaster.Instance.UserManager.UpdateToken(deviceTokenInfo);

            StartCoroutine(updateTokenFuture.CoComplete(updateTokenResponseInfo =>
            {
                if (updateTokenResponseInfo.Success)
                {
                    Debug.Log("UpdateTokenInfo success");
                    Debug.Log("Token:" + updateTokenResponseInfo.Result);
                    // 正常に登録できたらその情報を残しておく
                    RegisteredToken = deviceTokenInfo.token;
                }
                else
                {
                    Debug.Log("UpdateTokenInfo Failed");
                }
            }));
        }

        #endregion
    }
}
