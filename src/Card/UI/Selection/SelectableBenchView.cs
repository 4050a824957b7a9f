/*
 * Bench view that shares one SelectManager with all its slot items. SetSelectManager updates the
 * slots already in benchItemList, and CreateBenchItem gives each new slot the manager current at
 * creation. So calling SetSelectManager before or after the slots exist reaches them all.
 */
using UnityEngine;

namespace Belretec.Card.UI.Selection
{
    public class SelectableBenchView : SelectableBenchView<SelectableBenchItem>
    {
    }

    public class SelectableBenchView<TItem> : BenchView<TItem>
        where TItem : SelectableBenchItem
    {
        [SerializeField] public SelectManager selectManager;

        public void SetSelectManager(SelectManager selectManager)
        {
            this.selectManager = selectManager;

            foreach (var benchItem in benchItemList)
            {
                benchItem.SetSelectionManager(selectManager);
            }
        }

        protected override TItem CreateBenchItem()
        {
            var benchItem = base.CreateBenchItem();
            benchItem.SetSelectionManager(selectManager);
            return benchItem;
        }
    }
}
