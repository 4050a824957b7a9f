/*
 * Maps each TileCommandReasonCode to a fixed display string through one lookup table shared by all
 * instances. Message looks the code up on every read and falls back to a generic text, with an
 * error log, when the table has no entry for it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Island
{
    public class TileCommandReason
    {
        public TileCommandReason(TileCommandReasonCode code)
        {
            Code = code;
        }

        public TileCommandReasonCode Code { get; private set; }

        /// <summary>
        /// Static, so it is built once and shared by every reason object; a code that exists in the
        /// enum but has no entry here ends up in the fallback branch of Message.
        /// </summary>
        private static Dictionary<TileCommandReasonCode, string> messages = new Dictionary<TileCommandReasonCode, string>
        {
            {TileCommandReasonCode.AreNotAllTilesConnectedAfterUpgrade, "すべての島が接続されなくなります"},
            {TileCommandReasonCode.DataError, "データエラーです"},
            {TileCommandReasonCode.DoesNotHaveBuilder, "大工が足りません"},
            {TileCommandReasonCode.DoesNotHaveDestinationTile, "これ以上アップグレードできません"},
            {TileCommandReasonCode.GemShortage, "ジェムが不足しています"},
            {TileCommandReasonCode.GoldShortage, "ゴールドが不足しています" },
            {TileCommandReasonCode.HasAlreadyLeveledUp, "レベルアップ完了しています"},
            {TileCommandReasonCode.IsLeveling, "レベルアップ中です"},
            {TileCommandReasonCode.IsMaxLevel, "最大レベルになっています"},
            {TileCommandReasonCode.IsNotLeveling, "レベルアップ中でありません"},
            {TileCommandReasonCode.IsNotMaxLevel, "最大レベルになっていません"},
            {TileCommandReasonCode.MaxLevelTileShortage, "最大レベルの島が不足しています" },
            {TileCommandReasonCode.IsLocked, "ロックされています"},
            {TileCommandReasonCode.Unclassified, "エラーです"},
        };

        public string Message
        {
            get
            {
                string message;
                if (messages.TryGetValue(this.Code, out message))
                {
                    return message;
                }
                // Reached for any code absent from the table; the returned text is the same as the
                // Unclassified entry, so the caller still gets a displayable string.
                Debug.LogError("undefined tile command reason code");
                return "エラーです";
            }
        }
    }
}
