/*
 * Holds one set of filters of the same kind and decides whether an item passes that set. A
 * subclass fills the list in InitFilters, which the constructor calls, and FilterGroups combines
 * several such groups.
 */
using System.Linq;
using System.Collections.Generic;

namespace Belretec.Common.UI.SortAndFilter
{
    //ソート＆フィルターの対象を含むグループ
    public abstract class FilterGroup<T, TFilter> where TFilter : Filter<T>
    {
        protected List<TFilter> filters = new List<TFilter>();

        //ソート＆フィルターの対象のフィルター数が不定のため、抽象メソッドでリスト初期化をサブクラスに任せる
        protected abstract void InitFilters();

        public FilterGroup()
        {
            InitFilters();
        }

        protected void AddFilter(TFilter filter)
        {
            filters.Add(filter);
        }

        //グループ内のフィルターが全てオフならtrue,グループ内のいずれかのフィルターでfilterateがtrue判定ならtrue,それ以外はfalse
        public bool Filterate(T t)
        {
            // Example: with sword on and spear and bow off, a sword card passes and a spear card
            // fails. With all three off, every card passes, so an untouched group never hides
            // anything.
            if(filters.All(filter => filter.Disabled))
            {
                return true;
            }
            return filters.Any(filter => filter.Filterate(t));
        }

        public IEnumerable<TFilter> EnumerateFilters()
        {
            return filters;
        }
    }
}
