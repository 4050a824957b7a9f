/*
 * Base for input responders tied to a bench item. After the base start logic, it falls back to the
 * item component on the same GameObject when none is assigned in the inspector.
 */
using UnityEngine;
using Belretec.Card.UI;

namespace Belretec.Card.UI.Selection
{
    public class BenchItemResponder : BenchItemResponder<BenchItem>
    {}
    /// <summary>
    /// ベンチの中身に反応するレスポンダー
    /// </summary>
    public class BenchItemResponder<TItem> : Belretec.Common.UI.Input.Single.EventResponder where TItem : BenchItem
    {
        [SerializeField] protected TItem benchItem;

        protected override void DoStart()
        {
            base.DoStart();
            if(benchItem == null) benchItem = gameObject.GetComponent<TItem>();
        }
    }
}
