/*
 * Declares an empty subclass of AutoMoveScrollItem that serves as the item type argument for the
 * battle log builder and responder generics, adding no behavior of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using Elrezo;
using Belretec.Network.API;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Common.UI.Input.Single;
using Belretec.Common.UI.UserName;
using Belretec.Common.UI.SavingScroll;
using Belretec.Common.Enum;
using Belretec.Home;
using Belretec.Battle;

namespace Belretec.MyPage
{
    public class BattleLogScrollItem:AutoMoveScrollItem
    {

    }
}
