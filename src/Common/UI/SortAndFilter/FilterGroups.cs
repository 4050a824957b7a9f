/*
 * Combines filter groups into one filter for the sort-and-filter screen. An item passes only if
 * every group passes it, and a group passes it if any of its filters accepts it. Filters are
 * looked up by FilterEnum through a dictionary that is built once when the object is constructed.
 * Callers can snapshot the on/off states and roll back to them, and PreservedFilterGroups loads
 * those states from local storage and writes them back.
 */
using System.Linq;
using System.Collections.Generic;
using Belretec.Common.Storage.Local;

namespace Belretec.Common.UI.SortAndFilter
{
    //ソート＆フィルターの対象のフィルターグループをまとめるクラス
    public abstract class FilterGroups<T, TFilter, TFilterGroup> : IFilterGroups 
    where TFilter : Filter<T>
    where TFilterGroup : FilterGroup<T, TFilter>
    {
        /// <summary>
        /// Built from the groups' filters in ConstructFilterGroups. ToDictionary throws if two
        /// filters share an Id, so each FilterEnum may appear only once across all groups.
        /// </summary>
        protected Dictionary<FilterEnum, TFilter> filterDictionary;
        protected List<TFilterGroup> filterGroups = new List<TFilterGroup>();

        //フィルターグループの種類が不定のため、抽象メソッドでリスト初期化をサブクラスに任せる
        protected abstract void CreateDefaultFilterGroupList();
        protected abstract void InitFilterGroupList();
        public abstract void ConfirmChanges();

        /// <summary>
        /// Builds everything at construction time. PreservedFilterGroups replaces
        /// ConstructFilterGroups with an empty override and calls the base version itself once uiId
        /// is set.
        /// </summary>
        public FilterGroups()
        {
            ConstructFilterGroups();
        }
        
        /// <summary>
        /// The order matters. The groups must exist before the dictionary is built from them, and
        /// InitFilterGroupList may call ChangeFilterEnabled, which needs the dictionary.
        /// </summary>
        protected virtual void ConstructFilterGroups()
        {
            CreateDefaultFilterGroupList();
            filterDictionary = EnumerateFilterEntities().ToDictionary(filter => filter.Id, filter => filter);
            InitFilterGroupList();
        }

        protected void AddFilterGroup(TFilterGroup filterGroup)
        {
            filterGroups.Add(filterGroup);
        }
        
        public bool Filterate(T t)
        {
            // Groups are combined with AND and filters inside a group with OR. Example: sword on
            // and rare on let through only rare swords, while a rare spear fails the weapon group.
            return filterGroups.All(filterGroup => filterGroup.Filterate(t));
        }

        /// <summary>
        /// A null enabled flips the current state, and any other value sets it. An unknown id logs
        /// an error and changes nothing.
        /// </summary>
        public void ChangeFilterEnabled(FilterEnum filterId, bool? enabled = null)
        {
            var filter = GetFilterEntity(filterId);
            if(filter == null)
            {
                Debug.LogError("cannot find filter: " + filterId);
                return;
            }

            if(enabled != null)
            {
                filter.Enabled = enabled.Value;
            }
            else
            {
                filter.Enabled = !filter.Enabled;
            }
        }

        public IEnumerable<IFilter> EnumerateFilters()
        {
            return EnumerateFilterEntities().Select(filter => filter as IFilter);
        }

        private IEnumerable<TFilter> EnumerateFilterEntities()
        {
            return filterGroups.SelectMany(filterGroup => filterGroup.EnumerateFilters());
        }

        private TFilter GetFilterEntity(FilterEnum filterId)
        {
            TFilter filter;
            if(filterDictionary.TryGetValue(filterId, out filter))
            {
                return filter;
            }
            return null;
        }

        public IFilter GetFilter(FilterEnum filterId)
        {
            return GetFilterEntity(filterId);
        }

        //フィルターグループの1つのフィルターでもenabledならtrue
        public bool Enabled
        {
            get
            {
                // True when at least one filter is on. With every filter off, every item passes
                // Filterate.
                return EnumerateFilters().Any(filter => filter.Enabled);
            }
        }

        /// <summary>
        /// Snapshot written by SaveCurrentStatusToRestore and used once by RestoreStatus. It is
        /// null before a save and after a restore.
        /// </summary>
        private List<FilterStatusToRestore> savedStatusList;

        public void SaveCurrentStatusToRestore()
        {
            savedStatusList = filterDictionary.Values.Select(filter => new FilterStatusToRestore(filter.Id, filter.Enabled)).ToList();
        }

        public void RestoreStatus()
        {
            // A second restore without a new save only logs an error.
            if(savedStatusList == null)
            {
                Debug.LogError("cannot find saved status list");
                return;
            }
            savedStatusList.ForEach(status => 
            {
                // The ids come from filterDictionary itself, so this lookup finds each one.
                var filter = filterDictionary[status.Id];
                filter.Enabled = status.Enabled;
            });
            // Cleared so that one snapshot is restored at most once.
            savedStatusList = null;
        }
    }

    //フィルターのオン・オフの状態を保存して後で復元するクラス
    public class FilterStatusToRestore
    {
        public FilterEnum Id {get; protected set;}
        public bool Enabled {get; protected set;}

        public FilterStatusToRestore(FilterEnum id, bool enabled)
        {
            Id = id;
            Enabled = enabled;
        }

        public void ChangeEnabled()
        {
            Enabled = !Enabled;
        }
    }

    //オン・オフの状態をローカルストレージに保存するソート＆フィルターの対象のフィルター
    public abstract class PreservedFilterGroups<T, TFilter, TFilterGroup> : FilterGroups<T, TFilter, TFilterGroup> 
    where TFilter : Filter<T>
    where TFilterGroup : FilterGroup<T, TFilter>
    {
        //ソート＆フィルターの対象で初回起動されたときの初期設定を変えたいときに継承して上書き
        //ローカルストレージにフィルターのオン・オフ状態が保存されていない場合に使用
        protected abstract void SetFirstSettings(UIUsingSortAndFilter uiId);

        /// <summary>
        /// Key under which this screen's filter states are read from and written to local storage.
        /// </summary>
        private UIUsingSortAndFilter uiId;

        /// <summary>
        /// base() runs first and reaches only the empty override below. The base construction runs
        /// here, after uiId is set, so that InitFilterGroupList sees the right key.
        /// </summary>
        public PreservedFilterGroups(UIUsingSortAndFilter uiId)
        {
            this.uiId = uiId;
            base.ConstructFilterGroups();
        }

        protected sealed override void ConstructFilterGroups()
        {
        }

        //ローカルストレージに保存されたフィルターのオン・オフ状態を反映
        protected override void InitFilterGroupList()
        {
            // Reads the stored states for this screen. When nothing is stored, as on the first
            // run, the subclass's SetFirstSettings decides the defaults instead.
            var savedFilters = BaseLocalStorage<FilterStorage, FilterData>.Instance.GetFilters((int)uiId).ToList();
            if(savedFilters.IsNullOrEmpty())
            {
                SetFirstSettings(uiId);
            }
            else
            {
                savedFilters.ForEach(savedFilter =>
                {
                    // Stored ids that no current filter has are skipped, so old entries do not
                    // reach ChangeFilterEnabled and log errors.
                    if(filterGroups.SelectMany(filterGroup => filterGroup.EnumerateFilters()).Any(filter => (int)filter.Id == savedFilter.filterId))
                    {
                        ChangeFilterEnabled((FilterEnum)savedFilter.filterId, savedFilter.enabled);
                    }
                });
            }
        }

        public override void ConfirmChanges()
        {
            // Writes the state of every filter, on or off, not just the ones that changed, under
            // this screen's uiId.
            var allFilters = filterGroups.SelectMany(filterGroup => filterGroup.EnumerateFilters()).Select(filter =>
            {
                var savedFilter = new FilterData();
                savedFilter.uiId = (int)uiId;
                savedFilter.filterId = (int)filter.Id;
                savedFilter.enabled = filter.Enabled;
                return savedFilter;
            }).ToList();
            BaseLocalStorage<FilterStorage, FilterData>.Instance.SaveFilterSettings((int)uiId, allFilters);
        }
    }
}
