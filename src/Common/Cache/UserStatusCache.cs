/*
 * Caches the user status response and merges partial updates into it. Boosts, currencies, ration
 * data and owned items arrive through the two IUpdateAccessor interfaces and are copied into the
 * existing info, after which OnOverwrite subscribers run. It also answers boost end times and
 * treasure amounts, falling back to a fixed past date or zero when data is missing, and throttles
 * ration display refreshes with static, frame-based timing.
 */
using System;
using Elrezo.Concurrent;
using Belretec.Network;
using Belretec.Network.API.Models.Responses;
using Belretec.Network.API.Models;
using Elrezo;
using Belretec.Common.Enum;
using UnityEngine;
using static Belretec.Common.Cache.UserStatusUpdatableExtension;

namespace Belretec.Common.Cache {
    /**
     * UserStatusAPIのレスポンスの保持クラス
     */
    public class UserStatusCache : BaseCache<
        UserStatusCache,
        UserStatusResponseInfo>,
        IOwnedItemUpdatable,
        IUpdateAccessor,
        UserTreasureUpdatableExtension.IUpdateAccessor {
        /// <summary>
        /// Seconds, measured by Time.time, that must pass between true results of
        /// ShouldUpdateRationDisplay.
        /// </summary>
        private const float RationUpdateInterval = 1f;
        /// <summary>
        /// Returned as the boost end when none is known, so the boost reads as already over.
        /// </summary>
        private static readonly DateTime AlwaysPreviousDate = new DateTime(1990, 1, 1);
        /// <summary>
        /// These fields are static, so the throttle is shared by every caller rather than kept per
        /// instance.
        /// </summary>
        private static float lastTimeUpdateRationDisplay = 0;
        private static float chekcedTimeUpdateRationDisplay = 0;
        private static bool shouldUpdateRationDisplay = false;


        public delegate void OverwriteEventHandler();
        private OverwriteEventHandler overwriteHandler;

        public UserStatusCache() {
        }
        public event OverwriteEventHandler OnOverwrite {
            add {
                overwriteHandler += value;
            }
            remove {
                overwriteHandler -= value;
            }
        }

        void IUpdateAccessor.Overwrite(UserStatusInfo userStatusInfo) {
            Overwrite(userStatusInfo);
        }

        void UserTreasureUpdatableExtension.IUpdateAccessor.Overwrite(UserTreasureInfo userTreasureInfo) {
            Overwrite(userTreasureInfo);
        }

        public override Future<UserStatusResponseInfo> GetAPI() {
            return NetworkMaster.Instance.UserManager.UserStatus();
        }

        protected override RequestInfoBase<UserStatusResponseInfo> MakeRequestInfo() {
            return NetworkMaster.Instance.UserManager.makeUserStatusRequestInfo();
        }
        private void Overwrite(UserStatusInfo userStatusInfo) {
            // Of the status update, only the boosts and the treasure info are applied.
            info.userStatusInfo.boosts = userStatusInfo.boosts;
            Overwrite(userStatusInfo.userTreasureInfo);
        }

        private void Overwrite(UserTreasureInfo userTreasureInfo) {
            // Values are copied into the existing treasure object rather than replacing it, so
            // info, userStatusInfo and its userTreasureInfo must already be set.
            info.userStatusInfo.userTreasureInfo.gem = userTreasureInfo.gem;
            info.userStatusInfo.userTreasureInfo.freeGem = userTreasureInfo.freeGem;
            info.userStatusInfo.userTreasureInfo.paidGem = userTreasureInfo.paidGem;
            info.userStatusInfo.userTreasureInfo.gold = userTreasureInfo.gold;
            // An update without ration info leaves the cached ration values unchanged.
            if (userTreasureInfo.rationInfo != null) {
                info.userStatusInfo.userTreasureInfo.rationInfo.baseQuantity = userTreasureInfo.rationInfo.baseQuantity;
                info.userStatusInfo.userTreasureInfo.rationInfo.lastProduced = userTreasureInfo.rationInfo.lastProduced;
            }
            Belretec.Common.Cache.OwnedItemUpdatableExtension.UpdateOwnedItemCache(this, userTreasureInfo.items);
            if (overwriteHandler != null) {
                overwriteHandler();
            }
        }

        public DateTime GetBoostEnd(int treasureType) {

            if (info == null || info.userStatusInfo == null || info.userStatusInfo.boosts == null) {
                return AlwaysPreviousDate;
            }

            switch (treasureType) {
                // Treasure types 11 and 12 map to the gold and ration boosts; any other type has
                // no boost.
                case 11:
                    return GetBoostEnd(BoostType.Gold);
                case 12:
                    return GetBoostEnd(BoostType.Ration);
                default:
                    return AlwaysPreviousDate;
            }
        }

        public DateTime GetBoostEnd(BoostType boostType) {
            if (info == null || info.userStatusInfo == null || info.userStatusInfo.boosts == null) {
                return AlwaysPreviousDate;
            }

            // The first boost with a matching type id decides the result.
            foreach (var boostInfo in info.userStatusInfo.boosts) {
                if (boostInfo.boostTypeId == (int)boostType) {
                    return boostInfo.end;
                }
            }
            return AlwaysPreviousDate;
        }

        public TimeSpan GetBoostRemainingTime(BoostType boostType) {
            var boostEnd = GetBoostEnd(boostType);
            var now = DateTime.Now;
            // An ended or missing boost gives a zero TimeSpan instead of a negative one.
            if (boostEnd.Before(now)) {
                return new TimeSpan();
            }

            return boostEnd - now;
        }

        public int GetTreausreByEnum(TreasureEnum treasureEnum) {
            // Any missing level of the status data yields 0.
            if (info == null) {
                return 0;
            }
            if (info.userStatusInfo == null) {
                return 0;
            }
            if (info.userStatusInfo.userTreasureInfo == null) {
                return 0;
            }
            return info.userStatusInfo.userTreasureInfo.GetByEnum(treasureEnum);
        }

        public static bool ShouldUpdateRationDisplay() {
            var currentTime = Time.time;
            if (chekcedTimeUpdateRationDisplay == currentTime) {
                // 同じフレームで呼ばれたときは以前の値を返す
                return shouldUpdateRationDisplay;
            }
            chekcedTimeUpdateRationDisplay = currentTime;

            // A true result needs more than one interval since the last true one. With calls at
            // Time.time 0.5, 1.2, 2.0 and 2.3 the results are false, true, false, true, because
            // 2.3 - 1.2 = 1.1 exceeds 1.
            if ((currentTime - lastTimeUpdateRationDisplay) > RationUpdateInterval) {
                shouldUpdateRationDisplay = true;
                lastTimeUpdateRationDisplay = currentTime;
            }
            else {
                shouldUpdateRationDisplay = false;
            }

            return shouldUpdateRationDisplay;
        }
    }
}
