/*
 * Shows a single bench item for the palette item last selected in a SelectManager. Init runs once,
 * creates the item with bench id 0 and subscribes to onBenchUpdated. Each update shows the item
 * only while something is selected and copies that value, null included, into it.
 */
using UnityEngine;

namespace Belretec.Card.UI.Selection
{
    public class LastSelectingBenchView : LastSelectingBenchView<BenchItem>
    {}
    /// <summary>
    /// マネージャー上の最後に選択して要素と連動したベンチに使うコード
    /// </summary>
    /// <remarks>
    /// マネージャーをセットすれば自動でベンチ作ります
    /// </remarks>
    public class LastSelectingBenchView<TItem> : MonoBehaviour where TItem : BenchItem
    {
        [SerializeField] SelectManager manager;
        [SerializeField] GameObject benchItemPrefab;
        [SerializeField] Transform benchParent;

        TItem benchItem;

        bool isInitialized;

        void Start()
        {
            Init();
        }

        public void Init()
        {
            // Stops a later Start from adding a second item and handler after an explicit Init.
            if(isInitialized) return;
            isInitialized = true;

            benchItem = CreateBenchItem();
            benchItem.transform.SetParent(benchParent, false);
            // Until the first update, the item keeps the prefab's active state and holds no value.
            benchItem.OnIniting(0);

            manager.onBenchUpdated += (list)=>{
                benchItem.gameObject.SetActive(manager.LastSelectedPaletteItem != null);
                benchItem.SetValue(manager.LastSelectedPaletteItem);
            };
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
