/*
 * Declares the quest mode row, a default map id plus flags that switch map screen elements on or
 * off, and its plain storage class.
 */
using System;

namespace Belretec.Common.Storage
{
    // quest_modeテーブルのデータ型
    [Serializable]
    public class QuestModeData : BaseStorageData
    {
        public long defaultMapId; // 起動時に表示するマップのid
        public bool storyButton; // ストーリーボタンを表示するか
        public bool mapTab; // ショートカット できるか
        public bool detailButton; // 詳細ボタンを表示するか
        public bool allStagesClearedEffect; // 全ステージ開放時のエフェクトはあるか
    }

    // quest_modeテーブルのストレージクラス
    public class QuestModeStorage : BaseStorage<QuestModeStorage, QuestModeData>
    {
    }
}
