/*
 * Bench item whose value is read as an owned card id through OwnedCardId.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.Selection
{
    /// <summary>
    /// 所持カードBenchで使うスクリプト
    /// </summary>
    public class OwnedCardBenchItem : SelectableBenchItem
    {
        public long? OwnedCardId
        {
            get { return Value; }
        }
    }
}
