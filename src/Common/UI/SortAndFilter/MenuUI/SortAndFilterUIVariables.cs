/*
 * Shared state for the open sort-and-filter screen. It wraps the caller's sort keys and filter
 * groups, forwards button actions to them and raises events so that the buttons redraw. Init
 * snapshots both so that cancel can roll them back. Filter toggles count only between
 * StartFiltersChanging and EndFiltersChanging, which is how a press-and-drag across buttons works.
 */
using UnityEngine;
using Belretec.Common.Sounds.CriWare;

namespace Belretec.Common.UI.SortAndFilter.MenuUI
{
    public class SortAndFilterUIVariables : MonoBehaviour
    {
        public delegate void TopSortKeyChangedEventHandler(ISortKey topSortKey);
        public delegate void FiltersEnabledChangedEventHandler();
        public event TopSortKeyChangedEventHandler TopSortKeyChanged;
        public event FiltersEnabledChangedEventHandler FiltersEnabledChanged;

        /// <summary>
        /// Set by Init. The members below dereference it, so they work only after Init.
        /// </summary>
        [SerializeField]
        private ISortAndFilterUICaller caller;
        /// <summary>
        /// True from a filter button press until its release.
        /// </summary>
        private bool areFiltersChanging;

        public ISortAndFilterUICaller Caller
        {
            get
            {
                return caller;
            }
        }

        //以下はisortkeysとifiltergroupsのインターフェースをゲームコードで包んだメソッド

        public ISortKeys SortKeys
        {
            get
            {
                return caller.SortKeys;
            }
        }

        public IFilterGroups FilterGroups
        {
            get
            {
                return caller.FilterGroups;
            }
        }

        public void Init(ISortAndFilterUICaller caller)
        {
            this.caller = caller;
            // Snapshots taken here are what the cancel button restores.
            this.SortKeys.SaveCurrentStatusToRestore();
            this.FilterGroups.SaveCurrentStatusToRestore();
        }

        public void RestoreSortAndFilter()
        {
            this.SortKeys.RestoreStatus();
            this.FilterGroups.RestoreStatus();
        }

        public void ConfirmChanges()
        {
            this.SortKeys.ConfirmChanges();
            this.FilterGroups.ConfirmChanges();
        }

        public void ChangeTopSortKey(SortKeyEnum sortKeyId)
        {
            this.SortKeys.MoveToTop(sortKeyId);
            NotifyTopSortKeyChanged();
            // Sort changes are applied right away, one at a time.
            caller.ChangeSortAndFilter();
        }

        public void ChangeReverseOrder()
        {
            this.SortKeys.ChangeReverseOrder();
            NotifyTopSortKeyChanged();
            caller.ChangeSortAndFilter();
        }

        private void NotifyTopSortKeyChanged()
        {
            if(TopSortKeyChanged != null)
            {
                TopSortKeyChanged(this.SortKeys.TopSortKey);
            }
        }

        //ドラッグ可能かの状態: ドラッグ中じゃない場合はフィルターボタンを押してもなにも起きない
        public void StartFiltersChanging()
        {
            areFiltersChanging = true;
        }

        public void ChangeFilterEnabled(FilterEnum filterId)
        {
            // Calls made outside a press are ignored, so hovering over a button never toggles it.
            if(!areFiltersChanging)
            {
                return;
            }

            FilterGroups.ChangeFilterEnabled(filterId);
            if(FiltersEnabledChanged != null)
            {
                FiltersEnabledChanged();
            }

            // The sound follows the new state: the select sound when the filter is now on and the
            // unselect sound when it is off.
            var eventSE = FilterGroups.GetFilter(filterId).Enabled
            ? Constants.SoundConst.SelectSEPath
            : Constants.SoundConst.UnselectSEPath;

            eventSE.Play();
        }

        //ドラッグ終了
        public void EndFiltersChanging()
        {
            areFiltersChanging = false;
            // The caller re-filters once per press or drag, not once per toggled button.
            caller.ChangeSortAndFilter();
        }

        public bool GetFilterEnabled(FilterEnum filterId)
        {
            return FilterGroups.GetFilter(filterId).Enabled;
        }
    }
}
