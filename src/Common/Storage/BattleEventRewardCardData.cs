/*
 * Links a battle event reward id to a card, together with the exp and rarityPoint values granted
 * with it.
 */
using Elrezo;

namespace Belretec.Common.Storage {
public class BattleEventRewardCardData : BaseStorageData {
    public long battleEventRewardId;
    public long cardId;
    public int exp;
    public int rarityPoint;
}
}
