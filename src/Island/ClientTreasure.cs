/*
 * Keeps the client's copy of the player's gem, gold and ration amounts. SetCache loads all of them
 * from a server UserTreasureInfo, and ValueChanged is raised after SetCache and after each setter.
 * Get reads the values, computing rations for a given time from the stored base quantity.
 * CheckIntegrity compares the local copy with a server snapshot. UpdateAutoRecoveryRation changes
 * rations without raising ValueChanged.
 */
namespace Belretec.Island
{
    using System;
    using UnityEngine;
    using Elrezo;
    using Belretec.Common;
    using Belretec.Common.Enum;
    using Belretec.Common.Storage;
    using Belretec.Network.API;
    using Belretec.Network.API.Models;

    /// <summary>
    /// クライアント上で利用されているトレジャー量を管理するSingleton。
    /// </summary>
    public class ClientTreasure : IslandSingletonMonoBehaviour<ClientTreasure>
    {

        /// <summary>
        /// 宝石の保有情報。
        /// </summary>
        private int gem;

        /// <summary>
        /// ゴールドの保有情報。
        /// </summary>
        private int gold;

        /// <summary>
        /// The ration fields are copied into this same instance rather than replacing it.
        /// </summary>
        private RationInfo rationInfo = new RationInfo();

        public delegate void ValueChangedEventHandler();
        public event ValueChangedEventHandler ValueChanged;

        /// <summary>
        /// サーバーサイドから取得したアイテム情報を利用してアイテムのローカルキャッシュを作成する。
        /// </summary>
        /// <param name="info">ローカルキャッシュを作成するために利用するアイテム情報。</param>
		public void SetCache(UserTreasureInfo info)
        {
            gem = info.gem;
            gold = info.gold;
            rationInfo.baseQuantity = info.rationInfo.baseQuantity;
            rationInfo.lastProduced = info.rationInfo.lastProduced;
            if (ValueChanged != null) ValueChanged();
        }

        /// <summary>
        /// 指定されているトレジャーの値を返す。
        /// </summary>
        /// <param name="treasureEnum">指定する値が示すトレジャーの列挙値。</param>
        /// <param name="time">食料の最終挿し入れ処理(ユーザーの再取得や適用アイテムの取得・削除などを含む)を処理した時刻。</param>
        public int Get(TreasureEnum treasureEnum, DateTime? time = null)
        {
            switch (treasureEnum)
            {
                case TreasureEnum.Gem:
                    return gem;
                case TreasureEnum.Ration:
                    // Rations depend on time: Get passes the given time, or now, to
                    // RationInfo.GetCurrentQuantity. Any other enum value falls through and
                    // returns 0.
                    return rationInfo != null ? rationInfo.GetCurrentQuantity(time != null ? time.Value : TimeUtility.GetNow()) : 0;
                case TreasureEnum.Gold:
                    return gold;
            }
            return 0;
        }

        public int GetBaseRation()
        {
            // Returns the stored base quantity with no time adjustment. Pick uses it as the
            // starting point for adding rations.
            return rationInfo.baseQuantity;
        }

        /// <summary>
        /// 宝石の量を設定する。
        /// </summary>
        /// <param name="value">設定するトレジャーの量</param>
        public void SetGem(int value)
        {
            gem = value;
            if (ValueChanged != null) ValueChanged();
        }

        public void SetGold(int value)
        {
            gold = value;
            if (ValueChanged != null) ValueChanged();
        }

        public void SetBaseRation(int baseQuantity)
        {
            rationInfo.baseQuantity = baseQuantity;
            if (ValueChanged != null) ValueChanged();
        }

        /// <summary>
        /// Recovery runs only while the base is at most 10000, at 10000 per 28800 seconds. For
        /// example, base 4000 after 2880 seconds gains 1000 and becomes 5000. The result is capped
        /// at 10000. lastProduced moves to producedTime in every case, so time spent above the cap
        /// is never credited later.
        /// </summary>
        public void UpdateAutoRecoveryRation(DateTime producedTime)
        {
            if (rationInfo.baseQuantity <= 10000)
            {
                double elapsedSec = (producedTime - rationInfo.lastProduced).TotalSeconds;
                double amount = elapsedSec * 10000 / 28800;
                rationInfo.baseQuantity = Mathf.Min(rationInfo.baseQuantity + Mathf.FloorToInt((float)amount), 10000);
            }
            rationInfo.lastProduced = producedTime;
        }

        /// <summary>
        /// 引数に指定された保有アイテム情報とローカルキャッシュを比較し、差異があればログに出力する。
        /// </summary>
        /// <param name="userTreasureInfo">比較対象となる保有アイテム情報。</param>
        /// <returns>差異がある場合はtrue。</returns>
        public bool CheckIntegrity(UserTreasureInfo userTreasureInfo)
        {
            // Every field is compared, and each difference is logged separately. The result is
            // true if any of the four fields differ.
            bool result = false;
            if (this.gold != userTreasureInfo.gold)
            {
                IntegrityChecker.LogCollidion("client gold quantity differ from owned gold quantity", 0, this.gold, userTreasureInfo.gold);
                result = true;
            }
            if (this.gem != userTreasureInfo.gem)
            {
                IntegrityChecker.LogCollidion("client gem quantity differ from owned gem quantity", 0, this.gem, userTreasureInfo.gem);
                result = true;
            }
            if (this.rationInfo.baseQuantity != userTreasureInfo.rationInfo.baseQuantity)
            {
                IntegrityChecker.LogCollidion("client ration base quantity differ from owned ration base quantity", 0, this.rationInfo.baseQuantity, userTreasureInfo.rationInfo.baseQuantity);
                result = true;
            }
            if (!this.rationInfo.lastProduced.Equals(userTreasureInfo.rationInfo.lastProduced))
            {
                IntegrityChecker.LogCollidion("client ration last produced time differ from owned ration last produced time", 0, this.rationInfo.lastProduced, userTreasureInfo.rationInfo.lastProduced);
                result = true;
            }
            return result;
        }
    }
}
