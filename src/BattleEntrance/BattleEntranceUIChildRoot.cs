using UnityEngine;
using Belretec.Common.UI;

namespace Belretec.BattleEntrance
{
    /// <summary>
    /// BattleEntranceに関わる、Canvasの直下の子。
    /// </summary>
    public class BattleEntranceUIChildRoot : UIPrefabChildRoot
    {
    }
}
