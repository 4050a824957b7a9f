/*
 * Creates one bench item per slot of a SelectionCollector and keeps each item's value in step with
 * its slot. Init runs once, either from Start or from an earlier explicit call. It instantiates
 * the items under benchesParent and subscribes one handler per item to the collector's
 * onSelectionChanged event.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Card.UI.Selection
{
    public class BenchView : BenchView<BenchItem>
    {}
    /// <summary>
    /// コレクター上の要素と連動したベンチに使うコード
    /// </summary>
    /// <remarks>
    /// コレクターをセットすれば自動でベンチ作ります
    /// </remarks>
    public class BenchView<TItem> : MonoBehaviour where TItem : BenchItem
    {
        [SerializeField] public SelectionCollector collector;

        [SerializeField] GameObject benchItemPrefab;
        [SerializeField] Transform benchesParent;

        protected List<TItem> benchItemList;

        bool isInitialized;

        void Start()
        {
            Init();
        }

        public void Init()
        {
            if(isInitialized) return;
            isInitialized = true;
            
            benchItemList = new List<TItem>();

            // One item is made for each slot counted at init time.
            for(int i = 0; i < collector.Count; ++i)
            {
                TItem benchItem = CreateBenchItem();
                // Passing false for worldPositionStays keeps the prefab's local layout under the
                // new parent.
                benchItem.transform.SetParent(benchesParent, false);
                benchItemList.Add(benchItem);
                // Items start empty and take a value at the first selection change.
                benchItem.OnIniting(i);

                // Copied so each handler keeps its own slot index instead of sharing the loop
                // variable, which would hold Count by the time the event fires.
                int index = i;

                collector.onSelectionChanged += ()=>{
                    benchItem.SetValue(collector.GetNullableValue(index));
                };
            }
        }

        protected virtual TItem CreateBenchItem()
        {
            Debug.Assert(benchItemPrefab != null, "missing bench item prefab");

            var go = Instantiate(benchItemPrefab);
            if(go == null)
            {
                Debug.LogError("cannot instantiate bench item prefab");
                return null;
            }
            var benchItem = go.GetComponent<TItem>();
            Debug.Assert(benchItem != null, "missing " + typeof(TItem).Name);
            return benchItem;
        }
    }
}
