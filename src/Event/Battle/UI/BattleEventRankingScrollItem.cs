/*
 * An empty AutoMoveScrollItem subclass that gives the ranking builder its own item type.
 */
using UnityEngine;
using UnityEngine.UI;
using Belretec.Card.UI;
using Belretec.Common.UI.SavingScroll;

namespace Belretec.Event.Battle.UI
{

    public class BattleEventRankingScrollItem : AutoMoveScrollItem
    {
        
    }
}
