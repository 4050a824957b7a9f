/*
 * Empty storekeeper subclass. Its type arguments are the base AutoMoveScrollView and
 * AutoMoveScrollItem, not the battle log specific types.
 */
using UnityEngine;
using Generic=System.Collections.Generic;

using Elrezo;
using Belretec.Battle;
using Belretec.Common;
using Belretec.Common.UI.SavingScroll;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Home;

namespace Belretec.MyPage
{
    public class BattleLogScrollStorekeeper : AutoMoveScrollStorekeeper<AutoMoveScrollView,AutoMoveScrollItem>
    {

    }
}
