/*
 * Declares the card row of a stage first reward, with the card id and the experience and rarity
 * points it grants.
 */
using System;

namespace Belretec.Common.Storage
{
    // ステージ報酬で獲得できるキャラの情報
    [Serializable]
    public class StageFirstRewardCardData : BaseStorageData
    {
        public long stageFirstRewardId; // stage_first_rewardと紐付いている
        public long cardId;
        public int exp;
        public int rarityPoint;
    }
}
