/*
 * Stores one enemy placement per row, linking a stage to an enemy row with a colour and a grid
 * position, and lets callers fetch every placement of a stage.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belretec.Common.Storage
{
    // enemy_deckテーブルの該当ステージの敵デッキ情報(1行)を格納
    [Serializable]
    public class EnemyDeckData : BaseStorageData
    {
        public long stageId; // ステージID
        public long enemyId; // 敵情報ID(enemy参照)
        public int color; // 敵色
        public int x; // X座標
        public int y; // Y座標
    }

    // enemy_deckテーブルのストレージ
    public class EnemyDeckStorage : BaseStorage<EnemyDeckStorage, EnemyDeckData>
    {
        // ストレージ情報の中から該当ステージの情報をリストで渡す
        public List<EnemyDeckData> GetDataByStageId(long stageId)
        {
            // Calls GetAll before reading dataList, then returns a new list of the rows for
            // stageId in dataList order; the list is empty when the stage has none.
            GetAll();
            return dataList
                .Where((data) => data.stageId == stageId)
                .ToList();
        }
    }
}
