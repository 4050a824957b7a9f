/*
 * Finds the first reward card row for a battle event reward id, reloading every row before the
 * search and returning None when nothing matches.
 */
using Elrezo;

namespace Belretec.Common.Storage {
public class BattleEventRewardCardStorage : BaseStorage<BattleEventRewardCardStorage, BattleEventRewardCardData> {
    public Option<BattleEventRewardCardData> GetDataByBattleEventRewardId(long id) {
        LoadAll(); // 強制リロード
        return dataList.FirstOpt(data => data.battleEventRewardId == id);
    }
}
}
