/*
 * Test helper that holds the asset path of the summon effect test UI prefab. Init has an empty
 * body.
 */
using UnityEngine;
using Belretec.Common.AssetBundleYard;

namespace Belretec.Summon.Effect
{
    /// <summary>
    /// ガチャ演出のテスト支援クラス
    /// </summary>
    public class SummonEffectTester : MonoBehaviour
    {
        private const string testUIPath = "Assets/Release/BuiltInAssets/Prefabs/Summon/Effect/SummonEffectTestUI.prefab";

        public void Init()
        {
        }

    }   
}
