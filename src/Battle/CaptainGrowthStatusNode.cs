using UnityEngine;

namespace Belretec.Battle
{
    /// <summary>
    /// キャプテン成長・ステータス表示のノード
    /// </summary>
    public class CaptainGrowthStatusNode : UnityEngine.MonoBehaviour
    {
    }
}
