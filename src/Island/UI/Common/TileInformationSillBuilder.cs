/*
 * Holds the title text of a section heading. The detail and production-type builders instantiate
 * it and pass their heading through Init.
 */
using Belretec.Common.Storage;
using Belretec.Common.UI.PartsBuilder;
using UnityEngine;
using UnityEngine.UI;

using Elrezo;

namespace Belretec.Island.UI.Common
{
    /// <summary>
    /// 始め無理に色を乗っけるより別クラスに分けた方が楽
    /// 基本は汎用的に作られた物
    /// </summary>
    public class TileInformationSillBuilder : MonoBehaviour
    {
        /// <summary>
        /// 表題テキスト
        /// </summary>
        [SerializeField]
        public Text titleText = null;

        public void Init(string title)
        {
            titleText.text = title;
        }
    }
}
