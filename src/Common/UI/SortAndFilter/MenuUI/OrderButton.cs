/*
 * Button that flips the sort direction of the current top sort key. Its graphic follows that key's
 * ReverseOrder flag, both when it starts and on every TopSortKeyChanged event.
 */
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common.UI.Input;

namespace Belretec.Common.UI.SortAndFilter.MenuUI
{
    public class OrderButton : ButtonEventTrigger
    {
        [SerializeField]
        private Toggle toggle;

        protected override void Start()
        {
            base.Start();
            SetEnabledState();
            // Clears other listeners so that a click only reverses the order.
            onClick.RemoveAllListeners();
            onClick.AddListener(() => SingletonMonoBehaviour<SortAndFilterUIRoot>.GetInstance(this.gameObject.scene).Variables.ChangeReverseOrder());
            SingletonMonoBehaviour<SortAndFilterUIRoot>.GetInstance(this.gameObject.scene).Variables.TopSortKeyChanged += OnTopSortKeyChanged;
            // Sets the graphic to the current state before any event arrives.
            OnTopSortKeyChanged(SingletonMonoBehaviour<SortAndFilterUIRoot>.GetInstance(this.gameObject.scene).Variables.SortKeys.TopSortKey);
        }

        protected override void OnDestroy()
        {
            if(SingletonMonoBehaviour<SortAndFilterUIRoot>.GetInstance(this.gameObject.scene) != null)
            {
                SingletonMonoBehaviour<SortAndFilterUIRoot>.GetInstance(this.gameObject.scene).Variables.TopSortKeyChanged -= OnTopSortKeyChanged;
            }
            base.OnDestroy();
        }

        private void OnTopSortKeyChanged(ISortKey topSortKey)
        {
            UIUtility.ChangeButtonGraphicUsingToggle(topSortKey.ReverseOrder, toggle, this);
        }
    }
}
