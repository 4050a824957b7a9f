/*
 * Base for builders that redraw when a bench item's value changes. On Start it takes the item from
 * the same GameObject if none is assigned and subscribes to onValueChanged. It then calls
 * OnValueChanged once so subclasses draw the initial state.
 */
using UnityEngine;
using UnityEngine.UI;
using Belretec.Card.UI;
using Belretec.Common.UI.PartsBuilder;

namespace Belretec.Card.UI.Selection
{
    public class BenchItemBuilder : BenchItemBuilder<BenchItem>
    {}
    /// <summary>
    /// ベンチの中身を表示するビルダー
    /// </summary>
    public class BenchItemBuilder<TItem> : BuilderBase where TItem : BenchItem
    {
        [SerializeField] protected TItem benchItem;

        bool isInitialized;

        /// <summary>
        /// The flag keeps repeated Start calls from subscribing the handler twice.
        /// </summary>
        protected virtual void Start()
        {
            if (!isInitialized)
            {
                Init();
                isInitialized = true;
            }
        }

        protected virtual void Init()
        {
            if(benchItem == null) benchItem = gameObject.GetComponent<TItem>();
            benchItem.onValueChanged += OnValueChanged;
            OnValueChanged();
        }

        protected virtual void OnValueChanged()
        {}
    }
}
