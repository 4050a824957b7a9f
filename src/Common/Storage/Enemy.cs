/*
 * Declares the enemy row, which pairs a card id with a level, and its plain storage class.
 */
using System;

namespace Belretec.Common.Storage
{
    // enemyテーブルのデータ
    [Serializable]
    public class EnemyData : BaseStorageData
    {
        public long cardId; // カードId
        public int lv; // レベル
    }

    // enemyテーブルのストレージクラス
    public class EnemyStorage : BaseStorage<EnemyStorage, EnemyData>
    {
    }
}
